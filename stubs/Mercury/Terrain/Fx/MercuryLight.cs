// Stand-in for the terrain renderer's scene lighting; nothing is lit, the pollution level and updates are recorded.
namespace Cyrotor.Mercury.Terrain.Fx
{
	public class MercuryLight : UnityEngine.MonoBehaviour
	{
		public static MercuryLight Instance { get; private set; }

		public float GlobalPollutionLevel;

		public int LightingUpdateCount { get; private set; }

		public void UpdateLighting(bool hardUpdate)
		{
			this.LightingUpdateCount++;
		}

		private void Awake()
		{
			MercuryLight.Instance = this;
		}

		private void OnDestroy()
		{
			if (MercuryLight.Instance == this)
			{
				MercuryLight.Instance = null;
			}
		}
	}
}
