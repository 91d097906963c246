/*
 * Holds the prefabs that presentation entities are built from, set in the inspector on a
 * ScriptableObject asset. A single shared copy is reached through the lazily loaded static
 * Instance: the first read loads the asset from the asset database by a fixed id, calls Load on it
 * and caches it for every later read.
 */
using UnityEngine;
using Cyrotor.Framework.Asset;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationEntityFactoryControllerSettings : ScriptableObject
	{
		[SerializeField]
		public PresentationDistrict DistrictPrefab;
		[SerializeField]
		public PresentationArmy PresentationArmyPrefab;
		[SerializeField]
		public PresentationSquadron PresentationSquadronPrefab;
		[SerializeField]
		public PresentationAirUnit PresentationAirUnitPrefab;
		[SerializeField]
		public PresentationConstruction ConstructionPrefab;
		[SerializeField]
		public PresentationCollectible CollectiblePrefab;
		[SerializeField]
		public PresentationSpawnPoint SpawnPointPrefab;
		[SerializeField]
		public PresentationRoundHouse RoundHousePrefab;
		[SerializeField]
		public PresentationJetty JettyPrefab;
		[SerializeField]
		public PresentationBattleUnit PresentationBattleUnitPrefab;
		[SerializeField]
		public PresentationParticipant PresentationParticipantPrefab;
		[SerializeField]
		public PresentationBattlePreviewUnit PresentationBattlePreviewUnitPrefab;
		[SerializeField]
		public PresentationPawn PresentationPawnPrefab;
		[SerializeField]
		public Cyrotor.Mercury.Data.Formation3D Formation3DPrefab;
		private static PresentationEntityFactoryControllerSettings instance;
		public static PresentationEntityFactoryControllerSettings Instance
		{
			get
			{
				// Unity's overloaded == also treats a destroyed asset as null, so a cached asset
				// that was destroyed is loaded again here.
				if (instance == null)
				{
					instance = AssetDatabase.LoadAsset<PresentationEntityFactoryControllerSettings>(new Cyrotor.Framework.Guid("5e88071552d931c42ae0b12557997133"));
					instance.Load();
				}
				return instance;
			}
		}
		public void Load()
		{
		}
	}
}
