/*
 * Tints and hatches world-map territory tiles and draws influence-flow lines, according to a mode
 * that is None (ownership colors), Society or Religion. DoStart waits until the world map
 * provider, camera graphics service, visual settings and line container report resolved
 * dependencies, loads line styles and hatching parameters, subscribes to snapshot change events
 * and a camera pre-cull callback, and allocates two per-territory color arrays. The snapshot
 * handlers choose among three stages: rebuild per-belief color tables, fill the current
 * per-territory color array, and rebuild the flow lines. Each color pass that is not skipped early
 * ends in ApplyTerritoryColorInfo. That method pushes tints and hatching only for territories
 * whose color or type changed since the previous pass, then keeps the current array as the
 * previous one and clears the current one.
 */
namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Between DoStart and DoShutdown the instance is published through
	/// Presentation.PresentationTerritoryController.
	/// </summary>
	public class PresentationTerritoryController : global::Cyrotor.Mercury.Presentation.PresentationController
	{
		/// <summary>
		/// Coroutine. The dependency loop must finish before LoadVisualSetting, which dereferences
		/// visualSettings and worldSpaceLinesWithSteps. The two color arrays are sized once here
		/// from the territory count, and later loops index them by territory index.
		/// </summary>
		public override global::System.Collections.IEnumerator DoStart()
		{
			base.OnPresentationControllerStarting();
			// Yields the dependency-resolving enumerator, which can take many frames and creates
			// worldSpaceLinesWithSteps if it is missing.
			yield return this.DoResolveDependencies();
			this.LoadVisualSetting();
			// The null-conditional skips registration when no camera service was found; the
			// pre-cull handler is what reapplies visual settings edited at runtime.
			cameraGraphicService?.RegisterPreCullEvent(new global::Cyrotor.Graphics.Tools.EventContainer<global::UnityEngine.Camera>.EventDelegate(this.CameraGraphicsService_PreCullEvent), this.onPreCullPriority, this);
			// Keeps the priority that was actually used for registration, separate from the
			// serialized value.
			this.registeredOnPreCullPriority = this.onPreCullPriority;
			// The presentation-change handler attaches to and detaches from camera layer changes,
			// so a layer subscription exists only between the Started and ShuttingDown actions.
			global::Cyrotor.Mercury.Presentation.Presentation.PresentationChange += new global::System.Action<global::Cyrotor.Mercury.Presentation.PresentationChangeEventArgs>(this.Presentation_OnPresentationChange);
			global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged += new global::System.Action(this.GameSnapshot_PresentationDataChanged);
			global::Cyrotor.Mercury.Interop.Snapshots.TerritoryGraphSnapshot.PresentationDataChanged += new global::System.Action(this.TerritoryGraphSnapshot_PresentationDataChanged);
			// Both religion snapshots feed one handler, which compares frame numbers to decide how
			// much work a given event needs.
			global::Cyrotor.Mercury.Interop.Snapshots.ReligionSnapshot.PresentationDataChanged += new global::System.Action(this.ReligionSnapshots_PresentationDataChanged);
			global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationDataChanged += new global::System.Action(this.ReligionSnapshots_PresentationDataChanged);
			global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationDataChanged += new global::System.Action(this.SocietyCursorSnapshot_PresentationDataChanged);
			// Resetting these trackers to -1 makes the first Society or Religion event after start
			// count as a full change. With anyUpdateSinceStart false, territory-graph events are
			// ignored until one of those handlers has run.
			this.anyUpdateSinceStart = false;
			this.territoryInfosFrame = -1;
			this.allColorsFrame = -1;
			this.lastSelectedTerritoryIndex = -1;
			this.beliefFrame = -1;
			int territoryCount = global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Length;
			this.currentFrameTerritoryColorInfo = new global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorInfo[territoryCount];
			this.lastFrameTerritoryColorInfo = new global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorInfo[territoryCount];
			// Published only after the arrays exist, because other presentation code reaching this
			// instance would index them.
			global::Cyrotor.Mercury.Presentation.Presentation.PresentationTerritoryController = this;
			base.OnPresentationControllerStarted();
			yield break;
		}

		/// <summary>
		/// Undoes DoStart: it unpublishes the instance first, then removes the six event
		/// subscriptions. Removal with a new delegate works because delegate equality compares the
		/// target and the method. It then fades out every tint and releases the line container.
		/// </summary>
		public override global::System.Collections.IEnumerator DoShutdown()
		{
			global::Cyrotor.Mercury.Presentation.Presentation.PresentationTerritoryController = null;
			global::Cyrotor.Mercury.Presentation.Presentation.PresentationChange -= new global::System.Action<global::Cyrotor.Mercury.Presentation.PresentationChangeEventArgs>(this.Presentation_OnPresentationChange);
			global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged -= new global::System.Action(this.GameSnapshot_PresentationDataChanged);
			global::Cyrotor.Mercury.Interop.Snapshots.TerritoryGraphSnapshot.PresentationDataChanged -= new global::System.Action(this.TerritoryGraphSnapshot_PresentationDataChanged);
			global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationDataChanged -= new global::System.Action(this.SocietyCursorSnapshot_PresentationDataChanged);
			global::Cyrotor.Mercury.Interop.Snapshots.ReligionSnapshot.PresentationDataChanged -= new global::System.Action(this.ReligionSnapshots_PresentationDataChanged);
			global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationDataChanged -= new global::System.Action(this.ReligionSnapshots_PresentationDataChanged);
			cameraGraphicService?.UnregisterPreCullEvent(new global::Cyrotor.Graphics.Tools.EventContainer<global::UnityEngine.Camera>.EventDelegate(this.CameraGraphicsService_PreCullEvent), this);
			this.cameraGraphicService = null;
			this.hatchedTerritoryIndexes.Clear();
			// Fades all tints out over TintFadeDuration, starting at the current time. This runs
			// before UnloadVisualSetting and after the provider has stopped receiving updates from
			// this controller.
			this.worldMapProvider?.WorldMapFeedbackProvider?.ClearTints(global::UnityEngine.Time.time, this.visualSettings.TintFadeDuration);
			this.worldMapProvider = null;
			// Drops the line container, so a later DoStart will create a new one in
			// DoResolveDependencies.
			this.UnloadVisualSetting();
			base.OnPresentationControllerShutdown();
			yield break;
		}

		/// <summary>
		/// Stores the new mode at once, so the snapshot handlers, which filter on currentMode,
		/// react immediately. The frame-tracker reset in OnTerritoryModeChanged is deferred through
		/// DelayCall with an argument of 1. Setting the current mode again does nothing.
		/// </summary>
		public void SetTerritoryMode(global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes newMode)
		{
			if (newMode == this.currentMode)
			{
				return;
			}
			this.currentMode = newMode;
			// The deferred call is scheduled only while delayedTerritoryChanged is null;
			// OnTerritoryModeChanged sets it back to null when it runs.
			if (this.delayedTerritoryChanged == null)
			{
				base.DelayCall(new global::System.Action(this.OnTerritoryModeChanged), 1);
			}
		}

		/// <summary>
		/// Maps the configured EmpireColor slot to the matching religion palette lookup for a
		/// belief index. Any other enum value logs an error and yields magenta.
		/// </summary>
		private static global::UnityEngine.Color FindReligionColor(global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor empireColor, int beliefIndex)
		{
			if (empireColor == global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor.Primary)
			{
				return global::Cyrotor.Mercury.UI.Utils.GameUtils.Religion.FindPrimaryColor(beliefIndex);
			}
			if (empireColor == global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor.Secondary)
			{
				return global::Cyrotor.Mercury.UI.Utils.GameUtils.Religion.FindSecondaryColor(beliefIndex);
			}
			if (empireColor == global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor.Tertiary)
			{
				return global::Cyrotor.Mercury.UI.Utils.GameUtils.Religion.FindTertiaryColor(beliefIndex);
			}
			global::Cyrotor.Diagnostics.LogError(string.Format("Could not find religion color for {0} empire color", empireColor));
			return global::UnityEngine.Color.magenta;
		}

		/// <summary>
		/// Same mapping as FindReligionColor, but it reads the three colors stored on
		/// GameSnapshot's EmpireInfo entry for an empire index. In Society mode the per-belief
		/// tables are indexed by empire index.
		/// </summary>
		private static global::UnityEngine.Color FindSocietyColor(global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor empireColor, int empireIndex)
		{
			if (empireColor == global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor.Primary)
			{
				return global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].PrimaryColor;
			}
			if (empireColor == global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor.Secondary)
			{
				return global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].SecondaryColor;
			}
			if (empireColor == global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor.Tertiary)
			{
				return global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].TertiaryColor;
			}
			global::Cyrotor.Diagnostics.LogError(string.Format("Could not find society color for {0} empire color", empireColor));
			return global::UnityEngine.Color.magenta;
		}

		/// <summary>
		/// Runs one deferred step after SetTerritoryMode. It invalidates the color, belief and
		/// selection trackers so the next Society or Religion event rebuilds colors, tiles and
		/// flows. territoryInfosFrame is left alone because it only guards ownership recomputation.
		/// </summary>
		private void OnTerritoryModeChanged()
		{
			this.allColorsFrame = -1;
			this.lastSelectedTerritoryIndex = -1;
			this.beliefFrame = -1;
			this.anyUpdateSinceStart = false;
			// Returning to None recomputes ownership colors at once and hides the flow lines. For
			// Society or Religion, nothing new is drawn until the next snapshot event for that
			// mode.
			if (this.currentMode == global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes.None)
			{
				this.ComputeTerritoryColorInfoFromOwnership();
				int linesCount = this.worldSpaceLinesWithSteps.LinesCount;
				for (int i = 0; i < linesCount; i++)
				{
					this.worldSpaceLinesWithSteps.SetLineVisibility(i, false);
				}
			}
			this.delayedTerritoryChanged = null;
		}

		/// <summary>
		/// Polls once per frame with yield null until all four required dependencies report
		/// resolved. The ?? operator keeps instances found on earlier attempts and looks up only
		/// those still missing. The cursor controller appears in the log but is not required. There
		/// is no attempt limit.
		/// </summary>
		private global::System.Collections.IEnumerator DoResolveDependencies()
		{
			bool dependenciesResolved = false;
			int resolveDependenciesCount = 0;
			while (!dependenciesResolved)
			{
				resolveDependenciesCount++;
				this.worldMapProvider = (this.worldMapProvider ?? global::Cyrotor.Graphics.RenderContextAccess.GetInstance<global::Cyrotor.Mercury.Terrain.IWorldMapProvider>(this.renderContextAccess));
				bool worldMapProviderResolved = this.worldMapProvider != null && this.worldMapProvider.DependenciesResolved();
				this.cameraGraphicService = (this.cameraGraphicService ?? global::Cyrotor.Graphics.RenderContextAccess.GetInstance<global::Cyrotor.Graphics.CameraGraphicService>(this.renderContextAccess));
				bool cameraGraphicServiceResolved = this.cameraGraphicService != null && this.cameraGraphicService.DependenciesResolved();
				bool visualSettingsResolved = this.visualSettings != null && this.visualSettings.DependenciesResolved();
				// The line container is created locally instead of being looked up, and it may
				// still need several frames before DependenciesResolved returns true.
				this.worldSpaceLinesWithSteps = (this.worldSpaceLinesWithSteps ?? new global::Cyrotor.Mercury.Terrain.WorldSpaceLinesWithSteps());
				bool linesResolved = this.worldSpaceLinesWithSteps.DependenciesResolved();
				bool cursorResolved = global::Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController != null;
				dependenciesResolved = (worldMapProviderResolved && cameraGraphicServiceResolved && visualSettingsResolved && linesResolved);
				if (!dependenciesResolved)
				{
					// Logs on every hundredth failed attempt: attempts 100, 200 and 300 log,
					// attempt 150 does not.
					if (resolveDependenciesCount >= 100 && resolveDependenciesCount % 100 == 0)
					{
						global::Cyrotor.Diagnostics.Log("Unable to resolve {0} dependencies for {1} frames. worldMapProvider [{2}], visual settings [{3}], cameraGraphicService [{4}], worldSpaceLinesWithSteps [{5}], cursorController[{6}]", new object[]
						{
							base.GetType(),
							resolveDependenciesCount,
							worldMapProviderResolved ? "Ok" : "NOK",
							visualSettingsResolved ? "Ok" : "NOK",
							cameraGraphicServiceResolved ? "Ok" : "NOK",
							linesResolved ? "Ok" : "NOK",
							cursorResolved ? "Ok" : "NOK"
						});
					}
					yield return null;
				}
			}
			yield break;
		}

		/// <summary>
		/// Builds the criteria-to-style-index map and the matching style array in the same order,
		/// so an index taken from the map selects the same style in the line container. If two
		/// styles share a criteria value, the later index wins. A null style array loads zero
		/// styles.
		/// </summary>
		private void LoadVisualSetting()
		{
			this.influenceFlowStyleCriteriaToIndex = (this.influenceFlowStyleCriteriaToIndex ?? new global::System.Collections.Generic.Dictionary<global::Cyrotor.Mercury.Presentation.PresentationTerritoryVisualSettings.InfluenceFlowStyle.CriteriaEnum, int>());
			global::Cyrotor.Mercury.Presentation.PresentationTerritoryVisualSettings.InfluenceFlowStyle[] territoryInfluenceStyles = this.visualSettings.GetTerritoryInfluenceStyles();
			int stylesCount = (territoryInfluenceStyles != null) ? territoryInfluenceStyles.Length : 0;
			global::Cyrotor.Mercury.Terrain.WorldSpaceLineRenderer.Style[] styles = new global::Cyrotor.Mercury.Terrain.WorldSpaceLineRenderer.Style[stylesCount];
			for (int i = 0; i < stylesCount; i++)
			{
				this.influenceFlowStyleCriteriaToIndex[territoryInfluenceStyles[i].Criteria] = i;
				styles[i] = territoryInfluenceStyles[i].LineStyle;
			}
			// Load already receives both durations; they are also assigned through the properties,
			// together with the curve settings that Load does not take.
			this.worldSpaceLinesWithSteps.Load(styles, this.visualSettings.ShowAnimationDuration, this.visualSettings.HideAnimationDuration);
			this.worldSpaceLinesWithSteps.ShowAnimationDuration = this.visualSettings.ShowAnimationDuration;
			this.worldSpaceLinesWithSteps.HideAnimationDuration = this.visualSettings.HideAnimationDuration;
			this.worldSpaceLinesWithSteps.Curve = this.visualSettings.Curve;
			this.worldSpaceLinesWithSteps.CurveSubdivision = this.visualSettings.CurveSubdivision;
			// Remembering the revision lets the pre-cull handler detect later edits to the
			// settings asset.
			this.visualSettingsRevisionIndex = this.visualSettings.RevisionIndex;
			// Only shape parameters are copied here; the Color of each HatchingInfo is overwritten
			// per tile in ApplyTerritoryColorInfo.
			this.hatchingInfo.AngleIn01 = this.visualSettings.HatchingAngleIn01;
			this.hatchingInfo.WidthIn01 = this.visualSettings.HatchingWidthIn01;
			this.hatchingInfo.Scale = this.visualSettings.HatchingScale;
			this.outpostHatchingInfo.AngleIn01 = this.visualSettings.OutpostHatchingAngleIn01;
			this.outpostHatchingInfo.WidthIn01 = this.visualSettings.OutpostHatchingWidthIn01;
			this.outpostHatchingInfo.Scale = this.visualSettings.OutpostHatchingScale;
			// Only its Color is set, to clear; this struct is what ApplyTerritoryColorInfo sends
			// to remove hatching from a tile.
			this.hatchingInfoCleared.Color = global::UnityEngine.Color.clear;
		}

		/// <summary>
		/// Resets what LoadVisualSetting built. The dictionary is emptied rather than dropped, so
		/// the next LoadVisualSetting reuses it through its ?? assignment.
		/// </summary>
		private void UnloadVisualSetting()
		{
			this.influenceFlowStyleCriteriaToIndex?.Clear();
			this.worldSpaceLinesWithSteps?.Unload();
			this.worldSpaceLinesWithSteps = null;
			this.hatchingInfo = default(global::Cyrotor.Mercury.Terrain.HatchingInfo);
			this.outpostHatchingInfo = default(global::Cyrotor.Mercury.Terrain.HatchingInfo);
			this.hatchingInfoCleared = default(global::Cyrotor.Mercury.Terrain.HatchingInfo);
		}

		/// <summary>
		/// Fills the per-belief tables for Religion mode: three colors per religion index, plus the
		/// tile of the leading empire's capital, or -1 when there is no leader or no capital.
		/// Example: religion 2 led by empire 0, whose capital settlement sits on tile 812, stores
		/// 812 at index 2.
		/// </summary>
		private void UpdateReligionColors()
		{
			ref global::Cyrotor.Mercury.Interop.ArrayWithFrame<global::Cyrotor.Mercury.Interop.ReligionInfo> religionInfo = ref global::Cyrotor.Mercury.Interop.Snapshots.ReligionSnapshot.PresentationData.ReligionInfo;
			int length = religionInfo.Length;
			// The tables only grow, so entries beyond the religion count keep values from an
			// earlier, longer fill.
			this.EnsureColorsAndTilesLength(length);
			for (int i = 0; i < length; i++)
			{
				ref global::Cyrotor.Mercury.Interop.ReligionInfo religion = ref religionInfo.Data[i];
				this.tileColorsPerBeliefIndex[i] = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.FindReligionColor(this.visualSettings.TileEmpireColor, i);
				this.influenceLineColorsPerBeliefIndex[i] = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.FindReligionColor(this.visualSettings.InfluenceLineEmpireColor, i);
				this.influenceLineGlowColorsPerBeliefIndex[i] = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.FindReligionColor(this.visualSettings.InfluenceLineGlowEmpireColor, i);
				if (religion.LeaderEmpireIndex >= 0)
				{
					int capitalSettlementIndex = global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)religion.LeaderEmpireIndex].CapitalSettlementIndex;
					this.allCenterTileIndicesPerBeliefIndex[i] = ((capitalSettlementIndex >= 0) ? global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo[capitalSettlementIndex].TileIndex : -1);
				}
				else
				{
					this.allCenterTileIndicesPerBeliefIndex[i] = -1;
				}
			}
		}

		/// <summary>
		/// Society-mode counterpart of UpdateReligionColors. It fills the same per-belief tables
		/// using EmpireInfo entries 0 to NumberOfMajorEmpires-1, so the belief index used elsewhere
		/// is the empire index here.
		/// </summary>
		private void UpdateSocietyColors()
		{
			int numberOfMajorEmpires = global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
			this.EnsureColorsAndTilesLength(numberOfMajorEmpires);
			for (int i = 0; i < numberOfMajorEmpires; i++)
			{
				this.tileColorsPerBeliefIndex[i] = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.FindSocietyColor(this.visualSettings.TileEmpireColor, i);
				this.influenceLineColorsPerBeliefIndex[i] = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.FindSocietyColor(this.visualSettings.InfluenceLineEmpireColor, i);
				this.influenceLineGlowColorsPerBeliefIndex[i] = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.FindSocietyColor(this.visualSettings.InfluenceLineGlowEmpireColor, i);
				int capitalSettlementIndex = global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[i].CapitalSettlementIndex;
				// A negative CapitalSettlementIndex stores -1; the distance-based split in
				// UpdateTilesFeedback then skips this empire as a reference point when it is the
				// contestant.
				this.allCenterTileIndicesPerBeliefIndex[i] = ((capitalSettlementIndex >= 0) ? global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo[capitalSettlementIndex].TileIndex : -1);
			}
		}

		/// <summary>
		/// Grows each of the four tables on its own to at least length. Array.Resize allocates when
		/// the field is null and keeps existing values. Example: a 4-entry table and length 6
		/// become 6 entries, with the last two at default values (transparent black or 0). Tables
		/// never shrink.
		/// </summary>
		private void EnsureColorsAndTilesLength(int length)
		{
			if (((this.tileColorsPerBeliefIndex != null) ? this.tileColorsPerBeliefIndex.Length : 0) < length)
			{
				global::System.Array.Resize<global::UnityEngine.Color>(ref this.tileColorsPerBeliefIndex, length);
			}
			if (((this.influenceLineColorsPerBeliefIndex != null) ? this.influenceLineColorsPerBeliefIndex.Length : 0) < length)
			{
				global::System.Array.Resize<global::UnityEngine.Color>(ref this.influenceLineColorsPerBeliefIndex, length);
			}
			if (((this.influenceLineGlowColorsPerBeliefIndex != null) ? this.influenceLineGlowColorsPerBeliefIndex.Length : 0) < length)
			{
				global::System.Array.Resize<global::UnityEngine.Color>(ref this.influenceLineGlowColorsPerBeliefIndex, length);
			}
			if (((this.allCenterTileIndicesPerBeliefIndex != null) ? this.allCenterTileIndicesPerBeliefIndex.Length : 0) < length)
			{
				global::System.Array.Resize<int>(ref this.allCenterTileIndicesPerBeliefIndex, length);
			}
		}

		/// <summary>
		/// Fills the current per-territory color array from belief data and then applies it.
		/// Territories with no influencer keep the cleared state that the previous
		/// ApplyTerritoryColorInfo left, so any tint they had is removed. The belief array must
		/// have at least as many entries as TerritoryInfo.
		/// </summary>
		private void UpdateTilesFeedback(global::Cyrotor.Mercury.Interop.BaseBeliefSnapshotData data)
		{
			// Does nothing while the world map is not loaded; the current array keeps whatever it
			// holds until a later pass.
			if (this.worldMapProvider == null || !this.worldMapProvider.Loaded)
			{
				return;
			}
			ref readonly global::Cyrotor.Mercury.Interop.ArrayWithFrame<global::Cyrotor.Mercury.Interop.TerritoryBeliefInfo> beliefInfoPerTerritory = ref data.BeliefInfoPerTerritory;
			ref global::Cyrotor.Mercury.Interop.ArrayWithFrame<global::Cyrotor.Mercury.Interop.TerritoryInfo> territoryInfo = ref global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.TerritoryInfo;
			int length = territoryInfo.Length;
			for (int i = 0; i < length; i++)
			{
				ref global::Cyrotor.Mercury.Interop.TerritoryInfo territory = ref territoryInfo.Data[i];
				ref global::Cyrotor.Mercury.Interop.TerritoryBeliefInfo beliefInfo = ref beliefInfoPerTerritory.Data[i];
				ref global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorInfo colorInfo = ref this.currentFrameTerritoryColorInfo[i];
				int influencerBeliefIndex = beliefInfo.InfluencerBeliefIndex;
				int contestantBeliefIndex = beliefInfo.ContestantBeliefIndex;
				if (influencerBeliefIndex >= 0)
				{
					global::UnityEngine.Color influencerColor = this.tileColorsPerBeliefIndex[influencerBeliefIndex];
					// A single influencer with no contestant gives a plain tint in the
					// influencer's color.
					if (contestantBeliefIndex < 0)
					{
						colorInfo.Color = influencerColor;
						colorInfo.ColorType = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored;
					}
					else
					{
						global::UnityEngine.Color contestantColor = this.tileColorsPerBeliefIndex[contestantBeliefIndex];
						int mainNodeIndex = global::Cyrotor.Mercury.Interop.Snapshots.TerritoryGraphSnapshot.PresentationData.MainNodeIndexPerTerritory[i];
						global::UnityEngine.Vector3 territoryCenter = global::Cyrotor.Mercury.Interop.Snapshots.TerritoryGraphSnapshot.PresentationData.TerritoryNodes[mainNodeIndex].Center.ToVector3(false);
						global::UnityEngine.Vector3 conversionVector;
						// A contested territory is first split across a line through its center,
						// facing the contestant's incoming flow. When no usable direction exists,
						// it falls back to a split by distance from a capital tile.
						if (this.TryComputeConversionVector(i, data, territoryCenter, out conversionVector))
						{
							colorInfo.Color = influencerColor;
							colorInfo.OtherColor = contestantColor;
							colorInfo.Center = territoryCenter;
							colorInfo.Direction = conversionVector;
							colorInfo.ColorType = (global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored | global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Vectorized);
						}
						else
						{
							int influencerCenterTileIndex = this.allCenterTileIndicesPerBeliefIndex[influencerBeliefIndex];
							int contestantCenterTileIndex = this.allCenterTileIndicesPerBeliefIndex[contestantBeliefIndex];
							// If the contestant's capital exists and lies outside this territory,
							// the reference is that capital: tiles at or below the midpoint
							// distance from it take the contestant's color, the rest the
							// influencer's. Otherwise the reference is the influencer's capital,
							// and nearer tiles take the influencer's color.
							if (contestantCenterTileIndex >= 0 && global::System.Array.IndexOf<int>(territory.TileIndexes, contestantCenterTileIndex) == -1)
							{
								colorInfo.Color = contestantColor;
								colorInfo.OtherColor = influencerColor;
								colorInfo.OtherColorTileIndex = contestantCenterTileIndex;
								colorInfo.ColorType = (global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored | global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.DistanceBased);
							}
							else
							{
								colorInfo.Color = influencerColor;
								colorInfo.OtherColor = contestantColor;
								colorInfo.OtherColorTileIndex = influencerCenterTileIndex;
								colorInfo.ColorType = (global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored | global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.DistanceBased);
							}
						}
					}
				}
			}
			this.ApplyTerritoryColorInfo();
		}

		/// <summary>
		/// Sums, over the converting flows that arrive at this territory's main node with the
		/// contestant's belief, the unit vector from each source node toward the territory center,
		/// weighted by flow value. Example: value 3 from a source due west and value 1 from due
		/// south give (3,0,1), normalized to about (0.95,0,0.32).
		/// </summary>
		private bool TryComputeConversionVector(int territoryIndex, global::Cyrotor.Mercury.Interop.BaseBeliefSnapshotData data, global::UnityEngine.Vector3 territoryCenter, out global::UnityEngine.Vector3 totalConversionVector)
		{
			int flowListIndex = data.ConvertingInfluenceFlowIndexPerTerritoryIndex[territoryIndex];
			// A negative index means no converting flow list exists for this territory, so there
			// is no vector.
			if (flowListIndex < 0)
			{
				totalConversionVector = global::UnityEngine.Vector3.zero;
				return false;
			}
			int mainNodeIndex = global::Cyrotor.Mercury.Interop.Snapshots.TerritoryGraphSnapshot.PresentationData.MainNodeIndexPerTerritory[territoryIndex];
			global::Cyrotor.Mercury.ListOfStruct<global::Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow> flows = data.ConvertingTerritoryiesInfluenceFlows[flowListIndex];
			int contestantBeliefIndex = data.BeliefInfoPerTerritory[territoryIndex].ContestantBeliefIndex;
			totalConversionVector = global::UnityEngine.Vector3.zero;
			int j = 0;
			int length = flows.Length;
			while (j < length)
			{
				ref global::Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow flow = ref flows.Data[j];
				if ((int)flow.ToTerritoryNodeIndex == mainNodeIndex && (int)flow.BeliefIndex == contestantBeliefIndex)
				{
					global::UnityEngine.Vector3 fromCenter = global::Cyrotor.Mercury.Interop.Snapshots.TerritoryGraphSnapshot.PresentationData.TerritoryNodes[(int)flow.FromTerritoryNodeIndex].Center.ToVector3(false);
					global::UnityEngine.Vector3 direction = (territoryCenter - fromCenter).normalized;
					totalConversionVector += direction * (float)flow.Value;
				}
				j++;
			}
			// Returns false when nothing matched or when opposing flows cancel; for example, equal
			// values from opposite sides sum to zero. The caller then uses the distance-based
			// split.
			totalConversionVector = ((totalConversionVector.magnitude > float.Epsilon) ? totalConversionVector.normalized : global::UnityEngine.Vector3.zero);
			return totalConversionVector != global::UnityEngine.Vector3.zero;
		}

		/// <summary>
		/// Rebuilds every flow line for the selected territory in the given snapshot. Flows are
		/// linked through NextFlowIndex, and MainPreviousFlowIndex marks the predecessor that owns
		/// each flow, so a flow with MainPreviousFlowIndex -1 starts a chain. Each chain becomes
		/// one line, colored by its belief, with one step per node. Step widths scale with the
		/// flow's share of the total inflow.
		/// </summary>
		private void UpdateFlowsFeedback(global::Cyrotor.Mercury.Interop.BaseBeliefSnapshotData data)
		{
			global::Cyrotor.Mercury.ListOfStruct<global::Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow> selectedTerritoryInfluencerFlows = data.SelectedTerritoryInfluencerFlows;
			global::Cyrotor.Mercury.Simulation.TerritoryNode[] territoryNodes = global::Cyrotor.Mercury.Interop.Snapshots.TerritoryGraphSnapshot.PresentationData.TerritoryNodes;
			this.worldSpaceLinesWithSteps.Clear();
			int length = selectedTerritoryInfluencerFlows.Length;
			if (length > 0)
			{
				// The total counts only flows whose destination node belongs to the selected
				// territory; all segment widths are relative to this amount.
				global::Cyrotor.FixedPoint totalValue = (global::Cyrotor.FixedPoint)0;
				for (int index = 0; index < length; index++)
				{
					ref global::Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow flow = ref selectedTerritoryInfluencerFlows.Data[index];
					if (flow.ToTerritoryNodeIndex != -1 && (int)territoryNodes[(int)flow.ToTerritoryNodeIndex].TerritoryIndex == data.TerritoryIndex)
					{
						totalValue += flow.Value;
					}
				}
				for (int i = 0; i < length; i++)
				{
					if (selectedTerritoryInfluencerFlows.Data[i].MainPreviousFlowIndex == -1)
					{
						int j;
						// Walks forward from a chain head past leading flows with values below
						// epsilon. If every flow in the chain is negligible, j ends at -1 and no
						// line is drawn.
						for (j = i; j >= 0 && selectedTerritoryInfluencerFlows.Data[j].Value < global::Cyrotor.FixedPoint.Epsilon; j = (int)selectedTerritoryInfluencerFlows.Data[j].NextFlowIndex)
						{
						}
						if (j >= 0)
						{
							ref global::Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow firstFlow = ref selectedTerritoryInfluencerFlows.Data[j];
							global::UnityEngine.Color lineColor = this.influenceLineColorsPerBeliefIndex[(int)firstFlow.BeliefIndex];
							global::UnityEngine.Color glowColor = this.influenceLineGlowColorsPerBeliefIndex[(int)firstFlow.BeliefIndex];
							// The Dictionary indexer throws KeyNotFoundException if no loaded
							// style has the Default criteria.
							int styleIndex = this.influenceFlowStyleCriteriaToIndex[global::Cyrotor.Mercury.Presentation.PresentationTerritoryVisualSettings.InfluenceFlowStyle.CriteriaEnum.Default];
							global::Cyrotor.Mercury.Terrain.WorldSpaceLinesWithSteps.Line line = new global::Cyrotor.Mercury.Terrain.WorldSpaceLinesWithSteps.Line(styleIndex, lineColor, glowColor, false, true);
							int lineIndex = this.worldSpaceLinesWithSteps.AddLine(ref line);
							float influenceSegmentWidth = this.GetInfluenceSegmentWidth(firstFlow.Value, totalValue);
							// The first step sits on the source node of the first kept flow and
							// has a zero direction, because nothing precedes it.
							global::Cyrotor.Mercury.Terrain.WorldSpaceLinesWithSteps.Step step = new global::Cyrotor.Mercury.Terrain.WorldSpaceLinesWithSteps.Step(territoryNodes[(int)firstFlow.FromTerritoryNodeIndex].Center.ToVector3(true), global::UnityEngine.Vector3.zero, lineIndex, influenceSegmentWidth, false, 0U);
							this.worldSpaceLinesWithSteps.AddStep(ref step);
							int flowIndex = j;
							int stepCount = 0;
							do
							{
								ref global::Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow currentFlow = ref selectedTerritoryInfluencerFlows.Data[flowIndex];
								global::UnityEngine.Vector3 toPosition = territoryNodes[(int)currentFlow.ToTerritoryNodeIndex].Center.ToVector3(true);
								global::UnityEngine.Vector3 fromPosition = territoryNodes[(int)currentFlow.FromTerritoryNodeIndex].Center.ToVector3(true);
								// Each step's direction is aimed from this flow's source toward
								// the next flow's destination when there is one, which bends the
								// line through the node.
								global::UnityEngine.Vector3 direction = toPosition - fromPosition;
								int nextFlowIndex = -1;
								if (currentFlow.NextFlowIndex != -1)
								{
									ref global::Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow nextFlow = ref selectedTerritoryInfluencerFlows.Data[(int)currentFlow.NextFlowIndex];
									global::UnityEngine.Vector3 nextToPosition = territoryNodes[(int)nextFlow.ToTerritoryNodeIndex].Center.ToVector3(true);
									direction = nextToPosition - fromPosition;
									// The line continues only when the next flow names this flow
									// as its main predecessor. Otherwise it joins a chain owned by
									// another line, so this line stops here, and its last
									// direction is aimed from the source of that owning
									// predecessor.
									if (nextFlow.MainPreviousFlowIndex == flowIndex)
									{
										nextFlowIndex = (int)currentFlow.NextFlowIndex;
									}
									else
									{
										ref global::Cyrotor.Mercury.Simulation.TerritoryInfluenceFlow mainPreviousFlow = ref selectedTerritoryInfluencerFlows.Data[(int)nextFlow.MainPreviousFlowIndex];
										direction = nextToPosition - territoryNodes[(int)mainPreviousFlow.FromTerritoryNodeIndex].Center.ToVector3(true);
									}
								}
								influenceSegmentWidth = this.GetInfluenceSegmentWidth(currentFlow.Value, totalValue);
								step = new global::Cyrotor.Mercury.Terrain.WorldSpaceLinesWithSteps.Step(toPosition, direction, lineIndex, influenceSegmentWidth, false, 0U);
								this.worldSpaceLinesWithSteps.AddStep(ref step);
								flowIndex = nextFlowIndex;
								stepCount++;
							}
							while (flowIndex != -1 && stepCount < 10000);
							if (stepCount >= 10000)
							{
								global::Cyrotor.Diagnostics.LogWarning("A territory influence flow seems to be looping");
							}
						}
					}
				}
			}
			else
			{
				// With no flows for the selection, every existing line is hidden.
				int linesCount = this.worldSpaceLinesWithSteps.LinesCount;
				for (int k = 0; k < linesCount; k++)
				{
					this.worldSpaceLinesWithSteps.SetLineVisibility(k, false);
				}
			}
			this.worldSpaceLinesWithSteps.Apply();
		}

		/// <summary>
		/// Maps the flow's share of the total linearly onto [MinWidthFactor, 1]. Example:
		/// MinWidthFactor 0.3 with flow 2 out of total 8 gives ratio 0.25 and width 0.3 + 0.7 *
		/// 0.25 = 0.475. A total of zero or less uses ratio 1, which is full width.
		/// </summary>
		private float GetInfluenceSegmentWidth(global::Cyrotor.FixedPoint flowValue, global::Cyrotor.FixedPoint totalValue)
		{
			float minWidthFactor = this.visualSettings.MinWidthFactor;
			global::Cyrotor.FixedPoint ratio = (totalValue > 0) ? (flowValue / totalValue) : ((global::Cyrotor.FixedPoint)1);
			return minWidthFactor + (1f - minWidthFactor) * (float)ratio;
		}

		/// <summary>
		/// Subscribes to camera layer changes when the presentation starts and unsubscribes when it
		/// shuts down; other actions are ignored.
		/// </summary>
		private void Presentation_OnPresentationChange(global::Cyrotor.Mercury.Presentation.PresentationChangeEventArgs presentationChangeEventArgs)
		{
			global::Cyrotor.Mercury.Presentation.PresentationChangeAction action = presentationChangeEventArgs.Action;
			if (action == global::Cyrotor.Mercury.Presentation.PresentationChangeAction.Started)
			{
				global::Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CameraLayerIndexChanged += new global::System.Action<int, int>(this.PresentationCameraController_OnCameraLayerChanged);
				return;
			}
			if (action != global::Cyrotor.Mercury.Presentation.PresentationChangeAction.ShuttingDown)
			{
				return;
			}
			global::Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CameraLayerIndexChanged -= new global::System.Action<int, int>(this.PresentationCameraController_OnCameraLayerChanged);
		}

		/// <summary>
		/// Runs before each camera culls, but only does work in Society or Religion mode after the
		/// settings RevisionIndex has changed. It then pushes the new line settings and recomputes
		/// colors, tiles and flows for the active mode.
		/// </summary>
		private void CameraGraphicsService_PreCullEvent(global::UnityEngine.Camera camera)
		{
			if (this.currentMode != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes.None && this.visualSettings != null && this.visualSettingsRevisionIndex != this.visualSettings.RevisionIndex)
			{
				this.visualSettingsRevisionIndex = this.visualSettings.RevisionIndex;
				global::Cyrotor.Mercury.Presentation.PresentationTerritoryVisualSettings.InfluenceFlowStyle[] territoryInfluenceStyles = this.visualSettings.GetTerritoryInfluenceStyles();
				// Unlike LoadVisualSetting, this passes only the first configured style.
				global::Cyrotor.Mercury.Terrain.WorldSpaceLineRenderer.Style[] styles = new global::Cyrotor.Mercury.Terrain.WorldSpaceLineRenderer.Style[]
				{
					territoryInfluenceStyles[0].LineStyle
				};
				this.worldSpaceLinesWithSteps.ShowAnimationDuration = this.visualSettings.ShowAnimationDuration;
				this.worldSpaceLinesWithSteps.HideAnimationDuration = this.visualSettings.HideAnimationDuration;
				this.worldSpaceLinesWithSteps.Curve = this.visualSettings.Curve;
				this.worldSpaceLinesWithSteps.CurveSubdivision = this.visualSettings.CurveSubdivision;
				this.worldSpaceLinesWithSteps.UpdateStyles(styles);
				switch (this.currentMode)
				{
				default:
					return;
				case global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes.Society:
					this.UpdateSocietyColors();
					this.UpdateTilesFeedback(global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData);
					this.UpdateFlowsFeedback(global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData);
					break;
				case global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes.Religion:
					this.UpdateReligionColors();
					this.UpdateTilesFeedback(global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData);
					this.UpdateFlowsFeedback(global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData);
					break;
				}
				// Stored again after the update, so a revision bump made while updating does not
				// trigger another pass.
				this.visualSettingsRevisionIndex = this.visualSettings.RevisionIndex;
			}
		}

		/// <summary>
		/// Recomputes ownership colors only when TerritoryInfo carries a newer frame. Example:
		/// stored 41, incoming 41 is skipped, incoming 42 recomputes and stores 42. The frame is
		/// stored even when the mode is not None and the recompute returns early;
		/// OnTerritoryModeChanged recomputes ownership when the mode returns to None.
		/// </summary>
		private void GameSnapshot_PresentationDataChanged()
		{
			ref readonly global::Cyrotor.Mercury.Interop.ArrayWithFrame<global::Cyrotor.Mercury.Interop.TerritoryInfo> territoryInfo = ref global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.TerritoryInfo;
			if (this.territoryInfosFrame >= territoryInfo.Frame)
			{
				return;
			}
			this.ComputeTerritoryColorInfoFromOwnership();
			this.territoryInfosFrame = territoryInfo.Frame;
		}

		/// <summary>
		/// Ownership colors are recomputed only when the ColorizeTerritories flag differs between
		/// the two layers. When it turns off, the recompute leaves the current array cleared, and
		/// applying it removes every tint and hatching.
		/// </summary>
		private void PresentationCameraController_OnCameraLayerChanged(int previousCameraLayerIndex, int currentCameraLayerIndex)
		{
			ref global::Cyrotor.Mercury.Presentation.PresentationCameraController.CameraLayer previousLayer = ref global::Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CurrentProfile.CameraLayers[previousCameraLayerIndex];
			ref global::Cyrotor.Mercury.Presentation.PresentationCameraController.CameraLayer currentLayer = ref global::Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CurrentProfile.CameraLayers[currentCameraLayerIndex];
			if (previousLayer.ColorizeTerritories != currentLayer.ColorizeTerritories)
			{
				this.ComputeTerritoryColorInfoFromOwnership();
			}
		}

		/// <summary>
		/// Reapplies tiles and flows with the existing color tables when the territory graph
		/// changes, but only after a Society or Religion handler has filled those tables since
		/// start or the last mode change. Mode None ignores this event.
		/// </summary>
		private void TerritoryGraphSnapshot_PresentationDataChanged()
		{
			if (!this.anyUpdateSinceStart)
			{
				return;
			}
			if (this.currentMode != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes.Society)
			{
				if (this.currentMode != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes.Religion)
				{
					return;
				}
				this.UpdateTilesFeedback(global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData);
				this.UpdateFlowsFeedback(global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData);
				return;
			}
			else
			{
				this.UpdateTilesFeedback(global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData);
				this.UpdateFlowsFeedback(global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData);
				return;
			}
		}

		/// <summary>
		/// Cascades by how much changed. A new ReligionInfo frame rebuilds colors, tiles and flows;
		/// a new belief frame rebuilds tiles and flows; a new selected territory rebuilds flows
		/// only. Example: moving the cursor to another territory while frames stay equal redraws
		/// only the lines.
		/// </summary>
		private void ReligionSnapshots_PresentationDataChanged()
		{
			if (this.currentMode != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes.Religion)
			{
				return;
			}
			bool isColorChanged = false;
			bool isBeliefChanged = false;
			bool isTerritoryChanged = false;
			if (global::Cyrotor.Mercury.Interop.Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Frame != this.allColorsFrame)
			{
				isColorChanged = true;
				isBeliefChanged = true;
				isTerritoryChanged = true;
				this.allColorsFrame = global::Cyrotor.Mercury.Interop.Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Frame;
			}
			if (global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData.BeliefFrame != this.beliefFrame)
			{
				isBeliefChanged = true;
				isTerritoryChanged = true;
				this.beliefFrame = global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData.BeliefFrame;
			}
			if (global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData.TerritoryIndex != this.lastSelectedTerritoryIndex)
			{
				isTerritoryChanged = true;
				this.lastSelectedTerritoryIndex = global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData.TerritoryIndex;
			}
			if (isColorChanged)
			{
				this.UpdateReligionColors();
			}
			if (isBeliefChanged)
			{
				this.UpdateTilesFeedback(global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData);
			}
			if (isTerritoryChanged)
			{
				this.UpdateFlowsFeedback(global::Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.PresentationData);
			}
			// From here on, territory-graph events are allowed to refresh the display.
			this.anyUpdateSinceStart = true;
		}

		/// <summary>
		/// Society-mode counterpart of the religion handler. Empire colors have no frame to
		/// compare, so they are rebuilt only when allColorsFrame still holds the -1 sentinel, which
		/// is then replaced with 0 until the next mode change or restart.
		/// </summary>
		private void SocietyCursorSnapshot_PresentationDataChanged()
		{
			if (this.currentMode != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes.Society)
			{
				return;
			}
			bool isColorChanged = false;
			bool isBeliefChanged = false;
			bool isTerritoryChanged = false;
			if (this.allColorsFrame == -1)
			{
				isColorChanged = true;
				isBeliefChanged = true;
				isTerritoryChanged = true;
				this.allColorsFrame = 0;
			}
			if (global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData.BeliefFrame != this.beliefFrame)
			{
				isBeliefChanged = true;
				isTerritoryChanged = true;
				this.beliefFrame = global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData.BeliefFrame;
			}
			if (global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex != this.lastSelectedTerritoryIndex)
			{
				isTerritoryChanged = true;
				this.lastSelectedTerritoryIndex = global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex;
			}
			if (isColorChanged)
			{
				this.UpdateSocietyColors();
			}
			if (isBeliefChanged)
			{
				this.UpdateTilesFeedback(global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData);
			}
			if (isTerritoryChanged)
			{
				this.UpdateFlowsFeedback(global::Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData);
			}
			this.anyUpdateSinceStart = true;
		}

		/// <summary>
		/// Ownership coloring for mode None, then apply. Unowned territories (EmpireIndex
		/// byte.MaxValue) get no color. Territories not owned by a city are outposts (tinted and
		/// hatched). Territories of a captured city are hatched without a tint, and all others are
		/// tinted. When the camera layer does not colorize, the array stays cleared, so applying it
		/// removes the existing feedback.
		/// </summary>
		private void ComputeTerritoryColorInfoFromOwnership()
		{
			if (this.worldMapProvider == null || !this.worldMapProvider.Loaded)
			{
				return;
			}
			if (this.currentMode != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes.None)
			{
				return;
			}
			if (global::Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CurrentCameraLayer.ColorizeTerritories)
			{
				global::Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
				int length = presentationData.TerritoryInfo.Length;
				for (int i = 0; i < length; i++)
				{
					ref global::Cyrotor.Mercury.Interop.TerritoryInfo territory = ref presentationData.TerritoryInfo.Data[i];
					ref global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorInfo colorInfo = ref this.currentFrameTerritoryColorInfo[i];
					if (territory.EmpireIndex == byte.MaxValue)
					{
						colorInfo.Color = global::UnityEngine.Color.clear;
						colorInfo.ColorType = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None;
					}
					else
					{
						ref global::Cyrotor.Mercury.Interop.EmpireInfo empire = ref presentationData.EmpireInfo[(int)territory.EmpireIndex];
						global::UnityEngine.Color color = global::UnityEngine.Color.clear;
						switch (this.visualSettings.TileEmpireColor)
						{
						case global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor.Primary:
							color = empire.PrimaryColor;
							break;
						case global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor.Secondary:
							color = empire.SecondaryColor;
							break;
						case global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.EmpireColor.Tertiary:
							color = empire.TertiaryColor;
							break;
						default:
							global::Cyrotor.Diagnostics.LogError(string.Format("Could not find owner color for {0} empire color", this.visualSettings.TileEmpireColor));
							color = global::UnityEngine.Color.magenta;
							break;
						}
						colorInfo.Color = color;
						if (!territory.IsOwnedByCity)
						{
							colorInfo.ColorType = (global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored | global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Hatched | global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Outpost);
						}
						else if (presentationData.SettlementInfo.Data[(int)territory.SettlementIndex].IsCaptured)
						{
							colorInfo.ColorType = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Hatched;
						}
						else
						{
							colorInfo.ColorType = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored;
						}
					}
				}
			}
			this.ApplyTerritoryColorInfo();
		}

		/// <summary>
		/// Resets every entry to no color and a -1 reference tile, so a later pass that skips a
		/// territory leaves it uncolored.
		/// </summary>
		private void ClearTerritoryColorInfo()
		{
			for (int i = 0; i < this.currentFrameTerritoryColorInfo.Length; i++)
			{
				ref global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorInfo colorInfo = ref this.currentFrameTerritoryColorInfo[i];
				colorInfo.Color = global::UnityEngine.Color.clear;
				colorInfo.ColorType = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None;
				colorInfo.OtherColor = global::UnityEngine.Color.clear;
				colorInfo.Center = global::UnityEngine.Vector3.zero;
				colorInfo.Direction = global::UnityEngine.Vector3.zero;
				colorInfo.OtherColorTileIndex = -1;
			}
		}

		/// <summary>
		/// Compares the current pass with the previous one per territory and sends tint or hatching
		/// updates only where Color or ColorType differs. A change only in OtherColor, Center,
		/// Direction or OtherColorTileIndex is not reapplied. Feedback that was present before and
		/// is now absent is faded to clear.
		/// </summary>
		private void ApplyTerritoryColorInfo()
		{
			global::Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = global::Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			global::Cyrotor.Mercury.Terrain.IWorldMapFeedbackProvider worldMapFeedbackProvider = this.worldMapProvider.WorldMapFeedbackProvider;
			float deltaTime = global::UnityEngine.Time.deltaTime;
			for (int i = 0; i < this.currentFrameTerritoryColorInfo.Length; i++)
			{
				ref global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorInfo lastInfo = ref this.lastFrameTerritoryColorInfo[i];
				ref global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorInfo currentInfo = ref this.currentFrameTerritoryColorInfo[i];
				if (!(lastInfo.Color == currentInfo.Color) || lastInfo.ColorType != currentInfo.ColorType)
				{
					ref global::Cyrotor.Mercury.Interop.TerritoryInfo territory = ref presentationData.TerritoryInfo.Data[i];
					int halfDistance = 0;
					// The split distance is the integer midpoint of the nearest and farthest tile
					// distances to the reference tile. Example: distances from 1 to 6 give (6 + 1)
					// / 2 = 3, so tiles at distance 3 or less take Color.
					if ((currentInfo.ColorType & global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.DistanceBased) != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None)
					{
						int minDistance = int.MaxValue;
						int maxDistance = int.MinValue;
						for (int j = 0; j < territory.TileIndexes.Length; j++)
						{
							int tileIndex = territory.TileIndexes[j];
							int tileIndexDistance = global::Cyrotor.Mercury.WorldPosition.GetTileIndexDistance(tileIndex, currentInfo.OtherColorTileIndex);
							if (minDistance > tileIndexDistance)
							{
								minDistance = tileIndexDistance;
							}
							if (maxDistance < tileIndexDistance)
							{
								maxDistance = tileIndexDistance;
							}
						}
						halfDistance = (maxDistance + minDistance) / 2;
					}
					for (int k = 0; k < territory.TileIndexes.Length; k++)
					{
						int tileIndex = territory.TileIndexes[k];
						global::UnityEngine.Color color;
						if ((currentInfo.ColorType & global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Vectorized) != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None)
						{
							// A positive dot product means the tile lies on the side the
							// contestant's influence comes from, since Direction points from the
							// flow sources toward the center; those tiles take the contestant
							// color held in OtherColor.
							color = ((global::UnityEngine.Vector3.Dot(currentInfo.Center - global::Cyrotor.Mercury.Presentation.Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(tileIndex, false), currentInfo.Direction) > 0f) ? currentInfo.OtherColor : currentInfo.Color);
						}
						else if ((currentInfo.ColorType & global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.DistanceBased) != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None)
						{
							color = ((global::Cyrotor.Mercury.WorldPosition.GetTileIndexDistance(tileIndex, currentInfo.OtherColorTileIndex) <= halfDistance) ? currentInfo.Color : currentInfo.OtherColor);
						}
						else
						{
							color = currentInfo.Color;
						}
						if ((currentInfo.ColorType & global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored) != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None)
						{
							if ((currentInfo.ColorType & global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Outpost) != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None)
							{
								// Alpha always comes from settings, replacing the alpha of the
								// empire or religion color.
								color.a = this.visualSettings.OutpostTintOpacity;
							}
							else
							{
								color.a = this.visualSettings.TintOpacity;
							}
							worldMapFeedbackProvider.SetTint(global::Cyrotor.Mercury.WorldPosition.GetHexagonOffsetFromTileIndex(tileIndex), color, deltaTime, this.visualSettings.TintFadeDuration);
						}
						else if ((lastInfo.ColorType & global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored) != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None)
						{
							worldMapFeedbackProvider.SetTint(global::Cyrotor.Mercury.WorldPosition.GetHexagonOffsetFromTileIndex(tileIndex), global::UnityEngine.Color.clear, deltaTime, this.visualSettings.TintFadeDuration);
						}
						if ((currentInfo.ColorType & global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Hatched) != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None)
						{
							if ((currentInfo.ColorType & global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Outpost) != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None)
							{
								color.a = this.visualSettings.OutpostHatchingOpacity;
								// The shared HatchingInfo struct has its Color overwritten for
								// every tile before it is passed by reference.
								this.outpostHatchingInfo.Color = color;
								worldMapFeedbackProvider.SetHatchingInfo(global::Cyrotor.Mercury.WorldPosition.GetHexagonOffsetFromTileIndex(tileIndex), ref this.outpostHatchingInfo, deltaTime, this.visualSettings.TintFadeDuration);
							}
							else
							{
								color.a = this.visualSettings.HatchingOpacity;
								this.hatchingInfo.Color = color;
								worldMapFeedbackProvider.SetHatchingInfo(global::Cyrotor.Mercury.WorldPosition.GetHexagonOffsetFromTileIndex(tileIndex), ref this.hatchingInfo, deltaTime, this.visualSettings.TintFadeDuration);
							}
						}
						else if ((lastInfo.ColorType & global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Hatched) != global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.None)
						{
							worldMapFeedbackProvider.SetHatchingInfo(global::Cyrotor.Mercury.WorldPosition.GetHexagonOffsetFromTileIndex(tileIndex), ref this.hatchingInfoCleared, deltaTime, this.visualSettings.TintFadeDuration);
						}
					}
				}
			}
			// Element-wise copy of the structs into the previous array, followed by clearing, so
			// the next pass starts from no color and is compared against this one.
			this.currentFrameTerritoryColorInfo.CopyTo(this.lastFrameTerritoryColorInfo, 0);
			this.ClearTerritoryColorInfo();
		}

		/// <summary>
		/// Priority used when registering the pre-cull callback with the camera graphics service.
		/// </summary>
		[global::UnityEngine.SerializeField]
		private float onPreCullPriority;

		[global::UnityEngine.SerializeField]
		private global::Cyrotor.Mercury.Presentation.PresentationTerritoryVisualSettings visualSettings;

		/// <summary>
		/// RevisionIndex of visualSettings as last applied; a mismatch makes the pre-cull handler
		/// reapply the settings.
		/// </summary>
		private int visualSettingsRevisionIndex;

		/// <summary>
		/// Key passed to RenderContextAccess.GetInstance when looking up the world map provider and
		/// camera service.
		/// </summary>
		private int renderContextAccess;

		/// <summary>
		/// Defaults to None, which shows ownership colors.
		/// </summary>
		private global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryModes currentMode;

		private global::Cyrotor.Mercury.Terrain.WorldSpaceLinesWithSteps worldSpaceLinesWithSteps;

		/// <summary>
		/// Maps a style criteria to its index in the style array loaded into
		/// worldSpaceLinesWithSteps.
		/// </summary>
		private global::System.Collections.Generic.Dictionary<global::Cyrotor.Mercury.Presentation.PresentationTerritoryVisualSettings.InfluenceFlowStyle.CriteriaEnum, int> influenceFlowStyleCriteriaToIndex;

		private global::Cyrotor.IAsyncOperation delayedTerritoryChanged;

		/// <summary>
		/// Per-belief tables in Religion mode and per-major-empire tables in Society mode; they
		/// grow through EnsureColorsAndTilesLength.
		/// </summary>
		private global::UnityEngine.Color[] tileColorsPerBeliefIndex;

		private global::UnityEngine.Color[] influenceLineColorsPerBeliefIndex;

		private global::UnityEngine.Color[] influenceLineGlowColorsPerBeliefIndex;

		/// <summary>
		/// Capital tile per belief or empire, -1 when there is none; used as the distance reference
		/// for contested territories.
		/// </summary>
		private int[] allCenterTileIndicesPerBeliefIndex;

		/// <summary>
		/// Gates territory-graph refreshes until a Society or Religion handler has filled the color
		/// tables.
		/// </summary>
		private bool anyUpdateSinceStart;

		[global::System.NonSerialized]
		private float registeredOnPreCullPriority;

		[global::System.NonSerialized]
		private global::Cyrotor.Mercury.Terrain.HatchingInfo hatchingInfo;

		[global::System.NonSerialized]
		private global::Cyrotor.Mercury.Terrain.HatchingInfo outpostHatchingInfo;

		[global::System.NonSerialized]
		private global::Cyrotor.Mercury.Terrain.HatchingInfo hatchingInfoCleared;

		private global::Cyrotor.UI.PerformanceList<int> hatchedTerritoryIndexes;

		/// <summary>
		/// Territory colors from the previous applied pass; ApplyTerritoryColorInfo compares
		/// against them.
		/// </summary>
		private global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorInfo[] lastFrameTerritoryColorInfo;

		/// <summary>
		/// Territory colors being built for the next apply; cleared right after each apply.
		/// </summary>
		private global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorInfo[] currentFrameTerritoryColorInfo;

		private global::Cyrotor.Mercury.Terrain.IWorldMapProvider worldMapProvider;

		private global::Cyrotor.Graphics.CameraGraphicService cameraGraphicService;

		/// <summary>
		/// Named combinations of color flags, one per kind of territory display.
		/// </summary>
		private const global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes AttachedTerritory = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored;

		private const global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes CapturedCity = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Hatched;

		private const global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes Outpost = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored | global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Hatched | global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Outpost;

		private const global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes Converted = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored;

		private const global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes ConversionDistanceBased = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored | global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.DistanceBased;

		private const global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes ConversionVectorBased = global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Colored | global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes.Vectorized;

		/// <summary>
		/// Last TerritoryInfo frame used for ownership colors, -1 before the first one.
		/// </summary>
		private int territoryInfosFrame = -1;

		/// <summary>
		/// In Religion mode the last ReligionInfo frame used for colors; in Society mode a -1/0
		/// flag for whether colors have been built.
		/// </summary>
		private int allColorsFrame = -1;

		/// <summary>
		/// Selected territory whose flows are drawn; a change triggers a flow rebuild.
		/// </summary>
		private int lastSelectedTerritoryIndex = -1;

		/// <summary>
		/// Last cursor BeliefFrame whose tiles were applied.
		/// </summary>
		private int beliefFrame = -1;

		public enum TerritoryModes
		{
			None,
			Society,
			Religion
		}

		/// <summary>
		/// Flag set describing how a territory is drawn. Colored adds a tint, and Hatched adds
		/// hatching. Outpost switches both to the outpost opacities and hatching shape. Vectorized
		/// and DistanceBased split the tiles between Color and OtherColor; Vectorized is checked
		/// first.
		/// </summary>
		[global::System.Flags]
		private enum TerritoryColorTypes
		{
			None = 0,
			Colored = 1,
			Hatched = 2,
			Outpost = 4,
			Vectorized = 8,
			DistanceBased = 16
		}

		/// <summary>
		/// Per-territory drawing request. Center and Direction are used only with Vectorized, and
		/// OtherColorTileIndex only with DistanceBased.
		/// </summary>
		private struct TerritoryColorInfo
		{
			public global::Cyrotor.Mercury.Presentation.PresentationTerritoryController.TerritoryColorTypes ColorType;

			public global::UnityEngine.Color Color;

			public global::UnityEngine.Color OtherColor;

			public global::UnityEngine.Vector3 Center;

			public global::UnityEngine.Vector3 Direction;

			public int OtherColorTileIndex;
		}

		/// <summary>
		/// Chooses which of the three colors of an empire or religion is used for tiles, lines or
		/// line glow.
		/// </summary>
		public enum EmpireColor
		{
			Primary,
			Secondary,
			Tertiary
		}
	}
}
