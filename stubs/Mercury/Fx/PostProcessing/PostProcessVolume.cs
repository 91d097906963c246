// Stand-in for the effects system's post-process volume; nothing renders, its settings are held.
namespace Cyrotor.Mercury.Fx.PostProcessing
{
	public class PostProcessVolume : UnityEngine.MonoBehaviour
	{
		public bool isGlobal;

		public PostProcessProfile profile;

		public float weight = 1f;
	}
}
