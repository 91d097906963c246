// Stand-in for the game's data RenderFeaturesMetadata.
namespace Cyrotor.Mercury.Data
{
	public class RenderFeaturesMetadata
	{
		public static Cyrotor.Framework.Guid InstanceGuid;

		public void DisplayFeatureSelectionGUI(UnityEngine.Rect arg0, ref Cyrotor.Mercury.Fx.RenderFeatureFlags arg1)
		{
		}

		public UnityEngine.Vector2 GetFeatureSelectionGUISize(float arg0)
		{
			return default;
		}
	}
}
