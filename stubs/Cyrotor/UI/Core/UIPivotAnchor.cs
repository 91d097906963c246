// Stand-in for the maker's UI pivot anchor.
namespace Cyrotor.UI
{
	public struct UIPivotAnchor
	{
		public bool Attach;

		public float Percent;

		public float Offset;

		public UIPivotAnchor(bool attach, float percent, float offset)
		{
			this.Attach = attach;
			this.Percent = percent;
			this.Offset = offset;
		}

		public UIPivotAnchor SetAttach(bool attach)
		{
			return new UIPivotAnchor(attach, this.Percent, this.Offset);
		}

		public UIPivotAnchor SetPercent(float percent)
		{
			return new UIPivotAnchor(this.Attach, percent, this.Offset);
		}

		public UIPivotAnchor SetOffset(float offset)
		{
			return new UIPivotAnchor(this.Attach, this.Percent, offset);
		}
	}
}
