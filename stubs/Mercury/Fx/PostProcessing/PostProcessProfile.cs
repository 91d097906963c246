// Stand-in for the effects system's post-process profile asset.
namespace Cyrotor.Mercury.Fx.PostProcessing
{
	public class PostProcessProfile : UnityEngine.ScriptableObject
	{
	}
}
