// Stand-in for the effects system's repository of asset references chosen by criteria; it holds the names added to it (the eras, from the game's era definitions, once loaded), and an asset asked for is a blank placeholder.
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx.HgFx;

namespace Cyrotor.Mercury.Fx
{
	public class AssetReferenceRepository
	{
		public enum CriteriaEnum
		{
			None = 0,
			Era = 1,
			FactionType0 = 2,
			FactionType1 = 3,
			FeudalismIndex = 4,
			VisualAffinity = 5,
			VisualAffinityReference = 6,
			InitialVisualAffinity = 7,
			InitialVisualAffinityReference = 8,
			PresentationVisualAffinity = 9,
			ConstructibleVisualAffinity = 10,
			BuyerAffinityVisual = 11,
			CollectibleCategoryReference = 12,
			CollectibleVisualAffinityReference = 13,
			CustomEntry = 14,
			DistrictDefinition = 15,
			ArtificialWonderDefinition = 16,
			HolySiteDefinition = 17,
			SettlementEvolutionDefinition = 18,
			StatusCategory = 19,
			TileBiomeTypeName = 20,
			PointOfInterestTypeName = 21,
			GroundMaterialDefinitionName = 22,
			HexagonSculptingDefinitionName = 23,
		}

		public static HgFxAnchorComponent.EventNameEnum DefaultBuildingEvent = HgFxAnchorComponent.EventNameEnum.Idle;

		private static AssetReferenceRepository instance;

		private readonly Dictionary<int, List<StaticString>> namesByCriteria = new Dictionary<int, List<StaticString>>();

		public bool Loaded { get; private set; }

		public bool AssetLoaded { get; private set; }

		public static AssetReferenceRepository Instance()
		{
			if (AssetReferenceRepository.instance == null)
			{
				AssetReferenceRepository.instance = new Cyrotor.Mercury.Terrain.Fx.AssetReferenceRepository();
			}
			return AssetReferenceRepository.instance;
		}

		public void AddName(int criteriaIndex, StaticString name)
		{
			if (!this.namesByCriteria.TryGetValue(criteriaIndex, out List<StaticString> names))
			{
				names = new List<StaticString>();
				this.namesByCriteria.Add(criteriaIndex, names);
			}
			names.Add(name);
		}

		public int IndexOf(int criteriaIndex, ref StaticString name)
		{
			if (this.namesByCriteria.TryGetValue(criteriaIndex, out List<StaticString> names))
			{
				for (int index = 0; index < names.Count; index++)
				{
					if (names[index] == name)
					{
						return index;
					}
				}
			}
			return -1;
		}

		public StaticString[] Names(CriteriaEnum criteria)
		{
			if (this.namesByCriteria.TryGetValue((int)criteria, out List<StaticString> names))
			{
				return names.ToArray();
			}
			return new StaticString[0];
		}

		public bool GetAsset<T>(ref AssetReferenceRepositoryRequest request, ref T asset) where T : class
		{
			asset = UnityEngine.Resources.Load(request.EntityType.ToString(), typeof(T)) as T;
			return asset != null;
		}

		public void GetGuid(ref AssetReferenceRepositoryRequest request, ref Cyrotor.Framework.Guid guid)
		{
		}

		public IEnumerator LoadAssets()
		{
			this.LoadIFN();
			this.AssetLoaded = true;
			yield break;
		}

		public void LoadIFN()
		{
			if (!this.namesByCriteria.ContainsKey((int)CriteriaEnum.Era))
			{
				foreach (Cyrotor.Mercury.Data.Simulation.EraDefinition era in System.Linq.Enumerable.OrderBy(Cyrotor.Framework.Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.EraDefinition>(false), era => era.EraIndex))
				{
					this.AddName((int)CriteriaEnum.Era, era.Name);
				}
			}
			this.Loaded = true;
		}

		public void UnloadIFN()
		{
			this.Loaded = false;
			this.AssetLoaded = false;
		}
	}
}
