// Stand-in for the maker's UI image.
namespace Cyrotor.UI.Renderers
{
	public class UIImage : UIAbstractImage
	{
		public enum TextureSlicingModeEnum
		{
			None,
			NinePart,
			ThreePartEX,
			ThreePartEY,
		}

		public TextureSlicingModeEnum TextureSlicingMode { get; set; }
	}
}
