// Stand-in for the maker's UI border anchor.
namespace Cyrotor.UI
{
	public struct UIBorderAnchor
	{
		public bool Attach;

		public float Percent;

		public float Offset;

		public UIBorderAnchor(bool attach, float percent, float offset)
		{
			this.Attach = attach;
			this.Percent = percent;
			this.Offset = offset;
		}

		public UIBorderAnchor SetAttach(bool attach)
		{
			return new UIBorderAnchor(attach, this.Percent, this.Offset);
		}

		public UIBorderAnchor SetPercent(float percent)
		{
			return new UIBorderAnchor(this.Attach, percent, this.Offset);
		}

		public float Margin
		{
			get
			{
				return this.Offset;
			}
		}

		public UIBorderAnchor SetOffset(float offset)
		{
			return new UIBorderAnchor(this.Attach, this.Percent, offset);
		}

		public UIBorderAnchor SetMargin(float margin)
		{
			return new UIBorderAnchor(this.Attach, this.Percent, margin);
		}
	}
}
