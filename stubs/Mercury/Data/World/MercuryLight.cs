// Stand-in for the game's data MercuryLight: the scene's light settings component (inert).
using UnityEngine;

namespace Cyrotor.Mercury.Data.World
{
	public class MercuryLight : MonoBehaviour
	{
		public float GlobalPollutionLevel;

		public static MercuryLight Instance { get; private set; }

		public void UpdateLighting(bool hardUpdate)
		{
		}

		protected virtual void Awake()
		{
			MercuryLight.Instance = this;
		}

		protected virtual void OnDestroy()
		{
			if (MercuryLight.Instance == this)
			{
				MercuryLight.Instance = null;
			}
		}
	}
}
