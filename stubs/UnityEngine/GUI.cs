// Stand-in for the engine's GUI.
namespace UnityEngine
{
	public class GUI
	{
		internal static void RunFrame()
		{
			Engine.RunMessage("OnGUI");
		}
	}
}
