/*
 * Keeps the on-map look of one settlement district in step with simulation data. A factory method
 * builds the district from a DistrictInfo. Later, UpdateFromDistrictInfo and
 * UpdateFromBattleReportDistrictInfo compare the incoming values with cached fields, store the new
 * ones and redraw only the parts that changed, choosing an HgFx event that sets how each visual
 * transitions. Visuals go to four channels of the inherited level-build component (main,
 * fortification, additional status, additional layer), and every channel's asset request is built
 * by FillRequest. Terrain-side state (district feedback, ground material index, hexagon sculpting
 * index) is pushed to the world map feedback provider and must be withdrawn before a move or
 * destruction. UpdateLevelBuild loads the cached constructible definition that the other requests
 * and the sculpting lookup read, so it runs before them.
 */
using UnityEngine;
using System;
using Cyrotor;
using Cyrotor.Framework;
using static Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Framework.Asset;
using HgFxEventNameEnum = Cyrotor.Mercury.Fx.HgFx.HgFxAnchorComponent.EventNameEnum;
using DistrictStates = Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums.DistrictState;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Besides drawing the district, it acts as a battle target and a hover-feedback provider. The
	/// battle-facing members read fortification health, not the district's general health ratio.
	/// </summary>
	public class PresentationDistrict : PresentationEntityLevelBuild, IPresentationEntityFeedbackProvider, IPresentationBattleEntityAttackable, IWorldPosition
	{
		/// <summary>
		/// Static, so expanding the debug section in one district's inspector expands it for every
		/// district.
		/// </summary>
		private static bool showPresentationDistrictValues = false;

		/// <summary>
		/// Appends this district's cached presentation fields to the base inspector output as
		/// read-only labels; nothing is changed.
		/// </summary>
		public override void OnInspectorGUI()
		{
			base.OnInspectorGUI();

			if (PresentationEntity.TitleOnGUI("PresentationDistrict", ref PresentationDistrict.showPresentationDistrictValues))
			{
				GUILayout.Label(string.Format("   SettlementGUID : {0}", this.settlementGUID), new GUILayoutOption[0]);
				GUILayout.Label("    -", new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   ConstructibleDefinitionName : {0}", this.constructibleDefinitionName.ToString()), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   VisualAffinityName : {0}", this.visualAffinityName.ToString()), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   InitialVisualAffinityName : {0}", this.initialVisualAffinityName.ToString()), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   LevelBuildStatusCategory : {0}", this.levelBuildStatusCategory.ToString()), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   AdditionalStatusCategory : {0}", this.additionalStatusCategory.ToString()), new GUILayoutOption[0]);
				GUILayout.Label("    -", new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   IsFortified : {0}", this.isFortified ? "true" : "false"), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   FortificationHealthRatio : {0:0.00}", this.fortificationHealthRatio), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   FortificationLevel : {0}", this.fortificationLevel), new GUILayoutOption[0]);
				GUILayout.Label("    -", new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   EraIndex : {0}", this.eraIndex), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   VisualLevel : {0}", this.visualLevel), new GUILayoutOption[0]);
				GUILayout.Label("    -", new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   DistrictType : {0}", this.districtType), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   DistrictStatus : {0}", this.districtStatus), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   FeedbackAdded : {0}", this.feedbackAdded), new GUILayoutOption[0]);
				GUILayout.Label(string.Format("   FeedbackAddedDistrictType : {0}", this.feedbackAddedDistrictType), new GUILayoutOption[0]);
			}
		}

		/// <summary>
		/// These explicit interface members forward to the inherited properties, so battle code
		/// sees the same identity and tile as the rest of the presentation.
		/// </summary>
		ulong IPresentationBattleEntityAttackable.SimulationEntityGuid
		{
			get
			{
				return this.SimulationEntityGuid;
			}
		}

		WorldPosition IPresentationBattleEntityAttackable.WorldPosition
		{
			get
			{
				return this.WorldPosition;
			}
		}

		/// <summary>
		/// None means the district has no battle role; CanShowHoveredFeedback depends on this.
		/// </summary>
		public BattleGroupRoleType BattleGroupRole
		{
			get
			{
				return this.battleGroupRole;
			}
			set
			{
				this.battleGroupRole = value;
			}
		}

		/// <summary>
		/// Used as the index into the empire colour table in GetEmpireColors. It is set by the
		/// factory, and by UpdateFromDistrictInfo when the owner changes.
		/// </summary>
		public int EmpireIndex { get; set; }
		public static readonly float FortificationHealthDamagedTreshold = 0.66f;
		public static StaticString BeforeCampDistrictDefinition = new StaticString("Extension_Camp_BeforeCamp");
		public static StaticString CampDistrictDefinition = new StaticString("Extension_Camp_CampCenter");
		public static StaticString CityCenterDistrictDefinition = new StaticString("Extension_Base_CityCenter");
		public static StaticString CampRelocationDefinition = new StaticString("ConstructibleAction_CampRelocationCenter");
		/// <summary>
		/// Wildcard asset-repository database names, one per visual channel or terrain lookup.
		/// UpdateHexagonSculpting tries the two alternative sculpting databases when the default
		/// one yields no definition.
		/// </summary>
		public static StaticString DistrictAssetReferenceDatabaseName = new StaticString("*/District/Main");
		public static StaticString DistrictBattlementAssetReferenceDatabaseName = new StaticString("*/District/Battlement");
		public static StaticString DistrictAdditionalStatusLayerAssetReferenceDatabaseName = new StaticString("*/District/AdditionalStatus");
		public static StaticString ConstructibleGroundMaterialAssetReferenceDatabaseName = new StaticString("*/District/GroundMaterial");
		public static StaticString DistrictAdditionalLayer = new StaticString("*/District/DistrictAdditionalLayer");
		public static StaticString ConstructibleHexagonSculptingAssetReferenceDatabaseName = new StaticString("*/District/HexagonSculpting");
		public static StaticString ConstructiblePOIHexagonSculptingAssetReferenceDatabaseName = new StaticString("*/District/PointOfInterest/HexagonSculpting");
		public static StaticString DistrictArtificialWonderHexagonSculptingAssetReferenceDatabaseName = new StaticString("*/District/ArtificialWonder/HexagonSculpting");

		public override bool CanShowHoveredFeedback
		{
			get
			{
				// The hover highlight needs three things: the base conditions, a battle role, and
				// a battle report cursor as the current cursor.
				BattleReportCursor battleReportCursor = Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
				return base.CanShowHoveredFeedback && this.BattleGroupRole != BattleGroupRoleType.None && battleReportCursor != null;
			}
		}

		public SimulationEntityGUID SettlementGUID
		{
			get
			{
				return this.settlementGUID;
			}
		}

		public bool IsFortified
		{
			get
			{
				return this.isFortified;
			}
		}

		public float FortificationHealthRatio
		{
			get
			{
				return this.fortificationHealthRatio;
			}
		}

		public int FortificationLevel
		{
			get
			{
				return this.fortificationLevel;
			}
		}

		public DistrictTypes DistrictType
		{
			get
			{
				return this.districtType;
			}
		}

		public HgFxAnchorComponent.RenderModeEnum RenderMode
		{
			get
			{
				return this.renderMode;
			}
			set
			{
				// The change-only guard avoids needless rebuilds of the main channel. While the
				// component is disabled, the new mode is only stored and takes effect on the next
				// UpdateLevelBuild.
				if (this.renderMode != value)
				{
					this.renderMode = value;
					if (base.enabled)
					{
						this.UpdateLevelBuild(HgFxAnchorComponent.EventNameEnum.NONE);
					}
				}
			}
		}

		public StaticString LevelBuildStatusCategory
		{
			get
			{
				return this.levelBuildStatusCategory;
			}
			set
			{
				// Unlike RenderMode, a change here redraws the main channel even when the
				// component is disabled.
				if (value != this.levelBuildStatusCategory)
				{
					this.levelBuildStatusCategory = value;
					this.UpdateLevelBuild(HgFxAnchorComponent.EventNameEnum.NONE);
				}
			}
		}

		public StaticString AdditionalStatusCategory
		{
			get
			{
				return this.additionalStatusCategory;
			}
			set
			{
				if (value != this.additionalStatusCategory)
				{
					this.additionalStatusCategory = value;
					// UpdateAdditionalStatus clears channel 2 when the new category is null or
					// empty.
					UpdateAdditionalStatus(HgFxAnchorComponent.EventNameEnum.NONE);
				}
			}
		}

		public StaticString ConstructibleDefinitionName
		{
			get
			{
				return this.constructibleDefinitionName;
			}
		}

		WorldPosition IWorldPosition.WorldPosition
		{
			get
			{
				return this.WorldPosition;
			}
		}

		private BattleGroupRoleType battleGroupRole = BattleGroupRoleType.None;
		/// <summary>
		/// Filled lazily by GetPositionInformation, where zero also means not yet computed.
		/// </summary>
		private UnityEngine.Vector3 unityPosition = UnityEngine.Vector3.zero;
		private SimulationEntityGUID settlementGUID;
		private bool isFortified = false;
		private int fortificationLevel = 0;
		/// <summary>
		/// Battlement health as supplied by the simulation. It drives attackability, hover and the
		/// fortification channel.
		/// </summary>
		private float fortificationHealthRatio = 1f;
		/// <summary>
		/// General district health, used by every channel except fortification.
		/// </summary>
		private float healthRatio = 1f;
		/// <summary>
		/// Both stay -1 until the first DistrictInfo sets them.
		/// </summary>
		private int visualLevel = -1;
		private int eraIndex = -1;
		private StaticString constructibleDefinitionName;
		private StaticString visualAffinityName;
		private StaticString initialVisualAffinityName;
		private float pollutionNet = 0f;
		/// <summary>
		/// Channel indices in the level-build component; each Update method writes only its own
		/// channel.
		/// </summary>
		private static int mainLevelBuildComponantLayer = 0;
		private static int fortificationLevelBuildComponantLayer = 1;
		private static int additionalStatusLevelBuildComponantLayer = 2;
		private static int districtAdditionalLayerIndex = 3;
		private StaticString levelBuildStatusCategory;
		private StaticString additionalStatusCategory;
		private DistrictTypes districtType;
		private DistrictStatus districtStatus;
		/// <summary>
		/// Records what was last sent to the world map feedback provider, so RemoveFeedback can
		/// undo exactly that entry even if districtType has changed since.
		/// </summary>
		private bool feedbackAdded = false;
		private Cyrotor.Mercury.Terrain.DistrictTypes feedbackAddedDistrictType = Cyrotor.Mercury.Terrain.DistrictTypes.Central;
		/// <summary>
		/// Cached lookup keyed by constructibleDefinitionName and refreshed in UpdateLevelBuild;
		/// the sculpting lookup reads its ConstructibleType.
		/// </summary>
		private ConstructibleDefinition constructibleDefinition = null;
		/// <summary>
		/// The last request used for each terrain lookup. If a new request is equal to it, the
		/// asset resolution is skipped unless force is set.
		/// </summary>
		private AssetReferenceRepositoryRequest groundMaterialDefinitionRequest;
		private AssetReferenceRepositoryRequest hexagonSculptingDefinitionRequest;
		/// <summary>
		/// The last index pushed to the feedback provider for this tile; 0 clears it.
		/// </summary>
		private int groundMaterialDefinitionIndex;
		private int hexagonSculptingDefinitionIndex;
		private HgFxAnchorComponent.RenderModeEnum renderMode;

		public bool IsAttackable()
		{
			// A district whose battlements are at ratio 0 can no longer be targeted.
			return fortificationHealthRatio > 0.0f;
		}

		public void DisplayHoveredFeedback(bool on)
		{
			// Hovering is forced off when battlement health is 0, even if on is requested, which
			// matches IsAttackable.
			if (on && fortificationHealthRatio > 0.0f)
			{
				PresentationEntityFeedback.SetHovered(true, PresentationEntityFeedback.ActivationFlags.Presentation);
			}
			else
			{
				PresentationEntityFeedback.SetHovered(false, PresentationEntityFeedback.ActivationFlags.Presentation);
			}
		}

		UnityEngine.Transform IPresentationEntityFeedbackProvider.Transform
		{
			get
			{
				// Falls back to this component's own transform when the inherited Transform is
				// null.
				return Transform ?? this.transform;
			}
		}

		int IPresentationEntityFeedbackProvider.RevisionIndex
		{
			get
			{
				return 0;
			}
		}

		public void GetPositionInformation(out UnityEngine.Vector3 pos, out UnityEngine.Vector3 direction, out UnityEngine.Vector3 hexagonCenter, out bool hasPawn)
		{
			// Districts are static and never have a pawn, so only a cached centre position is
			// returned. A district whose computed position is exactly the origin is recomputed on
			// each call.
			if (this.unityPosition == UnityEngine.Vector3.zero)
			{
				this.unityPosition = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(WorldPosition, true);
			}
			pos = this.unityPosition;
			hexagonCenter = this.unityPosition;
			hasPawn = false;
			direction = Vector3.zero;
		}

		public bool IsMoving()
		{
			return false;
		}

		bool IPresentationEntityFeedbackProvider.GetEmpireColors(out UnityEngine.Color primary, out UnityEngine.Color secondary, out UnityEngine.Color tertiary)
		{
			// Reads the owner's colours from the game snapshot when its presentation data and
			// empire info exist; otherwise all three colours are white. Both paths return true.
			if (Snapshots.GameSnapshot != null && Snapshots.GameSnapshot.PresentationData != null && Snapshots.GameSnapshot.PresentationData.EmpireInfo != null)
			{
				primary = Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.EmpireIndex].PrimaryColor;
				secondary = Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.EmpireIndex].SecondaryColor;
				tertiary = Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.EmpireIndex].TertiaryColor;
				return true;
			}
			primary = UnityEngine.Color.white;
			secondary = UnityEngine.Color.white;
			tertiary = UnityEngine.Color.white;
			return true;
		}

		public PresentationDistrict()
		{
			this.EmpireIndex = 0;
		}

		/// <summary>
		/// Creates and fills a district from simulation data. All fields are copied before the
		/// Update calls because every request reads them.
		/// </summary>
		public static PresentationDistrict CreatePresentationDistrict(ref DistrictInfo districtInfo, UnityEngine.Transform entityFactoryTransform, bool isStartOrEmpireChange, bool isNewDistrict)
		{
			PresentationDistrict presentationDistrict = AssetReferenceRepositoryRequestHelper.InstanciateEntity<PresentationDistrict>(EntityType.PresentationDistrict, entityFactoryTransform);
			presentationDistrict.SimulationEntityGuid = districtInfo.SimulationEntityGUID;
			presentationDistrict.RandomSeed = districtInfo.PoolAllocationIndex;
			presentationDistrict.settlementGUID = (SimulationEntityGUID)districtInfo.SettlementSimulationEntityGUID;
			presentationDistrict.EmpireIndex = districtInfo.EmpireIndex;
			// The feedback added by this move uses affinity and fortification fields that are not
			// yet copied. UpdateLevelBuild below replaces it through RefreshFeedback once those
			// fields are set.
			presentationDistrict.UpdatePosition(new WorldPosition(districtInfo.TileIndex));
			presentationDistrict.constructibleDefinitionName = districtInfo.DistrictDefinitionName;
			presentationDistrict.visualLevel = districtInfo.VisualLevel;
			presentationDistrict.eraIndex = districtInfo.EraIndex;
			presentationDistrict.pollutionNet = districtInfo.PollutionNet;
			presentationDistrict.visualAffinityName = districtInfo.VisualAffinityName;
			presentationDistrict.initialVisualAffinityName = districtInfo.InitialVisualAffinityName;
			presentationDistrict.isFortified = districtInfo.IsFortified;
			presentationDistrict.fortificationLevel = districtInfo.FortificationLevel;
			presentationDistrict.fortificationHealthRatio = districtInfo.FortificationHealthRatio;
			presentationDistrict.healthRatio = districtInfo.HealthRatio;
			presentationDistrict.districtType = districtInfo.DistrictType;
			presentationDistrict.districtStatus = districtInfo.DistrictStatus;

			// SET_MATERIAL is used only for a brand-new district outside game start or empire
			// change; every other combination of the two flags gives SET. Example: isNewDistrict
			// true and isStartOrEmpireChange false gives SET_MATERIAL.
			HgFxEventNameEnum eventName = HgFxEventNameEnum.SET_MATERIAL;
			if (isStartOrEmpireChange || (!isNewDistrict))
			{
				eventName = HgFxEventNameEnum.SET;
			}
			// UpdateLevelBuild must run first because it loads constructibleDefinition, which
			// FillRequest and UpdateHexagonSculpting read.
			presentationDistrict.UpdateLevelBuild(eventName);
			presentationDistrict.UpdateFortification(eventName);
			presentationDistrict.UpdateAdditionalStatus(eventName);
			presentationDistrict.UpdateGroundMaterial(eventName);
			presentationDistrict.UpdateDistrictAdditionalLayer(eventName);
			presentationDistrict.UpdateHexagonSculpting(eventName);
			presentationDistrict.RenameGameObject();
			return presentationDistrict;
		}

		public void UpdateFromBattleReportDistrictInfo(ref BattleReportDistrictInfo districtInfo)
		{
			// A raw ratio change counts only if it moves the battlements into a different health
			// status. Small hits within one status leave the stored ratio and the visuals
			// unchanged.
			bool isChanged = districtInfo.FortificationHealth != this.fortificationHealthRatio;
			
			if (isChanged)
			{
				HealthStatus oldHealthStatus = PresentationEntityLevelBuildEnums.GetHealthStatusFromHealthProportion(this.fortificationHealthRatio);
				HealthStatus newHealthStatus = PresentationEntityLevelBuildEnums.GetHealthStatusFromHealthProportion(districtInfo.FortificationHealth);
				isChanged = (oldHealthStatus != newHealthStatus);
			}
			
			if (isChanged)
			{
				HgFxEventNameEnum eventName = HgFxEventNameEnum.NONE;
				// Here rising health maps to CHANGE_MATERIAL and falling health to SET_MATERIAL,
				// the reverse of the pairing in UpdateFromDistrictInfo. Example: 0.8 dropping to
				// 0.3 across a status boundary stores 0.3 and sends SET_MATERIAL.
				if (this.fortificationHealthRatio < districtInfo.FortificationHealth)
				{
					eventName = HgFxEventNameEnum.CHANGE_MATERIAL;
				}
				else if (this.fortificationHealthRatio > districtInfo.FortificationHealth)
				{
					eventName = HgFxEventNameEnum.SET_MATERIAL;
				}
				this.fortificationHealthRatio = districtInfo.FortificationHealth;
				UpdateFortification(eventName);
			}
		}

		/// <summary>
		/// Returns true when any part of the visual state was rebuilt. All change flags are
		/// computed before any field is overwritten, because the later blocks compare against the
		/// old values.
		/// </summary>
		public bool UpdateFromDistrictInfo(ref DistrictInfo districtInfo, bool isStartOrEmpireChange, bool isNewDistrict)
		{
			// Identity fields are overwritten every time and do not count as a change.
			this.SimulationEntityGuid = districtInfo.SimulationEntityGUID;
			this.settlementGUID = (SimulationEntityGUID)districtInfo.SettlementSimulationEntityGUID;
			bool isTileIndexChanged = (districtInfo.TileIndex != this.TileIndex);
			bool isDistrictDefinitionChanged = (this.constructibleDefinitionName != districtInfo.DistrictDefinitionName);
			bool isDistrictAffinityUpdated = (this.visualAffinityName != districtInfo.VisualAffinityName) || (this.initialVisualAffinityName != districtInfo.InitialVisualAffinityName);
			bool isEraChanged = (districtInfo.EraIndex != this.eraIndex);
			bool IsEmpireChange = (districtInfo.EmpireIndex != EmpireIndex);
			bool isVisualLevelChanged = (districtInfo.VisualLevel != this.visualLevel);
			bool isDistrictTypeChanged = (districtInfo.DistrictType != this.districtType);
			bool isHealthRatioUpdated = (this.healthRatio != districtInfo.HealthRatio);
			bool isPollutionUpdated = (this.pollutionNet != districtInfo.PollutionNet);
			bool changed = false;
			// Moving first lets the later terrain updates address the new tile.
			if (isTileIndexChanged)
			{
				UpdatePosition(new WorldPosition(districtInfo.TileIndex));
				changed = true;
			}

			// Any of these changes rebuilds the main channel, ground material, additional layer
			// and sculpting. It does not rebuild the fortification or additional status channels.
			// districtType itself is stored only inside the type-change branch.
			if (isDistrictDefinitionChanged || isDistrictAffinityUpdated || isEraChanged || IsEmpireChange || isVisualLevelChanged || isDistrictTypeChanged || isHealthRatioUpdated || isPollutionUpdated)
			{
				this.EmpireIndex = districtInfo.EmpireIndex;
				this.visualLevel = districtInfo.VisualLevel;
				this.healthRatio = districtInfo.HealthRatio;
				this.eraIndex = districtInfo.EraIndex;
				this.pollutionNet = districtInfo.PollutionNet;
				this.constructibleDefinitionName = districtInfo.DistrictDefinitionName;
				this.visualAffinityName = districtInfo.VisualAffinityName;
				this.initialVisualAffinityName = districtInfo.InitialVisualAffinityName;
				if (IsEmpireChange || isDistrictDefinitionChanged)
				{
					RenameGameObject();
				}
				HgFxEventNameEnum eventName = HgFxEventNameEnum.CHANGE;
				// A type change picks a material event: to Rural gives CHANGE_MATERIAL, from Rural
				// gives SET_MATERIAL, and Central to Urban gives SET_MATERIAL. Any other type
				// change keeps CHANGE.
				if (isDistrictTypeChanged)
				{
					DistrictTypes previousDistrictType = districtType;
					districtType = districtInfo.DistrictType;
					if (districtType == DistrictTypes.Rural)
					{
						eventName = HgFxEventNameEnum.CHANGE_MATERIAL;
					}
					else if (previousDistrictType == DistrictTypes.Rural)
					{
						eventName = HgFxEventNameEnum.SET_MATERIAL;
					}
					else if (previousDistrictType == DistrictTypes.Central && districtType == DistrictTypes.Urban)
					{
						eventName = HgFxEventNameEnum.SET_MATERIAL;
					}
				}
				// This is the same override as in the factory. Unless this is a new district
				// outside start or empire change, SET replaces whatever was chosen, so the
				// type-based events only survive for new districts.
				if (isStartOrEmpireChange || (!isNewDistrict))
				{
					eventName = HgFxEventNameEnum.SET;
				}
				UpdateLevelBuild(eventName);
				UpdateGroundMaterial(eventName);
				UpdateDistrictAdditionalLayer(eventName);
				UpdateHexagonSculpting(eventName);
				changed = true;
			}

			// Same health-status filter as the battle report path: a ratio change inside one
			// status is not a fortification update.
			bool isFortificationUpdate = (districtInfo.FortificationHealthRatio != this.fortificationHealthRatio);
			if (isFortificationUpdate)
			{
				HealthStatus oldHealthStatus = PresentationEntityLevelBuildEnums.GetHealthStatusFromHealthProportion(this.fortificationHealthRatio);
				HealthStatus newHealthStatus = PresentationEntityLevelBuildEnums.GetHealthStatusFromHealthProportion(districtInfo.FortificationHealthRatio);
				isFortificationUpdate = (oldHealthStatus != newHealthStatus);
			}

			if (isDistrictDefinitionChanged || isVisualLevelChanged || isDistrictAffinityUpdated || IsEmpireChange || districtInfo.IsFortified != this.isFortified || isFortificationUpdate || districtInfo.FortificationLevel != this.fortificationLevel)
			{
				// The event comes from comparing with the old fortification fields, before they
				// are stored. Example: ratio 0.4 to 0.9 gives SET_MATERIAL, 0.9 to 0.4 gives
				// CHANGE_MATERIAL, an equal ratio with level 1 going to 2 gives CHANGE, and
				// anything else gives NONE.
				HgFxEventNameEnum eventName = HgFxEventNameEnum.NONE;
				if (districtInfo.FortificationHealthRatio > this.fortificationHealthRatio)
				{
					eventName = HgFxEventNameEnum.SET_MATERIAL;
				}
				else if (districtInfo.FortificationHealthRatio < this.fortificationHealthRatio)
				{
					eventName = HgFxEventNameEnum.CHANGE_MATERIAL;
				}
				else if (districtInfo.FortificationLevel != this.fortificationLevel)
				{
					eventName = HgFxEventNameEnum.CHANGE;
				}

				this.isFortified = districtInfo.IsFortified;
				this.fortificationLevel = districtInfo.FortificationLevel;
				this.fortificationHealthRatio = districtInfo.FortificationHealthRatio;

				UpdateFortification(eventName);

				changed = true;
			}

			if (isTileIndexChanged)
			{
				// After a move, the terrain lookups read a different tile's biome and point of
				// interest, so both are rebuilt with SET_MATERIAL.
				UpdateGroundMaterial(HgFxEventNameEnum.SET_MATERIAL);
				UpdateHexagonSculpting(HgFxEventNameEnum.SET_MATERIAL);
				changed = true;
			}

			return changed;
		}

		public override void GetCursorInfo(out int priority, out bool hoverable)
		{
			priority = PresentationEntity.PriorityDistrict;
			// Only districts attached to a valid settlement can be hovered by the cursor.
			hoverable = this.settlementGUID.IsValid;
		}

		/// <summary>
		/// Rebuilds the main channel (layer 0) from general health and the level-build status
		/// category. It then redoes the world map feedback so that it reflects the current
		/// affinity, type and fortification.
		/// </summary>
		public override void UpdateLevelBuild(HgFxEventNameEnum eventName)
		{
			base.UpdateLevelBuild(eventName);

			// Reloads only when nothing is cached or the definition name differs, so steady-state
			// updates skip the database lookup.
			if (this.constructibleDefinition == null || this.constructibleDefinition.Name != this.constructibleDefinitionName)
			{
				IDatabase<ConstructibleDefinition> constructibleDefinitionDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
				this.constructibleDefinition = constructibleDefinitionDatabase.GetValue(this.constructibleDefinitionName);
			}

			AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref DistrictAssetReferenceDatabaseName);
			this.FillRequest(ref request, this.healthRatio, eventName, ref this.levelBuildStatusCategory);

			this.presentationLevelBuildComponent.SetChannel(PresentationDistrict.mainLevelBuildComponantLayer, ref request, this.renderMode, false);

			this.RefreshFeedback();
		}

		public void UpdateAdditionalStatus(HgFxEventNameEnum eventName)
		{
			// An empty category clears channel 2 instead of requesting an asset.
			bool isStatusCategoryNullOrEmpty = StaticString.IsNullOrEmpty(this.additionalStatusCategory);
			if (isStatusCategoryNullOrEmpty == true)
			{
				this.presentationLevelBuildComponent.ClearChannel(PresentationDistrict.additionalStatusLevelBuildComponantLayer);
				return;
			}

			AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref DistrictAdditionalStatusLayerAssetReferenceDatabaseName);
			this.FillRequest(ref request, this.healthRatio, eventName, ref this.additionalStatusCategory);

			this.presentationLevelBuildComponent.SetChannel(PresentationDistrict.additionalStatusLevelBuildComponantLayer, ref request, this.renderMode, false);
		}

		public void UpdateDistrictAdditionalLayer(HgFxEventNameEnum eventName)
		{
			// Layer 3 is always requested; it is filtered by the additional status category when
			// that category is set.
			AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref PresentationDistrict.DistrictAdditionalLayer);
			this.FillRequest(ref request, this.healthRatio, eventName, ref additionalStatusCategory);
			this.presentationLevelBuildComponent.SetChannel(PresentationDistrict.districtAdditionalLayerIndex, ref request, this.renderMode, false);
		}

		public void UpdateFortification(HgFxEventNameEnum eventName, bool force = false)
		{
			// Rebuilds the battlement channel from fortification health with no status category,
			// then redoes the world map feedback so its fortified flag follows.
			AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref DistrictBattlementAssetReferenceDatabaseName);
			StaticString emptyStatusCategory = StaticString.Empty;
			this.FillRequest(ref request, this.fortificationHealthRatio, eventName, ref emptyStatusCategory); // No need of ressource status here.

			
			this.presentationLevelBuildComponent.SetChannel(PresentationDistrict.fortificationLevelBuildComponantLayer, ref request, this.renderMode, false);
			
			this.RefreshFeedback();
			// When this district is fortified, each neighbouring district's battlement channel is
			// refreshed so its visuals can take this one into account. RefreshFortification only
			// re-runs the neighbour's existing channel, so the refresh does not cascade back here.
			if (GetFortificationLevel() > 0 && Presentation.PresentationEntityFactoryController != null)
			{
				// One pass per hexagon direction, six in all.
				for (int i = 0; i < 6; i++)
				{
					Direction direction = (Direction)i;
					WorldPosition neighbour = WorldPosition.GetNeighbour(direction);
					// Neighbours that fall off the map are skipped.
					if (neighbour.IsWorldPositionValid())
					{
						uint managerID = 0u;
						uint districtID = 0u;
						uint dataIndex = 0u;
						OffsetCoords offset = neighbour.ToHexagonOffsetCoords();
						Presentation.WorldMapFeedbackProvider.GetDistrict(offset, ref managerID, ref districtID, ref dataIndex);
						// The feedback provider reports a nonzero manager and data index only
						// where it holds a district; only then is the factory asked for the
						// entity.
						if (managerID > 0u && dataIndex > 0u)
						{
							PresentationDistrict district = ((object)Presentation.PresentationEntityFactoryController.GetDistrictAtPosition(neighbour) as PresentationDistrict);
							if (district != null)
							{
								district.RefreshFortification();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolves the ground material for this tile from the district request plus the tile's
		/// biome, then pushes the resulting index to the world map.
		/// </summary>
		public void UpdateGroundMaterial(HgFxEventNameEnum eventName, bool force = false)
		{
			AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref ConstructibleGroundMaterialAssetReferenceDatabaseName);
			StaticString emptyStatusCategory = StaticString.Empty;
			this.FillRequest(ref request, this.healthRatio, eventName, ref emptyStatusCategory);
			AssetReferenceRepository assetReferenceRepository = AssetReferenceRepository.Instance();

			int tileIndex = this.TileIndex;
			int mapWidth = Presentation.WorldMapProvider.MapWidth;
			int mapHeight = Presentation.WorldMapProvider.MapHeight;
			// Tile indices are row-major. Example: tileIndex 205 on a 100-wide map gives column 5,
			// row 2.
			OffsetCoords offsetCoords = new OffsetCoords(tileIndex % mapWidth, tileIndex / mapWidth);
			int biomeIndex = Presentation.WorldMapProvider.WorldMapBiomeProvider.GetBiomeIndex(offsetCoords);
			// The biome index selects an entry from the provider's name list, and that name
			// becomes the TileBiomeTypeName criterion.
			StaticString biomeName = new StaticString(Presentation.WorldMapProvider.WorldMapBiomeProvider.GetBiomeNames()[biomeIndex]);
			request.Context.SetCriteriaValue((int)AssetReferenceRepository.CriteriaEnum.TileBiomeTypeName, ref biomeName);

			AssetReferenceRepository assetReferenceRepo = AssetReferenceRepository.Instance();

			if (request.CriteriaIndexResolved == false)
			{
				request.ResolveCriterion(assetReferenceRepo);
			}

			// The new request is cached whatever happens next. If it equals the previous one and
			// force is false, nothing further is done.
			bool isAssetReferenceRequestEqual = AssetReferenceRepositoryRequest.Equals(ref request, ref this.groundMaterialDefinitionRequest);
			this.groundMaterialDefinitionRequest = request;
			
			Cyrotor.Framework.Guid guid = default(Cyrotor.Framework.Guid);
			if (isAssetReferenceRequestEqual == false || force == true)
			{
				assetReferenceRepo.GetGuid(ref request, ref guid);
				GroundMaterialDefinitionReference groundMaterialDefinitionReference = AssetDatabase.TryLoadAsset<GroundMaterialDefinitionReference>(guid, null);
				int maxRecursionCount = 5;
				int index = 0;
				// A reference in Indirection mode names another database to query with the same
				// criteria. At most five hops are followed.
				while (index < maxRecursionCount && groundMaterialDefinitionReference != null && groundMaterialDefinitionReference.ReferenceMode == GroundMaterialDefinitionReference.ReferenceModeEnum.Indirection)
				{
					// A broken indirection clears the tile's ground material to 0 and stops.
					if (StaticString.IsNullOrEmpty(groundMaterialDefinitionReference.DatabaseName) == true)
					{
						Diagnostics.LogError(String.Format("Null database name encountered in ground material definition reference {0} with reference mode {1}", groundMaterialDefinitionReference.name, groundMaterialDefinitionReference.ReferenceMode));
						ApplyGroundMaterialDefinition(0);
						return;
					}
					request.DatabaseName = groundMaterialDefinitionReference.DatabaseName;
					assetReferenceRepo.GetGuid(ref request, ref guid);
					groundMaterialDefinitionReference = AssetDatabase.TryLoadAsset<GroundMaterialDefinitionReference>(guid, null);
					index++;
				}

				// Hitting five hops logs an error but still uses the last loaded reference.
				if (index >= maxRecursionCount)
				{
					Diagnostics.LogError(string.Format("Max recursion was reached when interrogating {0} AssetReferenceRepository database. Check if there is an infinite loop.", ConstructibleGroundMaterialAssetReferenceDatabaseName));
				}

				// 0 is the fallback when no reference or definition name was found, and it clears
				// the tile.
				int groundMaterialDefinitionIndex = 0;
				if (groundMaterialDefinitionReference != null && !StaticString.IsNullOrEmpty(groundMaterialDefinitionReference.GroundMaterialDefinitionName))
				{
					StaticString groundMaterialDefinitionName = groundMaterialDefinitionReference.GroundMaterialDefinitionName;
					groundMaterialDefinitionIndex = ((Cyrotor.Mercury.Fx.AssetReferenceRepository)assetReferenceRepository).IndexOf((int)AssetReferenceRepository.CriteriaEnum.GroundMaterialDefinitionName, ref groundMaterialDefinitionName);
				}
				ApplyGroundMaterialDefinition(groundMaterialDefinitionIndex);
			}
		}

		/// <summary>
		/// Follows the same request-compare-resolve pattern as UpdateGroundMaterial, but for
		/// hexagon sculpting. It adds the tile's point of interest as a criterion and falls back
		/// through alternative databases.
		/// </summary>
		public void UpdateHexagonSculpting(HgFxEventNameEnum eventName, bool force = false)
		{
			AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref ConstructibleHexagonSculptingAssetReferenceDatabaseName);
			StaticString status = StaticString.Empty;
			this.FillRequest(ref request, this.healthRatio, eventName, ref status);
			AssetReferenceRepository assetReferenceRepository = AssetReferenceRepository.Instance();

			int tileIndex = this.TileIndex;
			int mapWidth = Presentation.WorldMapProvider.MapWidth;
			int mapHeight = Presentation.WorldMapProvider.MapHeight;

			OffsetCoords offsetCoords = new OffsetCoords(tileIndex % mapWidth, tileIndex / mapWidth);

			int poiIndex = Presentation.WorldMapProvider.WorldMapPOIProvider.GetPOIIndex(offsetCoords);


			// A POI index of 0 is treated as no point of interest, and no criterion is added.
			if (poiIndex > 0)
			{
				StaticString criteriaValue = new StaticString(Presentation.WorldMapProvider.WorldMapPOIProvider.GetPOINames()[poiIndex]);
				request.Context.SetCriteriaValue((int)AssetReferenceRepository.CriteriaEnum.PointOfInterestTypeName, ref criteriaValue);
			}

			AssetReferenceRepository assetReferenceRepository2 = AssetReferenceRepository.Instance();

			if (request.CriteriaIndexResolved == false)
			{
				request.ResolveCriterion(assetReferenceRepository2);
			}

			bool isAssetRequestEqual = AssetReferenceRepositoryRequest.Equals(ref request, ref this.hexagonSculptingDefinitionRequest);
			this.hexagonSculptingDefinitionRequest = request;

			if (isAssetRequestEqual == true && force == false)
			{
				return;
			}

			int hexagonSculptingDefinitionIndex = -1;
			// Reads the definition loaded by UpdateLevelBuild. Artificial wonders query their own
			// sculpting database first.
			if (this.constructibleDefinition.ConstructibleType == ConstructibleType.ArtificialWonder)
			{
				request.DatabaseName = PresentationDistrict.DistrictArtificialWonderHexagonSculptingAssetReferenceDatabaseName;
				hexagonSculptingDefinitionIndex = GetHexagonSculptingDefinitionIndex(ref request);
			}
			else
			{
				hexagonSculptingDefinitionIndex = GetHexagonSculptingDefinitionIndex(ref request);
			}

			// A result of 0 or below retries against the point-of-interest sculpting database.
			if (hexagonSculptingDefinitionIndex <= 0)
			{
				request.DatabaseName = PresentationDistrict.ConstructiblePOIHexagonSculptingAssetReferenceDatabaseName;
				hexagonSculptingDefinitionIndex = GetHexagonSculptingDefinitionIndex(ref request);
			}

			// Any index other than -1 is applied, including 0, which clears the tile.
			if (hexagonSculptingDefinitionIndex != -1)
			{
				ApplyHexagonSculptingDefinition(hexagonSculptingDefinitionIndex);
			}
		}

		public void RefreshFortification()
		{
			// Re-evaluates the existing fortification channel with no transition event. Does
			// nothing while there is no level-build component.
			if (this.presentationLevelBuildComponent != null)
			{
				this.presentationLevelBuildComponent.RefreshChannel(PresentationDistrict.fortificationLevelBuildComponantLayer, HgFxEventNameEnum.NONE);
			}
		}

		/// <summary>
		/// Moves the district to another tile and carries its world map feedback and terrain
		/// indices along with it.
		/// </summary>
		public override void UpdatePosition(WorldPosition newPosition)
		{
			// Feedback is withdrawn while WorldPosition still names the old tile, since
			// RemoveFeedback addresses the tile through it.
			this.RemoveFeedback();
			// Passing 0 also overwrites the cached index field, so the earlier indices are kept
			// aside and reapplied below; when the tile changed, the caller then recomputes the
			// real index with SET_MATERIAL.
			int previousGroundMaterialDefinitionIndex = groundMaterialDefinitionIndex;
			int previousHexagonSculptingDefinitionIndex = hexagonSculptingDefinitionIndex;
			// These clears also address the old tile, so they must come before base.UpdatePosition
			// changes WorldPosition.
			ApplyGroundMaterialDefinition(0);
			ApplyHexagonSculptingDefinition(0);
			base.UpdatePosition(newPosition);
			this.AddFeedback();
			ApplyGroundMaterialDefinition(previousGroundMaterialDefinitionIndex);
			ApplyHexagonSculptingDefinition(previousHexagonSculptingDefinitionIndex);
			// The level-build component keeps its own copy of the position, which must be updated
			// before its channels are refreshed.
			if (this.presentationLevelBuildComponent != null)
			{
				this.presentationLevelBuildComponent.WorldPosition = WorldPosition;
				this.presentationLevelBuildComponent.RefreshChannels();
			}
		}

		public void LowFrequencyUpdate()
		{
		}

		public void RenameGameObject()
		{

		}

		/// <summary>
		/// Withdraws everything this district pushed to the world map, so the tile does not keep
		/// district feedback, ground material or sculpting after destruction.
		/// </summary>
		protected override void OnDestroy()
		{
			RemoveFeedback();
			ApplyGroundMaterialDefinition(0);
			ApplyHexagonSculptingDefinition(0);
			base.OnDestroy();
		}

		/// <summary>
		/// Follows up to five indirection hops, as in UpdateGroundMaterial. Returns 0 on a broken
		/// indirection or when no name is found; otherwise returns whatever IndexOf gives for the
		/// definition name. It reassigns request.DatabaseName along the way, so the caller's
		/// request ends up naming the last database queried.
		/// </summary>
		private int GetHexagonSculptingDefinitionIndex(ref AssetReferenceRepositoryRequest request)
		{
			AssetReferenceRepository assetReferenceRepository = AssetReferenceRepository.Instance();
			AssetReferenceRepository assetReferenceRepoForGuid = AssetReferenceRepository.Instance();
			Cyrotor.Framework.Guid guid = default(Cyrotor.Framework.Guid);
			assetReferenceRepoForGuid.GetGuid(ref request, ref guid);
			HexagonSculptingDefinitionReference hexagonSculptingDefinitionReference = AssetDatabase.TryLoadAsset<HexagonSculptingDefinitionReference>(guid, null);
			int maxRecursionCount = 5;
			int index = 0;

			while (index < maxRecursionCount && hexagonSculptingDefinitionReference != null && hexagonSculptingDefinitionReference.ReferenceMode == HexagonSculptingDefinitionReference.ReferenceModeEnum.Indirection)
			{
				if (StaticString.IsNullOrEmpty(hexagonSculptingDefinitionReference.DatabaseName) == true)
				{
					Diagnostics.LogError(String.Format("Null database name encountered in hexagon sculpting definition reference {0} with reference mode {1}", hexagonSculptingDefinitionReference.name, hexagonSculptingDefinitionReference.ReferenceMode));
					return 0;
				}
				request.DatabaseName = hexagonSculptingDefinitionReference.DatabaseName;
				assetReferenceRepoForGuid.GetGuid(ref request, ref guid);
				hexagonSculptingDefinitionReference = AssetDatabase.TryLoadAsset<HexagonSculptingDefinitionReference>(guid, null);
				index++;
			}

			if (index >= maxRecursionCount)
			{
				Diagnostics.LogError(string.Format("Max recursion was reached when interrogating {0} AssetReferenceRepository database. Check if there is an infinite loop.", ConstructibleHexagonSculptingAssetReferenceDatabaseName));
			}

			int hexagonSculptingDefinitionIndex = 0;
			if (hexagonSculptingDefinitionReference != null && !StaticString.IsNullOrEmpty(hexagonSculptingDefinitionReference.HexagonSculptingDefinitionName))
			{
				StaticString hexagonSculptingDefinitionName = hexagonSculptingDefinitionReference.HexagonSculptingDefinitionName;
				hexagonSculptingDefinitionIndex = ((Cyrotor.Mercury.Fx.AssetReferenceRepository)assetReferenceRepository).IndexOf((int)AssetReferenceRepository.CriteriaEnum.HexagonSculptingDefinitionName, ref hexagonSculptingDefinitionName);
			}
			return hexagonSculptingDefinitionIndex;
		}

		/// <summary>
		/// Sets the criteria common to all channel requests: the definition, both visual
		/// affinities, the clamped fortification level, a district state derived from visualLevel,
		/// the given health ratio, the event, the era and pollution. The status category criterion
		/// is added only when it is non-empty, so callers pass Empty to leave it unset.
		/// </summary>
		private void FillRequest(ref AssetReferenceRepositoryRequest request, float healthRatio, HgFxEventNameEnum eventName, ref StaticString statusCategory)
		{
			int fortificationLevel = this.GetFortificationLevel();
			DistrictStates districtState = PresentationEntityLevelBuildEnums.GetDistrictStateFromLevel(this.visualLevel);
			AssetReferenceRepositoryRequestHelper.FillRequest(ref request, this.constructibleDefinition, ref this.visualAffinityName, ref this.initialVisualAffinityName, fortificationLevel, districtState, healthRatio, eventName, this.eraIndex, this.pollutionNet);
			if (!StaticString.IsNullOrEmpty(statusCategory))
			{
				request.SetCriteriaValue(AssetReferenceRepository.CriteriaEnum.StatusCategory, ref statusCategory);
			}
		}

		private void RemoveFeedback()
		{
			// Removes the entry using the type stored by AddFeedback. With no recorded entry or no
			// provider, only the record is reset.
			if (this.feedbackAdded && Presentation.WorldMapFeedbackProvider != null)
			{
				Presentation.WorldMapFeedbackProvider.RemoveDistrict(this.WorldPosition.ToHexagonOffsetCoords(), this.feedbackAddedDistrictType);
			}
			this.feedbackAdded = false;
			this.feedbackAddedDistrictType = Cyrotor.Mercury.Terrain.DistrictTypes.Urban;
		}

		private void AddFeedback()
		{
			// Adds the entry only once the provider has loaded. Otherwise feedbackAdded stays
			// false, and the next RefreshFeedback tries again.
			if (Presentation.WorldMapFeedbackProvider != null && Presentation.WorldMapFeedbackProvider.Loaded)
			{
				// The world map feedback only tells fortified (1) from unfortified (0); levels 1
				// to 5 all map to 1.
				uint fortificationLevel = (GetFortificationLevel() <= 0) ? 0u : 1u;
				AssetReferenceRepository repository = AssetReferenceRepository.Instance();

				int visualAffinityIndex = ((Cyrotor.Mercury.Fx.AssetReferenceRepository)repository).IndexOf((int)AssetReferenceRepository.CriteriaEnum.FeudalismIndex, ref this.visualAffinityName);
				int initialVisualAffinityIndex = ((Cyrotor.Mercury.Fx.AssetReferenceRepository)repository).IndexOf((int)AssetReferenceRepository.CriteriaEnum.FeudalismIndex, ref this.initialVisualAffinityName);

				Cyrotor.Mercury.Terrain.DistrictTypes districtType = GetPresentationDistrictType();
				Presentation.WorldMapFeedbackProvider.AddDistrict(this.WorldPosition.ToHexagonOffsetCoords(), visualAffinityIndex, initialVisualAffinityIndex, fortificationLevel, districtType);
				this.feedbackAdded = true;
				this.feedbackAddedDistrictType = districtType;
			}
		}

		private void RefreshFeedback()
		{
			RemoveFeedback();
			AddFeedback();
		}

		private void ApplyGroundMaterialDefinition(int groundMaterialDefinitionIndex)
		{
			// Sends to the provider only when the index changes, but always updates the cached
			// index, even when the provider is missing.
			if (this.groundMaterialDefinitionIndex != groundMaterialDefinitionIndex && Presentation.WorldMapFeedbackProvider != null)
			{
				Presentation.WorldMapFeedbackProvider.SetGroundMaterialDefinition(this.WorldPosition.ToHexagonOffsetCoords(), groundMaterialDefinitionIndex);
			}
			this.groundMaterialDefinitionIndex = groundMaterialDefinitionIndex;
		}

		private void ApplyHexagonSculptingDefinition(int hexagonSculptingDefinitionIndex)
		{
			if (this.hexagonSculptingDefinitionIndex != hexagonSculptingDefinitionIndex && Presentation.WorldMapFeedbackProvider != null)
			{
				Presentation.WorldMapFeedbackProvider.SetHexagonSculptingDefinition(this.WorldPosition.ToHexagonOffsetCoords(), hexagonSculptingDefinitionIndex);
			}
			this.hexagonSculptingDefinitionIndex = hexagonSculptingDefinitionIndex;
		}

		private int GetFortificationLevel()
		{
			// An unfortified district gives 0; a fortified one is clamped to 1..5. Example: level
			// 0 gives 1, level 3 gives 3 and level 8 gives 5, while isFortified false gives 0
			// whatever the level.
			int result = 0;
			if (this.isFortified)
			{
				int maxFortificationLevel = 5;
				result = Mathf.Clamp(this.fortificationLevel, 1, maxFortificationLevel);
			}
			return result;
		}

		private Cyrotor.Mercury.Terrain.DistrictTypes GetPresentationDistrictType()
		{
			// Maps the simulation district type onto the terrain enum used by the feedback
			// provider. Any value other than Central, Urban or Rural becomes Urban.
			DistrictTypes dt = this.districtType;
			switch (dt)
			{
				case DistrictTypes.Central:
					return Cyrotor.Mercury.Terrain.DistrictTypes.Central;
				case DistrictTypes.Urban:
					return Cyrotor.Mercury.Terrain.DistrictTypes.Urban;
				case DistrictTypes.Rural:
					return Cyrotor.Mercury.Terrain.DistrictTypes.Rural;
			}
			return Cyrotor.Mercury.Terrain.DistrictTypes.Urban;
		}

		

	}
}
