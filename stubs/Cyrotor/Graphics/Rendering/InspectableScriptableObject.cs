// Stand-in for the graphics layer's scriptable object base shown with a custom inspector.
namespace Cyrotor.Graphics.Rendering
{
	public abstract class InspectableScriptableObject : UnityEngine.ScriptableObject
	{
	}
}
