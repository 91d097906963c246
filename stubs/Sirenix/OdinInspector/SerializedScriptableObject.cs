// Stand-in for the inspector plug-in's scriptable object base that serializes what the engine does not.
namespace Sirenix.OdinInspector
{
	public abstract class SerializedScriptableObject : UnityEngine.ScriptableObject
	{
	}
}
