// Stand-in for the graphics layer's effect system that hands out its components.
namespace Cyrotor.Graphics.Fx
{
	public interface IFxManager
	{
		T GetFxComponent<T>() where T : FxComponent;
	}
}
