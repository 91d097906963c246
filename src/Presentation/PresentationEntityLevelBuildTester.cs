/*
 * Drives one presentation entity preview from inspector fields, in the editor and at play time.
 * Once loaded, each Update first moves the transform to the hex tile given by the stored column
 * and row. It then runs one update per entity kind. The kind that matches entityType builds an
 * info struct from its datatable references and creates or refreshes its presentation object under
 * this transform, while every other kind releases and destroys its own. Districts whose extension
 * definition names a replacement terrain also swap the tile's terrain type, and the original is
 * remembered so it can be put back. Loaded testers register in a shared static list that
 * FindTester searches by position.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Fx;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	[ExecuteInEditMode]
	public class PresentationEntityLevelBuildTester : LoadableBehaviour
	{
		public PresentationEntityLevelBuildTester()
		{
		}

		/// <summary>
		/// Yields the district definition's element name only while entityType is District; for
		/// every other kind it reports StaticString.Empty, even when a district reference is still
		/// set in the inspector.
		/// </summary>
		public Cyrotor.StaticString DistrictDefinition
		{
			get
			{
				if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.District)
				{
					return this.districtDefinition.ElementName;
				}
				return Cyrotor.StaticString.Empty;
			}
		}

		private void CollectibleCopyFrom(PresentationEntityLevelBuildTester tester)
		{
			this.collectibleDefinition = tester.collectibleDefinition;
		}

		/// <summary>
		/// When this tester is a collectible, renames the GameObject after the collectible
		/// definition's serialized element name. An empty name leaves the current name alone, and
		/// the comparison skips writing a name that is already set.
		/// </summary>
		private void CollectibleUpdateGameObjectNameIFN()
		{
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.Collectible)
			{
				string name = this.collectibleDefinition.XmlSerializableElementName;
				if (!string.IsNullOrEmpty(name) && base.gameObject.name != name)
				{
					base.gameObject.name = name;
				}
			}
		}

		/// <summary>
		/// Returns false, leaving collectibleInfo at its defaults, when no collectible is
		/// referenced or the name does not resolve to a CollectibleDefinition in the datatable.
		/// Otherwise it fills the name, pool index 0 and the tile index derived from the stored
		/// column and row.
		/// </summary>
		private bool FillCollectibleInfo(ref CollectibleInfo collectibleInfo)
		{
			Cyrotor.StaticString collectibleDefinitionName = this.collectibleDefinition.ElementName;
			if (collectibleDefinitionName == Cyrotor.StaticString.Empty)
			{
				return false;
			}
			if (this.collectibleDefinition.GetDatatableElement<CollectibleDefinition>() == null)
			{
				return false;
			}
			collectibleInfo.CollectibleDefinitionName = collectibleDefinitionName;
			collectibleInfo.PoolAllocationIndex = 0;
			WorldPosition worldPosition = new WorldPosition(this.worldPositionColumn, this.worldPositionRow);
			collectibleInfo.TileIndex = worldPosition.ToTileIndex();
			return true;
		}

		private void UpdateCollectibleNotLoaded()
		{
			this.CollectibleUpdateGameObjectNameIFN();
		}

		/// <summary>
		/// Static strings are initialized before FillCollectibleInfo reads ElementName. When the
		/// info cannot be filled, an existing preview is left as it is.
		/// </summary>
		private void UpdateCollectible()
		{
			this.CollectibleUpdateGameObjectNameIFN();
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.Collectible)
			{
				this.collectibleDefinition.InitializeStaticStrings();
				CollectibleInfo collectibleInfo = default(CollectibleInfo);
				if (this.FillCollectibleInfo(ref collectibleInfo))
				{
					// A collected collectible is released but its GameObject is not destroyed
					// here. The cached reference is dropped, so the next uncollected frame builds
					// a new one.
					if (this.collectibleIsCollected)
					{
						if (this.presentationCollectible != null)
						{
							this.presentationCollectible.Release(PresentationEntity.ReleasePolicy.Default);
						}
						this.presentationCollectible = null;
					}
					else
					{
						if (this.presentationCollectible == null)
						{
							// The cached reference is not serialized, so a child
							// PresentationCollectible, including an inactive one, can still exist
							// under this transform. Any child found is destroyed and a new one is
							// created, so a found child is never reused. Unity defers Destroy to
							// the end of the frame, so the old child briefly coexists with the new
							// one.
							this.presentationCollectible = base.transform.GetComponentInChildren<PresentationCollectible>(true);
							if (this.presentationCollectible != null)
							{
								UnityEngine.Object.Destroy(this.presentationCollectible.gameObject);
								this.presentationCollectible = null;
							}
							if (this.presentationCollectible == null)
							{
								this.presentationCollectible = PresentationCollectible.CreatePresentationCollectible(ref collectibleInfo, base.transform, this.collectibleIsDetected);
							}
						}
						else
						{
							this.presentationCollectible.UpdateFromCollectibleInfo(ref collectibleInfo, this.collectibleIsDetected);
						}
						this.presentationCollectible.enabled = true;
					}
					return;
				}
			}
			else
			{
				// Another entity kind is selected. The collectible is released and its GameObject
				// destroyed, so only the active kind keeps a preview.
				if (this.presentationCollectible)
				{
					this.presentationCollectible.Release(PresentationEntity.ReleasePolicy.Default);
					UnityEngine.Object.Destroy(this.presentationCollectible.gameObject);
				}
				this.presentationCollectible = null;
			}
		}

		/// <summary>
		/// Called from Unload. It releases the preview only when the tester is a collectible, drops
		/// the reference in every case, and does not destroy the GameObject.
		/// </summary>
		private void UnloadCollectible()
		{
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.Collectible && this.presentationCollectible != null)
			{
				this.presentationCollectible.Release(PresentationEntity.ReleasePolicy.Default);
			}
			this.presentationCollectible = null;
		}

		private void ConstructionCopyFrom(PresentationEntityLevelBuildTester tester)
		{
			this.constructibleDefinition = tester.constructibleDefinition;
			this.constructionIsStarted = tester.constructionIsStarted;
		}

		/// <summary>
		/// Same renaming rule as for collectibles, keyed on the constructible definition.
		/// </summary>
		private void ConstructionUpdateGameObjectNameIFN()
		{
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.Construction)
			{
				string name = this.constructibleDefinition.XmlSerializableElementName;
				if (!string.IsNullOrEmpty(name) && base.gameObject.name != name)
				{
					base.gameObject.name = name;
				}
			}
		}

		/// <summary>
		/// Besides a constructible definition that resolves in the datatable, both the current and
		/// the initial building visual affinity must be set. The settlement GUID is fixed at 1 and
		/// the pool index at 0 for every preview.
		/// </summary>
		private bool FillConstructionInfo(ref ConstructionInfo constructionInfo)
		{
			Cyrotor.StaticString constructibleDefinitionName = this.constructibleDefinition.ElementName;
			if (constructibleDefinitionName == Cyrotor.StaticString.Empty)
			{
				return false;
			}
			if (this.buildingVisualAffinity.ElementName == Cyrotor.StaticString.Empty || this.initialBuildingVisualAffinity.ElementName == Cyrotor.StaticString.Empty)
			{
				return false;
			}
			if (this.constructibleDefinition.GetDatatableElement<ConstructibleDefinition, ConstructibleDefinition>() == null)
			{
				return false;
			}
			constructionInfo.ConstructibleDefinitionName = constructibleDefinitionName;
			constructionInfo.VisualAffinityName = this.buildingVisualAffinity.ElementName;
			constructionInfo.InitialVisualAffinityName = this.initialBuildingVisualAffinity.ElementName;
			constructionInfo.PoolAllocationIndex = 0;
			constructionInfo.SettlementSimulationEntityGUID = 1UL;
			constructionInfo.IsStarted = this.constructionIsStarted;
			WorldPosition worldPosition = new WorldPosition(this.worldPositionColumn, this.worldPositionRow);
			constructionInfo.TileIndex = worldPosition.ToTileIndex();
			return true;
		}

		private void UpdateConstructionNotLoaded()
		{
			this.ConstructionUpdateGameObjectNameIFN();
		}

		/// <summary>
		/// Unlike the collectible, a construction preview is never released while its kind stays
		/// selected. It is created on the first valid frame and refreshed from the info on each
		/// later one.
		/// </summary>
		private void UpdateConstruction()
		{
			this.ConstructionUpdateGameObjectNameIFN();
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.Construction)
			{
				this.constructibleDefinition.InitializeStaticStrings();
				this.buildingVisualAffinity.InitializeStaticStrings();
				this.initialBuildingVisualAffinity.InitializeStaticStrings();
				ConstructionInfo constructionInfo = default(ConstructionInfo);
				if (this.FillConstructionInfo(ref constructionInfo))
				{
					if (this.presentationConstruction == null)
					{
						this.presentationConstruction = PresentationConstruction.CreatePresentationConstruction(ref constructionInfo, base.transform, false, true);
					}
					else
					{
						this.presentationConstruction.UpdateFromConstructionInfo(ref constructionInfo, false, true);
					}
					this.presentationConstruction.enabled = true;
					return;
				}
			}
			else
			{
				if (this.presentationConstruction)
				{
					this.presentationConstruction.Release(PresentationEntity.ReleasePolicy.Default);
					UnityEngine.Object.Destroy(this.presentationConstruction.gameObject);
				}
				this.presentationConstruction = null;
			}
		}

		private void UnloadConstruction()
		{
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.Construction && this.presentationConstruction != null)
			{
				this.presentationConstruction.Release(PresentationEntity.ReleasePolicy.Default);
			}
			this.presentationConstruction = null;
		}

		/// <summary>
		/// Linear scan of every registered tester. Null entries are skipped, and the first tester
		/// whose column and row give an equal WorldPosition wins, so with two testers on one tile
		/// the one registered earlier is returned. Returns null when none matches.
		/// </summary>
		public static PresentationEntityLevelBuildTester FindTester(WorldPosition worldPosition)
		{
			int count = allTesters.Count;
			for (int i = 0; i < count; i++)
			{
				if (allTesters[i] != null && allTesters[i].WorldPosition == worldPosition)
				{
					return allTesters[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Called from Load, and RemoveTester from Unload, so only loaded testers are searchable.
		/// List.Remove drops only the first matching entry.
		/// </summary>
		private static void AddTester(PresentationEntityLevelBuildTester tester)
		{
			allTesters.Add(tester);
		}

		private static void RemoveTester(PresentationEntityLevelBuildTester tester)
		{
			allTesters.Remove(tester);
		}

		private void DistrictCopyFrom(PresentationEntityLevelBuildTester tester)
		{
			this.districtDefinition = tester.districtDefinition;
			this.eraDefinition = tester.eraDefinition;
			this.statusDefinition = tester.statusDefinition;
			this.healthRatio = tester.healthRatio;
			this.visualLevel = tester.visualLevel;
			this.fortificationLevel = tester.fortificationLevel;
			this.fortificationHealthRatio = tester.fortificationHealthRatio;
			this.districtStatus = tester.districtStatus;
		}

		/// <summary>
		/// Validates before filling, and any failure returns false. It requires a district name
		/// that resolves to a DistrictDefinition through the ConstructibleDefinition datatable,
		/// both visual affinities, a fortification health ratio from 0 to 1, a visual level from 0
		/// to 2, and an available terrain-Fx asset repository.
		/// </summary>
		private bool FillDistrictInfo(ref DistrictInfo districtInfo)
		{
			Cyrotor.StaticString districtDefinitionName = this.districtDefinition.ElementName;
			if (districtDefinitionName == Cyrotor.StaticString.Empty)
			{
				return false;
			}
			if (this.buildingVisualAffinity.ElementName == Cyrotor.StaticString.Empty || this.initialBuildingVisualAffinity.ElementName == Cyrotor.StaticString.Empty)
			{
				return false;
			}
			DistrictDefinition datatableElement = this.districtDefinition.GetDatatableElement<DistrictDefinition, ConstructibleDefinition>();
			if (datatableElement == null)
			{
				return false;
			}
			if (this.fortificationHealthRatio < 0f || this.fortificationHealthRatio > 1f)
			{
				return false;
			}
			if (this.visualLevel < 0 || this.visualLevel > 2)
			{
				return false;
			}
			if (Cyrotor.Mercury.Terrain.Fx.AssetReferenceRepository.Instance() == null)
			{
				return false;
			}
			Cyrotor.StaticString eraDefinitionName = this.eraDefinition.ElementName;
			// The era name is resolved to an index through the terrain-Fx asset repository rather
			// than passed by name.
			districtInfo.EraIndex = Cyrotor.Mercury.Terrain.Fx.AssetReferenceRepository.Instance().IndexOf(28, ref eraDefinitionName);
			districtInfo.DistrictDefinitionName = districtDefinitionName;
			districtInfo.VisualAffinityName = this.buildingVisualAffinity.ElementName;
			districtInfo.InitialVisualAffinityName = this.initialBuildingVisualAffinity.ElementName;
			districtInfo.HealthRatio = this.healthRatio;
			districtInfo.VisualLevel = this.visualLevel;
			// A fortification level of 0 means unfortified, yet FortificationLevel is clamped to
			// at least 1. Level 0 gives IsFortified false with FortificationLevel 1; level 3 gives
			// true with 3.
			districtInfo.IsFortified = (this.fortificationLevel > 0);
			districtInfo.FortificationHealthRatio = this.fortificationHealthRatio;
			districtInfo.FortificationLevel = Math.Max(1, this.fortificationLevel);
			districtInfo.PoolAllocationIndex = 0;
			districtInfo.SettlementSimulationEntityGUID = 1UL;
			districtInfo.SettlementPoolIndex = -1;
			districtInfo.DistrictStatus = this.districtStatus;
			districtInfo.PollutionNet = this.pollutionNet;
			WorldPosition worldPosition = new WorldPosition(this.worldPositionColumn, this.worldPositionRow);
			districtInfo.TileIndex = worldPosition.ToTileIndex();
			// City and Wonder map to their own district types and None maps to Unknown; every
			// other constructible type is treated as a standard district.
			switch (datatableElement.ConstructibleType)
			{
			case ConstructibleType.City:
				districtInfo.DistrictType = DistrictTypes.City;
				break;
			case ConstructibleType.None:
				districtInfo.DistrictType = DistrictTypes.Unknown;
				break;
			case ConstructibleType.Wonder:
				districtInfo.DistrictType = DistrictTypes.Wonder;
				break;
			default:
				districtInfo.DistrictType = DistrictTypes.Standard;
				break;
			}
			// Final gate matches the earlier check: visual levels 0 to 2 produce a preview.
			return (!districtInfo.IsFortified || (districtInfo.FortificationHealthRatio >= 0f && districtInfo.FortificationHealthRatio <= 1f)) && districtInfo.VisualLevel >= 0 && districtInfo.VisualLevel <= 2;
		}

		/// <summary>
		/// Puts back the terrain type remembered by ApplyTerrainType. The provider is also checked
		/// as a Unity object, so a destroyed provider is skipped. The stored name is looked up in
		/// the provider's current name list, so the index passed is -1 if that name is absent. The
		/// remembered state is cleared whenever something was remembered and both providers exist,
		/// even if the write itself was skipped.
		/// </summary>
		private void RestoreTerrainTypeIFN()
		{
			if (this.previousTerrainType != null && Presentation.WorldMapProvider != null && Presentation.WorldMapProvider.WorldMapTerrainTypeProvider != null)
			{
				IWorldMapTerrainTypeProvider worldMapTerrainTypeProvider = Presentation.WorldMapProvider.WorldMapTerrainTypeProvider;
				if ((worldMapTerrainTypeProvider as UnityEngine.Object) != null)
				{
					string[] terrainTypeNames = worldMapTerrainTypeProvider.GetTerrainTypeNames();
					if (terrainTypeNames != null)
					{
						int index = Array.IndexOf<string>(terrainTypeNames, this.previousTerrainType);
						worldMapTerrainTypeProvider.SetTerrainTypeIndex(this.previousTerrainTypeWorldPosition.ToHexagonOffsetCoords(), index);
					}
				}
				this.previousTerrainType = null;
				this.previousTerrainTypeWorldPosition = WorldPosition.Invalid;
			}
		}

		/// <summary>
		/// Does nothing when the same terrain is already applied at the current position. Otherwise
		/// any earlier swap is undone first, so at most one tile stays altered; then the tile's
		/// current terrain name is remembered and the new one written. An empty terrainType only
		/// restores.
		/// </summary>
		private void ApplyTerrainType(Cyrotor.StaticString terrainType)
		{
			if (this.previousTerrainType != null && this.applyiedTerrainType == terrainType && this.previousTerrainTypeWorldPosition == this.WorldPosition)
			{
				return;
			}
			this.RestoreTerrainTypeIFN();
			if (Cyrotor.StaticString.IsNullOrEmpty(terrainType))
			{
				return;
			}
			IWorldMapTerrainTypeProvider worldMapTerrainTypeProvider = Presentation.WorldMapProvider.WorldMapTerrainTypeProvider;
			int terrainTypeIndex = worldMapTerrainTypeProvider.GetTerrainTypeIndex(this.WorldPosition.ToHexagonOffsetCoords());
			this.previousTerrainType = worldMapTerrainTypeProvider.GetTerrainTypeNames()[terrainTypeIndex];
			this.previousTerrainTypeWorldPosition = this.WorldPosition;
			this.applyiedTerrainType = terrainType;
			// The "TerrainType_" prefix is cut off before matching against the provider's names,
			// so TerrainType_X is looked up as X.
			string value = terrainType.ToString().Substring("TerrainType_".Length);
			int index = Array.IndexOf<string>(worldMapTerrainTypeProvider.GetTerrainTypeNames(), value);
			worldMapTerrainTypeProvider.SetTerrainTypeIndex(this.WorldPosition.ToHexagonOffsetCoords(), index);
		}

		/// <summary>
		/// Same renaming rule as for collectibles, keyed on the district definition.
		/// </summary>
		private void DistrictUpdateGameObjectNameIFN()
		{
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.District)
			{
				string name = this.districtDefinition.XmlSerializableElementName;
				if (!string.IsNullOrEmpty(name) && base.gameObject.name != name)
				{
					base.gameObject.name = name;
				}
			}
		}

		private void UpdateDistrictNotLoaded()
		{
			this.DistrictUpdateGameObjectNameIFN();
		}

		/// <summary>
		/// Initializes every reference the fill reads, then builds or refreshes the district
		/// preview. The status category is copied into both status slots, and the render mode is
		/// applied. Terrain is swapped only for extension districts with a ReplaceTerrainWith
		/// value; any other valid district restores the tile.
		/// </summary>
		private void UpdateDistrict()
		{
			this.DistrictUpdateGameObjectNameIFN();
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.District)
			{
				this.districtDefinition.InitializeStaticStrings();
				this.eraDefinition.InitializeStaticStrings();
				this.buildingVisualAffinity.InitializeStaticStrings();
				this.initialBuildingVisualAffinity.InitializeStaticStrings();
				this.statusDefinition.InitializeStaticStrings();
				DistrictInfo districtInfo = default(DistrictInfo);
				if (this.FillDistrictInfo(ref districtInfo))
				{
					if (this.presentationDistrict == null)
					{
						this.presentationDistrict = PresentationDistrict.CreatePresentationDistrict(ref districtInfo, base.transform, false, true);
					}
					else
					{
						this.presentationDistrict.UpdateFromDistrictInfo(ref districtInfo, false, true);
					}
					this.presentationDistrict.LevelBuildStatusCategory = this.statusDefinition.ElementName;
					this.presentationDistrict.AdditionalStatusCategory = this.statusDefinition.ElementName;
					this.presentationDistrict.RenderMode = this.renderMode;
					this.presentationDistrict.enabled = true;
					Cyrotor.StaticString b = Cyrotor.StaticString.Empty;
					ExtensionDistrictDefinition extensionDistrictDefinition = this.districtDefinition.GetDatatableElement<DistrictDefinition, ConstructibleDefinition>() as ExtensionDistrictDefinition;
					if (extensionDistrictDefinition)
					{
						b = extensionDistrictDefinition.ReplaceTerrainWith;
					}
					if (b != Cyrotor.StaticString.Empty)
					{
						this.ApplyTerrainType(b);
					}
					else
					{
						this.RestoreTerrainTypeIFN();
					}
				}
				// The low-frequency update runs as long as a preview exists, even when this
				// frame's info was invalid. updateIndex starts at 1, so with an interval of 4 it
				// runs on the 4th and 8th calls, not the first.
				if (this.presentationDistrict != null)
				{
					if (this.updateIndex % PresentationEntityFactoryController.LowFrequencyPresentationDistrictFrameInterval == 0)
					{
						this.presentationDistrict.LowFrequencyUpdate();
					}
					this.updateIndex++;
					return;
				}
			}
			else
			{
				// Switching away from District also restores any swapped terrain.
				if (this.presentationDistrict)
				{
					this.presentationDistrict.Release(PresentationEntity.ReleasePolicy.Default);
					UnityEngine.Object.Destroy(this.presentationDistrict.gameObject);
				}
				this.presentationDistrict = null;
				this.RestoreTerrainTypeIFN();
			}
		}

		/// <summary>
		/// Terrain is restored whatever entityType is, because the swap is tracked apart from the
		/// entity kind.
		/// </summary>
		private void UnloadDistrict()
		{
			this.RestoreTerrainTypeIFN();
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.District && this.presentationDistrict != null)
			{
				this.presentationDistrict.Release(PresentationEntity.ReleasePolicy.Default);
			}
			this.presentationDistrict = null;
		}

		private void JettyCopyFrom(PresentationEntityLevelBuildTester tester)
		{
			this.eraDefinition = tester.eraDefinition;
			this.healthRatio = tester.healthRatio;
			this.buildingVisualAffinity = tester.buildingVisualAffinity;
		}

		/// <summary>
		/// A jetty is filled into a RoundHouseInfo. The era becomes the buyer era index, the
		/// building affinity becomes the buyer affinity, and healthRatio becomes the ransack health
		/// ratio. Only the affinity and era references are required.
		/// </summary>
		private bool FillJettyInfo(ref RoundHouseInfo jettyInfo)
		{
			if (this.buildingVisualAffinity.ElementName == Cyrotor.StaticString.Empty || this.eraDefinition.ElementName == Cyrotor.StaticString.Empty)
			{
				return false;
			}
			Cyrotor.StaticString eraDefinitionName = this.eraDefinition.ElementName;
			jettyInfo.BuyerEraIndex = Cyrotor.Mercury.Terrain.Fx.AssetReferenceRepository.Instance().IndexOf(28, ref eraDefinitionName);
			jettyInfo.BuyerVisualAffinity = this.buildingVisualAffinity.ElementName;
			jettyInfo.RansackHealthRatio = this.healthRatio;
			WorldPosition worldPosition = new WorldPosition(this.worldPositionColumn, this.worldPositionRow);
			jettyInfo.TileIndex = worldPosition.ToTileIndex();
			return true;
		}

		/// <summary>
		/// Jetties have no definition to take a name from, so the GameObject is named Jetty while
		/// that kind is selected.
		/// </summary>
		private void JettyUpdateGameObjectNameIFN()
		{
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.Jetty)
			{
				base.gameObject.name = "Jetty";
			}
		}

		private void UpdateJettyNotLoaded()
		{
			this.JettyUpdateGameObjectNameIFN();
		}

		/// <summary>
		/// Creates the jetty preview on the first valid frame and refreshes it on later ones.
		/// Invalid info leaves an existing preview untouched.
		/// </summary>
		private void UpdateJetty()
		{
			this.JettyUpdateGameObjectNameIFN();
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.Jetty)
			{
				this.eraDefinition.InitializeStaticStrings();
				this.buildingVisualAffinity.InitializeStaticStrings();
				RoundHouseInfo roundHouseInfo = default(RoundHouseInfo);
				if (this.FillJettyInfo(ref roundHouseInfo))
				{
					if (this.presentationJetty == null)
					{
						this.presentationJetty = PresentationJetty.CreatePresentationJetty(ref roundHouseInfo, base.transform, false);
						return;
					}
					this.presentationJetty.UpdateFromJettyInfo(ref roundHouseInfo, false);
					return;
				}
			}
			else
			{
				if (this.presentationJetty)
				{
					this.presentationJetty.Release(PresentationEntity.ReleasePolicy.Default);
					UnityEngine.Object.Destroy(this.presentationJetty.gameObject);
				}
				this.presentationJetty = null;
			}
		}

		private void UnloadJetty()
		{
			if (this.entityType == PresentationEntityLevelBuildTester.EntityTypeEnum.Jetty && this.presentationJetty != null)
			{
				this.presentationJetty.Release(PresentationEntity.ReleasePolicy.Default);
			}
			this.presentationJetty = null;
		}

		public WorldPosition WorldPosition
		{
			get
			{
				return new WorldPosition(this.worldPositionColumn, this.worldPositionRow);
			}
		}

		/// <summary>
		/// Stores the new tile and moves the transform at once, rather than waiting for the next
		/// Update.
		/// </summary>
		public void SetWorldPosition(WorldPosition nextWorldPosition)
		{
			this.worldPositionColumn = nextWorldPosition.Column;
			this.worldPositionRow = nextWorldPosition.Row;
			this.UpdatePos();
		}

		/// <summary>
		/// Passes the stored column and row through WorldPosition and writes back any value its
		/// constructor changed, so the serialized fields match what WorldPosition reports. The tile
		/// centre is projected onto the plane. Height comes from the map's elevation step when a
		/// world map provider exists; otherwise the current Y is kept. The transform is written
		/// only when the target differs.
		/// </summary>
		public void UpdatePos()
		{
			WorldPosition worldPosition = new WorldPosition(this.worldPositionColumn, this.worldPositionRow);
			if (this.worldPositionColumn != worldPosition.Column)
			{
				this.worldPositionColumn = worldPosition.Column;
			}
			if (this.worldPositionRow != worldPosition.Row)
			{
				this.worldPositionRow = worldPosition.Row;
			}
			OffsetCoords coords = new OffsetCoords(this.worldPositionColumn, this.worldPositionRow);
			UnityEngine.Vector2 planePosition = TerrainHexagonMath.OffsetHexToPlanePosition(coords);
			Vector3 position = base.transform.position;
			Vector3 targetPosition = position;
			if (Presentation.WorldMapProvider != null)
			{
				float y = TerrainHexagonMath.HexElevationStepToTerrainElevation(Presentation.WorldMapProvider.WorldMapElevationProvider.GetElevation(coords));
				targetPosition = new Vector3(planePosition.x, y, planePosition.y);
			}
			else
			{
				targetPosition = new Vector3(planePosition.x, position.y, planePosition.y);
			}
			if (targetPosition != position)
			{
				base.transform.position = targetPosition;
			}
		}

		/// <summary>
		/// Copies the entity kind and every per-kind setting from another tester, but the copy
		/// keeps its own column and row.
		/// </summary>
		public void CopyFromExceptPos(PresentationEntityLevelBuildTester tester)
		{
			this.entityType = tester.entityType;
			this.buildingVisualAffinity = tester.buildingVisualAffinity;
			this.initialBuildingVisualAffinity = tester.initialBuildingVisualAffinity;
			this.settlementGUID = tester.settlementGUID;
			this.DistrictCopyFrom(tester);
			this.ConstructionCopyFrom(tester);
			this.CollectibleCopyFrom(tester);
			this.JettyCopyFrom(tester);
		}

		/// <summary>
		/// Starts no load in edit mode. While unloaded, Update only renames the GameObject.
		/// </summary>
		protected void OnEnable()
		{
			if (UnityEngine.Application.isPlaying)
			{
				base.LoadIFN();
				return;
			}
		}

		/// <summary>
		/// Readiness check for loading. Cached services are fetched only while still null, and the
		/// presentation asset repository is asked to load on each call. Returns true only when the
		/// base check, the constructible database, the factory settings, the loaded repository and
		/// its assets, Presentation start and the camera service are all present.
		/// </summary>
		protected override bool ResolveDependencies()
		{
			bool baseResolved = base.ResolveDependencies();
			this.cameraGraphicService = ((this.cameraGraphicService != null) ? this.cameraGraphicService : RenderContextAccess.GetInstance<CameraGraphicService>(0));
			this.terrainPickingService = ((this.terrainPickingService != null) ? this.terrainPickingService : RenderContextAccess.GetInstance<ITerrainPickingService>(0));
			bool hasConstructibleDatabase = Databases.GetDatabase<ConstructibleDefinition>(false) != null;
			bool hasFactorySettings = PresentationEntityFactoryControllerSettings.Instance != null;
			Cyrotor.Mercury.Data.Presentation.AssetReferenceRepository x = Cyrotor.Mercury.Data.Presentation.AssetReferenceRepository.Instance();
			bool assetsLoaded = false;
			if (x != null)
			{
				x.LoadIFN();
				assetsLoaded = (x.Loaded && x.AssetLoaded);
			}
			bool meshControllerStarted = Presentation.PresentationEntityMeshController && Presentation.PresentationEntityMeshController.HasBeenStarted;
			bool presentationStarted = Presentation.HasBeenStarted;
			return baseResolved && hasConstructibleDatabase && hasFactorySettings && assetsLoaded && presentationStarted && this.cameraGraphicService != null;
		}

		protected override void Load()
		{
			base.Load();
			PresentationEntityLevelBuildTester.AddTester(this);
		}

		/// <summary>
		/// Each kind's preview is released before the base unload and deregistration. The services
		/// are cleared, so the next ResolveDependencies fetches them again.
		/// </summary>
		protected override void Unload()
		{
			this.UnloadCollectible();
			this.UnloadDistrict();
			this.UnloadConstruction();
			this.UnloadJetty();
			base.Unload();
			PresentationEntityLevelBuildTester.RemoveTester(this);
			this.cameraGraphicService = null;
			this.terrainPickingService = null;
		}

		protected override void OnDisable()
		{
			base.UnloadIFN();
		}

		protected void Update()
		{
			if (!this.Loaded)
			{
				this.UpdateNotLoaded();
				return;
			}
			this.UpdateLoaded();
		}

		/// <summary>
		/// Position is updated first, so the per-kind updates see the current tile.
		/// </summary>
		protected void UpdateLoaded()
		{
			this.UpdatePos();
			this.UpdateDistrict();
			this.UpdateConstruction();
			this.UpdateCollectible();
			this.UpdateJetty();
		}

		protected void UpdateNotLoaded()
		{
			this.UpdateDistrictNotLoaded();
			this.UpdateConstructionNotLoaded();
			this.UpdateCollectibleNotLoaded();
			this.UpdateJettyNotLoaded();
		}

		[SerializeField]
		[DatatableElementReference(typeof(CollectibleDefinition))]
		private DatatableElementReference collectibleDefinition;

		[SerializeField]
		private bool collectibleIsCollected;

		/// <summary>
		/// Passed to the collectible's create and update calls; defaults to true.
		/// </summary>
		[SerializeField]
		private bool collectibleIsDetected = true;

		[NonSerialized]
		private PresentationCollectible presentationCollectible;

		[SerializeField]
		[DatatableElementReference(typeof(ConstructibleDefinition))]
		private DatatableElementReference constructibleDefinition;

		[SerializeField]
		private bool constructionIsStarted;

		[NonSerialized]
		private PresentationConstruction presentationConstruction;

		[SerializeField]
		[DatatableElementReference(typeof(DistrictDefinition))]
		private DatatableElementReference districtDefinition;

		[SerializeField]
		[DatatableElementReference(typeof(EraDefinition))]
		private DatatableElementReference eraDefinition;

		[SerializeField]
		[DatatableElementReference(typeof(StatusCategory))]
		private DatatableElementReference statusDefinition;

		/// <summary>
		/// Feeds the district's HealthRatio and the jetty's RansackHealthRatio.
		/// </summary>
		[SerializeField]
		[Range(0f, 1f)]
		private float healthRatio = 1f;

		[SerializeField]
		[Range(0f, 3f)]
		private int visualLevel;

		/// <summary>
		/// 0 means unfortified; see FillDistrictInfo for the clamp.
		/// </summary>
		[SerializeField]
		[Range(0f, 5f)]
		private int fortificationLevel;

		[SerializeField]
		[Range(0f, 1f)]
		private float fortificationHealthRatio = 1f;

		[SerializeField]
		private DistrictStatus districtStatus;

		[SerializeField]
		private HgFxAnchorComponent.RenderModeEnum renderMode;

		[SerializeField]
		[Range(0f, 200f)]
		private float pollutionNet;

		[NonSerialized]
		private PresentationDistrict presentationDistrict;

		/// <summary>
		/// Terrain name last applied by ApplyTerrainType, used to skip repeated swaps on the same
		/// tile.
		/// </summary>
		[NonSerialized]
		private Cyrotor.StaticString applyiedTerrainType = Cyrotor.StaticString.Empty;

		/// <summary>
		/// The tile's original terrain name from before the swap; null means there is nothing to
		/// restore.
		/// </summary>
		[NonSerialized]
		private string previousTerrainType;

		[NonSerialized]
		private WorldPosition previousTerrainTypeWorldPosition;

		/// <summary>
		/// Call counter for the district low-frequency update, starting at 1.
		/// </summary>
		[NonSerialized]
		private int updateIndex = 1;

		[NonSerialized]
		private PresentationJetty presentationJetty;

		[SerializeField]
		private PresentationEntityLevelBuildTester.EntityTypeEnum entityType;

		[SerializeField]
		private int worldPositionColumn;

		[SerializeField]
		private int worldPositionRow;

		private SimulationEntityGUID settlementGUID = 1UL;

		[SerializeField]
		[DatatableElementReference(typeof(BuildingVisualAffinityDefinition))]
		private DatatableElementReference buildingVisualAffinity;

		[SerializeField]
		[DatatableElementReference(typeof(BuildingVisualAffinityDefinition))]
		private DatatableElementReference initialBuildingVisualAffinity;

		[NonSerialized]
		private CameraGraphicService cameraGraphicService;

		[NonSerialized]
		private ITerrainPickingService terrainPickingService;

		/// <summary>
		/// Shared by every instance; holds the loaded testers that FindTester searches.
		/// </summary>
		private static List<PresentationEntityLevelBuildTester> allTesters = new List<PresentationEntityLevelBuildTester>();

		public enum EntityTypeEnum
		{
			District,
			Construction,
			RoundHouse,
			Collectible,
			Jetty
		}
	}
}
