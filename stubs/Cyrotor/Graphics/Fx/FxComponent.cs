// Stand-in for the graphics layer's base of the effect system's components.
namespace Cyrotor.Graphics.Fx
{
	public abstract class FxComponent : LoadableBehaviour
	{
	}
}
