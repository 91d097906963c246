// Stand-in for the maker's UI squircle image: holds its corner radiuses.
namespace Cyrotor.UI.Renderers
{
	public class UISquircleImage : UIAbstractImage
	{
		public float TopLeftRadius { get; set; }

		public float TopRightRadius { get; set; }

		public float BottomLeftRadius { get; set; }

		public float BottomRightRadius { get; set; }

		public float CornerRadius
		{
			set
			{
				this.TopLeftRadius = value;
				this.TopRightRadius = value;
				this.BottomLeftRadius = value;
				this.BottomRightRadius = value;
			}
		}
	}
}
