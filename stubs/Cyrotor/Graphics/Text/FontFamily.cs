// Stand-in for the graphics layer's font family asset; no glyphs are held here.
namespace Cyrotor.Graphics.Text
{
	public class FontFamily : UnityEngine.ScriptableObject
	{
	}
}
