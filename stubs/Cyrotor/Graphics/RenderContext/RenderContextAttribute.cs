// Stand-in for the graphics layer's inspector attribute that marks a field as a render context index.
namespace Cyrotor.Graphics.RenderContext
{
	[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
	public class RenderContextAttribute : System.Attribute
	{
	}
}
