// Stand-in for the game's terrain renderer FogOfWarRenderer: a scene object that serves its render context; nothing is drawn.
namespace Cyrotor.Mercury.Terrain
{
	public class FogOfWarRenderer : Cyrotor.Graphics.LoadableBehaviour
	{
		public float RevealDurationFactor;

		public void AddDataToMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock arg0)
		{
		}

		protected void OnEnable()
		{
			Cyrotor.Graphics.RenderContextAccess.AddInstance<FogOfWarRenderer>(0, this);
			this.LoadIFN();
		}

		protected override void OnDisable()
		{
			Cyrotor.Graphics.RenderContextAccess.RemoveInstance<FogOfWarRenderer>(0, this);
			base.OnDisable();
		}
	}
}
