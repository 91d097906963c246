// Stand-in for the game's data RenderFeaturesMetadata.
namespace Cyrotor.Mercury.Data
{
	public class RenderFeaturesMetadata
	{
		public static Cyrotor.Framework.Guid InstanceGuid = new Cyrotor.Framework.Guid("3e4d5c6b7a8f4e9d0c1b2a3f4e5d6c7b");

		public void DisplayFeatureSelectionGUI(UnityEngine.Rect arg0, ref Cyrotor.Mercury.Fx.RenderFeatureFlags arg1)
		{
		}

		public UnityEngine.Vector2 GetFeatureSelectionGUISize(float arg0)
		{
			return default;
		}
	}
}
