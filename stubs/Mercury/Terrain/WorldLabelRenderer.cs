// Stand-in for the game's terrain renderer WorldLabelRenderer: a scene object that serves its render context; nothing is drawn.
namespace Cyrotor.Mercury.Terrain
{
	public class WorldLabelRenderer : UnityEngine.MonoBehaviour
	{
		public enum MaterialType
		{
			None = 0,
			DebugTerritoryAxis = 1,
		}

		protected void OnEnable()
		{
			Cyrotor.Graphics.RenderContextAccess.AddInstance<WorldLabelRenderer>(0, this);
		}

		protected void OnDisable()
		{
			Cyrotor.Graphics.RenderContextAccess.RemoveInstance<WorldLabelRenderer>(0, this);
		}
	}
}
