// Stand-in for the graphics layer's base of the effect system's components: a component loads when it is enabled.
namespace Cyrotor.Graphics.Fx
{
	public abstract class FxComponent : LoadableBehaviour
	{
		protected virtual void OnEnable()
		{
			this.LoadIFN();
		}
	}
}
