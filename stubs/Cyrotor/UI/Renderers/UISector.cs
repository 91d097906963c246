// Stand-in for the maker's UI circle sector: holds its angles and colour.
namespace Cyrotor.UI.Renderers
{
	public class UISector : UIAbstractImage
	{
		public float AngularPositionInRadians { get; set; }

		public float AngularThicknessInRadians { get; set; }
	}
}
