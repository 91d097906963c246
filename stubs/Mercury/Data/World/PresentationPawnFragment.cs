// Stand-in for the game's data PresentationPawnFragment: a piece attached to a pawn, and its mesh and skinned mesh kinds.
namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnFragment : UnityEngine.ScriptableObject
	{
	}

	public class PresentationPawnFragmentMesh : PresentationPawnFragment
	{
		public Cyrotor.Framework.Asset.GameObjectReference ModelPrefab;
	}

	public class PresentationPawnFragmentSkinnedMesh : PresentationPawnFragment
	{
		public Cyrotor.Framework.Asset.GameObjectReference Prefab;
	}

	public struct PresentationPawnAttachement
	{
		public Cyrotor.Framework.Asset.AssetReference<PresentationPawnFragment> Fragment;
	}
}
