// Stand-in for the graphics layer's font face and text rendering modes.
namespace Cyrotor.Graphics.Text
{
	public enum FontFace
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	public enum FontRenderingMode
	{
		Normal = 0,
		WithHinting = 1,
		DistanceField = 2,
	}
}
