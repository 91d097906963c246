// Stand-in for the game's data PresentationPawnFragment: a piece attached to a pawn, and its mesh and skinned mesh kinds.
namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnFragment : UnityEngine.ScriptableObject
	{
		public string FragmentType;
	}

	public class PresentationPawnFragmentMesh : PresentationPawnFragment
	{
		public Cyrotor.Framework.Asset.GameObjectReference ModelPrefab = new Cyrotor.Framework.Asset.GameObjectReference();
	}

	public class PresentationPawnFragmentSkinnedMesh : PresentationPawnFragment
	{
		public Cyrotor.Framework.Asset.GameObjectReference Prefab = new Cyrotor.Framework.Asset.GameObjectReference();
	}

	public struct PresentationPawnAttachement
	{
		public Cyrotor.Framework.Asset.AssetReference<PresentationPawnFragment> Fragment;
	}
}
