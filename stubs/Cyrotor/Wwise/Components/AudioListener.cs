// Stand-in for the audio layer's listener component.
namespace Cyrotor.Wwise.Components
{
	public class AudioListener : UnityEngine.MonoBehaviour
	{
	}
}
