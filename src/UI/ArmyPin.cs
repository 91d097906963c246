/*
 * Shows one army's marker on the map and keeps it in sync with that army's ArmyInfo, which it
 * reads by index from the owning ArmyPinsSubset. The pin system drives it through the IPin calls.
 * Bind stores the data index, looks up the matching PresentationArmy and makes the selection
 * toggle interactive. RefreshData drops the binding when the index has moved, and Unbind releases
 * everything. Refresh turns the bound ArmyInfo into arguments for the core widget, the bottom
 * pustule group, the optional cut-forest widget, the highlight tags and the target opacity.
 * Pustule items and the cut-forest widget are pooled objects borrowed from the subset and handed
 * back to it.
 */
using System;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Besides being a pin, the class acts as the bottom group's client: it decides which pustules
	/// apply to an army and supplies or returns pooled pustule items on request.
	/// </summary>
	public class ArmyPin : UIPanel, IPin, MilitaryForcePin_BottomGroup<ArmyInfo, ArmyPin.ArmyPinBottomPustule>.IClient
	{
		/// <summary>
		/// Each value is answered by ShouldShowPustule below.
		/// </summary>
		[CanGenerateUIMapper]
		public enum ArmyPinBottomPustule
		{
			LockedByBattle = 0,
			LockedByArmy = 1,
			IsPartOfASiege = 2,
			Embarking = 3
		}

		/// <summary>
		/// Raised from OnEndHide, so listeners hear of it only once a hide has completed.
		/// </summary>
		public event Action<IPin> OnVisibleFalse;

		public UITransform PinLine => pinLine;

		bool IPin.AlwaysOnForeground => true;

		public int ArmyInfoIndex => armyInfoIndex;

		[NonSerialized]
		public ArmyPinsSubset ArmyPinsSubset;

		[SerializeField]
		private UITransform pinLine;

		[SerializeField]
		private UIMaterialModifier pinMaterialModifier;

		[SerializeField]
		private MilitaryForcePin_Core core;

		[SerializeField]
		private ArmyPin_BottomGroup bottomGroup;

		[NonSerialized]
		private ArmyPin_CutForest cutForest;

		[SerializeField]
		private FuzzyFloatAnimator pinAlphaAnimator = new FuzzyFloatAnimator();

		[SerializeField]
		private StyleAdditionalTagListeners additionalTagListeners;

		[SerializeField]
		private UIToggle selectionToggle;

		/// <summary>
		/// A value of -1 means no army is bound; Refresh, RefreshStamp and OnBattlePreviewChanged
		/// check it before reading ArmyPinsSubset data.
		/// </summary>
		private int armyInfoIndex = -1;

		/// <summary>
		/// Set in BindData and cleared in UnbindData. When null, health falls back to
		/// ArmyInfo.HealthRatio and hover reads as false.
		/// </summary>
		private PresentationArmy presentationArmy;

		private PresentationBattlePreview presentationBattlePreview;

		/// <summary>
		/// Cached so SpecificUpdate re-evaluates the highlight only when the hover state flips.
		/// </summary>
		private bool isPresentationArmyHovered;

		/// <summary>
		/// The last highlight state applied; RefreshHighlighted touches the tags only when the
		/// wanted state differs from it.
		/// </summary>
		private bool isHighlighted;

		UITransform IPin.UITransform => UITransform;

		public void SetSelected(bool select)
		{
			selectionToggle.State = select;
		}

		/// <summary>
		/// Keeps the preview only when it is shown and this pin's bound army takes part in it; an
		/// unbound pin always drops it.
		/// </summary>
		public void OnBattlePreviewChanged(PresentationBattlePreview presentationBattlePreview, bool shown)
		{
			if (armyInfoIndex >= 0)
			{
				ref ArmyInfo armyInfo = ref ArmyPinsSubset.GetData(armyInfoIndex);
				this.presentationBattlePreview = (shown && IsConcernedByBattlePreview(ref armyInfo, presentationBattlePreview)) ? presentationBattlePreview : null;
			}
			else
			{
				this.presentationBattlePreview = null;
			}
			RefreshHighlighted();
		}

		void IPin.LoadIfNecessary()
		{
			base.LoadIfNecessary();
		}

		void IPin.Show(bool instant)
		{
			base.Show(instant);
		}

		void IPin.Hide(bool instant)
		{
			base.Hide(instant);
		}

		/// <summary>
		/// The data is read through the ArmyPinsSubset field, not the pinsSubset argument.
		/// </summary>
		void IPin.Bind(ref PinCache pinCache, IPinsSubset pinsSubset)
		{
			ref ArmyInfo armyInfo = ref ArmyPinsSubset.GetData(pinCache.DataIndex);
			BindData(ref armyInfo, pinCache.DataIndex);
		}

		/// <summary>
		/// If the cache now points at another data index, the old binding is cleared without
		/// binding the new one, so Refresh returns early until Bind runs again. Dirtyfy runs in
		/// both cases.
		/// </summary>
		void IPin.RefreshData(ref PinCache pinCache, IPinsSubset pinsSubset)
		{
			if (armyInfoIndex != pinCache.DataIndex)
			{
				UnbindData();
			}
			Dirtyfy();
		}

		/// <summary>
		/// Returns pooled pustules to the subset first, then drops the preview. UnbindData runs
		/// only if something is bound.
		/// </summary>
		void IPin.Unbind()
		{
			bottomGroup.Clear();
			presentationBattlePreview = null;
			if (armyInfoIndex >= 0)
			{
				UnbindData();
			}
		}

		/// <summary>
		/// LockedByArmy excludes the battle lock, so at most one of the two lock pustules shows.
		/// The siege pustule needs a siege index of at least 0 whose SiegeInfo entry still has a
		/// non-negative pool allocation index.
		/// </summary>
		bool MilitaryForcePin_BottomGroup<ArmyInfo, ArmyPinBottomPustule>.IClient.ShouldShowPustule(ref ArmyInfo armyInfo, ArmyPinBottomPustule pustule)
		{
			switch (pustule)
			{
			case ArmyPinBottomPustule.LockedByBattle:
				return armyInfo.IsLockedByBattle;
			case ArmyPinBottomPustule.LockedByArmy:
				return !armyInfo.IsLockedByBattle && armyInfo.IsLocked;
			case ArmyPinBottomPustule.IsPartOfASiege:
				if (armyInfo.SiegeInfoIndex >= 0)
				{
					return Snapshots.GameSnapshot.PresentationData.SiegeInfo[armyInfo.SiegeInfoIndex].PoolAllocationIndex >= 0;
				}
				return false;
			case ArmyPinBottomPustule.Embarking:
				// Tests a single bit of ArmyFlags.
				return ((int)armyInfo.ArmyFlags & 0x80) != 0;
			default:
				Diagnostics.LogError("ArmyPinBottomPustule '{0}' should be handled.", pustule);
				return false;
			}
		}

		/// <summary>
		/// Pustule items come from the subset's pool and are parented under the bottom group's
		/// transform.
		/// </summary>
		MilitaryForcePin_PustuleItem MilitaryForcePin_BottomGroup<ArmyInfo, ArmyPinBottomPustule>.IClient.GetOrCreatePustule()
		{
			return ArmyPinsSubset.GetOrCreatePustuleItem(bottomGroup.UITransform);
		}

		void MilitaryForcePin_BottomGroup<ArmyInfo, ArmyPinBottomPustule>.IClient.ReleasePustule(MilitaryForcePin_PustuleItem item)
		{
			ArmyPinsSubset.ReleasePustuleItem(item);
		}

		/// <summary>
		/// Child widgets are loaded before base.Load, and the tag listeners are reloaded after it.
		/// The alpha animator reads and writes the pin material's alpha through the two delegates.
		/// Every event subscribed here is removed again in Unload.
		/// </summary>
		protected override void Load()
		{
			selectionToggle.LoadIfNecessary();
			pinMaterialModifier.LoadIfNecessary();
			core.LoadIfNecessary();
			bottomGroup.LoadIfNecessary();
			base.Load();
			additionalTagListeners.Reload();
			pinAlphaAnimator.Load(() => pinMaterialModifier.GetAlpha(), delegate(float x)
			{
				pinMaterialModifier.SetAlpha(x);
			});
			bottomGroup.Bind(this);
			core.DeadShowableVisibilityChange += OnDeadShowableVisibilityChange;
			selectionToggle.Switch += SelectionToggle_Switch;
			selectionToggle.MouseEnter += SelectionToggle_MouseEnter;
			selectionToggle.MouseLeave += SelectionToggle_MouseLeave;
		}

		/// <summary>
		/// Undoes Load in roughly reverse order, removing the handlers before the bottom group and
		/// animator are released.
		/// </summary>
		protected override void Unload()
		{
			selectionToggle.Switch -= SelectionToggle_Switch;
			selectionToggle.MouseEnter -= SelectionToggle_MouseEnter;
			selectionToggle.MouseLeave -= SelectionToggle_MouseLeave;
			core.DeadShowableVisibilityChange -= OnDeadShowableVisibilityChange;
			bottomGroup.Unbind();
			pinAlphaAnimator.Unload();
			additionalTagListeners.Unload();
			base.Unload();
		}

		/// <summary>
		/// Tag listeners are set up in Load, so inspector edits reload them only once the panel is
		/// loaded.
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();
			if (base.Loaded)
			{
				additionalTagListeners.Reload();
			}
		}

		/// <summary>
		/// Highlight tags are applied at once rather than animated, and the tutorial stamp is
		/// rebuilt for the new visibility.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			RefreshHighlighted(instant: true);
			RefreshStamp();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			RefreshHighlighted(instant: true);
			// The bottom group is hidden along with the pin.
			bottomGroup.Hide(instant);
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			this.OnVisibleFalse?.Invoke(this);
		}

		/// <summary>
		/// Hover on the world army is polled every frame, and a change is acted on only when it
		/// differs from the cached value.
		/// </summary>
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			pinAlphaAnimator.SpecificUpdate();
			bool isHovered = presentationArmy?.PresentationEntityFeedback.Hovered ?? false;
			if (isHovered != isPresentationArmyHovered)
			{
				isPresentationArmyHovered = isHovered;
				RefreshHighlighted();
			}
		}

		/// <summary>
		/// Does nothing while unbound. With no ArmyPinsConfig the flags default to None, which
		/// turns off the bottom group, the cut-forest widget and the strength ornament.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			if (armyInfoIndex < 0)
			{
				return;
			}
			ref ArmyInfo armyInfo = ref ArmyPinsSubset.GetData(armyInfoIndex);
			ArmyPinsConfig.Flags flags = ArmyPinsSubset.GetPinsConfig<ArmyPinsConfig>()?.ConfigFlags ?? (ArmyPinsConfig.Flags.None);
			MilitaryForcePin_Core.Args args = new MilitaryForcePin_Core.Args
			{
				EmpireIndex = armyInfo.EmpireIndex,
				MilitaryForceType = MilitaryForcePin_Core.MilitaryForceTypes.Army,
				CombatStrength = armyInfo.CombatStrength,
				NumberOfUnits = ComputeNumberOfUnits(ref armyInfo),
				Health = ComputeHealthRatio(ref armyInfo),
				HealthRegen = armyInfo.HealthRegen.ToFloat(),
				IsDying = (armyInfo.IsLostAtSeaFatal || armyInfo.IsTrespassingFatal),
				ArmyFlags = armyInfo.ArmyFlags,
				IsStrengthOrnamentShown = ((flags & ArmyPinsConfig.Flags.CombatStrength) != 0)
			};
			// Updates are applied instantly when the pin is already fully visible.
			bool instant = base.Visibility == UIAbstractShowable.VisibilityState.Visible;
			core.Refresh(ref args, instant);
			RefreshBottom(ref armyInfo, flags, instant);
			RefreshCutForest(ref armyInfo, flags);
			RefreshHighlighted(instant);
			// Opacity is animated toward the value chosen by FindConfigOpacity rather than set
			// directly.
			pinAlphaAnimator.AnimateTo(FindConfigOpacity(ref armyInfo));
		}

		private void BindData(ref ArmyInfo armyInfo, int dataIndex)
		{
			armyInfoIndex = dataIndex;
			presentationArmy = Cyrotor.Mercury.Presentation.Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);
			selectionToggle.UITransform.InteractiveSelf = true;
		}

		private void UnbindData()
		{
			selectionToggle.UITransform.InteractiveSelf = false;
			presentationArmy = null;
			armyInfoIndex = -1;
		}

		/// <summary>
		/// Visibility is updated on every call, but the group reads the army data only while the
		/// BottomGroup flag is set.
		/// </summary>
		private void RefreshBottom(ref ArmyInfo armyInfo, ArmyPinsConfig.Flags configFlags, bool instant)
		{
			bool isOn = (configFlags & ArmyPinsConfig.Flags.BottomGroup) != 0;
			bottomGroup.UpdateVisibility(isOn, instant);
			if (isOn)
			{
				bottomGroup.Refresh(ref armyInfo);
			}
		}

		/// <summary>
		/// A cut-forest widget is borrowed only while the army is in the CutForest state; if the
		/// config flag is off, it is kept but hidden. When the state ends, the field is cleared
		/// before the widget is hidden, cleared and returned to the pool.
		/// </summary>
		private void RefreshCutForest(ref ArmyInfo armyInfo, ArmyPinsConfig.Flags configFlags)
		{
			bool isCuttingForest = armyInfo.ArmyState == ArmyState.CutForest;
			bool showCutForest = (configFlags & ArmyPinsConfig.Flags.CutForest) != 0;
			if (isCuttingForest)
			{
				if (cutForest == null)
				{
					cutForest = ArmyPinsSubset.GetOrCreateCutForest(UITransform);
				}
				cutForest.UpdateVisibility(showCutForest);
				if (showCutForest)
				{
					cutForest.Refresh(ref armyInfo);
				}
			}
			else if (cutForest != null)
			{
				ArmyPin_CutForest armyPin_CutForest = cutForest;
				cutForest = null;
				armyPin_CutForest.Hide(instant: true);
				armyPin_CutForest.Clear();
				ArmyPinsSubset.ReleaseCutForest(armyPin_CutForest);
			}
		}

		/// <summary>
		/// Prefers the presentation army's ratio and falls back to ArmyInfo.HealthRatio. An army
		/// with invisibility on an undetected tile reports HealthRatioNotInvisible instead. The
		/// result is clamped, so 1.2 becomes 1 and -0.1 becomes 0.
		/// </summary>
		private float ComputeHealthRatio(ref ArmyInfo armyInfo)
		{
			float healthRatio = presentationArmy?.GetHealthRatio() ?? ((float)armyInfo.HealthRatio);
			if (armyInfo.InvisibilityAvailability != 0 && !Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileDetected(armyInfo.TileIndex))
			{
				healthRatio = armyInfo.HealthRatioNotInvisible.ToFloat();
			}
			return Mathf.Clamp01(healthRatio);
		}

		/// <summary>
		/// Uses the same invisibility rule as ComputeHealthRatio, so unit count and health change
		/// together.
		/// </summary>
		private int ComputeNumberOfUnits(ref ArmyInfo armyInfo)
		{
			if (armyInfo.InvisibilityAvailability != 0 && !Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileDetected(armyInfo.TileIndex))
			{
				return armyInfo.NumberOfUnitsNotInvisible;
			}
			return armyInfo.NumberOfUnits;
		}

		/// <summary>
		/// A battle-locked army gets MyExhaustedArmy whichever empire owns it. Otherwise an army
		/// counts as active when it is awake and idle with some movement left, and, if it has a
		/// go-to action, only at full movement. Example: a local army with a go-to action and
		/// MovementRatio 0.5 is not active, so it gets MyExhaustedArmy.
		/// </summary>
		private float FindConfigOpacity(ref ArmyInfo armyInfo)
		{
			ArmyPinsSubsetConfigDefinition armyPinsSubsetConfigDefinition = ArmyPinsSubset.ConfigDefinition as ArmyPinsSubsetConfigDefinition;
			bool isLocalEmpire = armyInfo.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (armyInfo.IsLockedByBattle)
			{
				return armyPinsSubsetConfigDefinition.MyExhaustedArmy;
			}
			bool isActive = armyInfo.MovementRatio > FixedPoint.Zero && armyInfo.AwakeState == AwakeState.Awake && armyInfo.ArmyState == ArmyState.Idle && (!armyInfo.HasGoToAction || armyInfo.MovementRatio == FixedPoint.One);
			if (isLocalEmpire)
			{
				return isActive ? armyPinsSubsetConfigDefinition.MyActiveArmy : armyPinsSubsetConfigDefinition.MyExhaustedArmy;
			}
			return isActive ? armyPinsSubsetConfigDefinition.OtherActiveArmy : armyPinsSubsetConfigDefinition.OtherExhaustedArmy;
		}

		/// <summary>
		/// Highlights only while shown and either hovered or in the current battle preview. Tags
		/// are cleared and added with apply set to false, so ApplyTags applies the result once.
		/// </summary>
		private void RefreshHighlighted(bool instant = false)
		{
			bool shouldHighlight = base.Shown && (isPresentationArmyHovered || presentationBattlePreview != null);
			if (shouldHighlight != isHighlighted)
			{
				isHighlighted = shouldHighlight;
				additionalTagListeners.ClearTags(apply: false, instant: false);
				if (shouldHighlight)
				{
					additionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, instant: false, apply: false);
				}
				additionalTagListeners.ApplyTags(instant);
			}
		}

		/// <summary>
		/// Armies of empires on neither side are rejected first. The rest match when their
		/// PoolAllocationIndex is the main army or appears in either side's reinforcement list;
		/// null lists are skipped.
		/// </summary>
		private bool IsConcernedByBattlePreview(ref ArmyInfo armyInfo, PresentationBattlePreview presentationBattlePreview)
		{
			ref BattleGroupPreview attackerBattleGroupPreview = ref presentationBattlePreview.AttackerBattleGroupPreview;
			ref BattleGroupPreview defenderBattleGroupPreview = ref presentationBattlePreview.DefenderBattleGroupPreview;
			if (armyInfo.EmpireIndex != attackerBattleGroupPreview.EmpireIndex && armyInfo.EmpireIndex != defenderBattleGroupPreview.EmpireIndex)
			{
				return false;
			}
			if (attackerBattleGroupPreview.MainArmyInfoIndex == armyInfo.PoolAllocationIndex)
			{
				return true;
			}
			if (defenderBattleGroupPreview.MainArmyInfoIndex == armyInfo.PoolAllocationIndex)
			{
				return true;
			}
			if (attackerBattleGroupPreview.ReinforcementArmyInfoIndexes != null && attackerBattleGroupPreview.ReinforcementArmyInfoIndexes.Contains(armyInfo.PoolAllocationIndex))
			{
				return true;
			}
			if (defenderBattleGroupPreview.ReinforcementArmyInfoIndexes != null && defenderBattleGroupPreview.ReinforcementArmyInfoIndexes.Contains(armyInfo.PoolAllocationIndex))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every switch is reported to the tutorial controller. On selection, if the army stands on
		/// a battle that is selectable and its empire is a contender, the cursor changes to that
		/// participant only when one is found. In every other case the army cursor is used, and
		/// deselection does nothing further.
		/// </summary>
		private void SelectionToggle_Switch(IUIToggle toggle, bool state)
		{
			ref ArmyInfo armyInfo = ref ArmyPinsSubset.GetData(armyInfoIndex);
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref selectionToggle.Stamp);
			if (state)
			{
				PresentationBattle battleAt = Cyrotor.Mercury.Presentation.Presentation.PresentationBattleReportController.GetBattleAt(new WorldPosition(armyInfo.TileIndex));
				if (battleAt != null && battleAt.IsBattleStateValidForSelection && battleAt.GetContenderIndex(armyInfo.EmpireIndex) >= 0)
				{
					PresentationParticipant participant = null;
					if (battleAt.TryGetParticipant(armyInfo.SimulationEntityGUID, out participant))
					{
						Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToBattleReportParticipantCursor(participant);
					}
				}
				else
				{
					Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToArmyCursor(armyInfo.SimulationEntityGUID);
				}
			}
		}

		/// <summary>
		/// Entering the toggle marks the bound world army as hovered by UI, and leaving it clears
		/// that with null.
		/// </summary>
		private void SelectionToggle_MouseEnter(IUIControl control, Vector2 mousePosition)
		{
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByUI(presentationArmy);
		}

		private void SelectionToggle_MouseLeave(IUIControl control, Vector2 mousePosition)
		{
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByUI(null);
		}

		/// <summary>
		/// Any change to a new state other than 0 rebuilds the stamp.
		/// </summary>
		private void OnDeadShowableVisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			if (newState != 0)
			{
				RefreshStamp();
			}
		}

		/// <summary>
		/// The stamp's tags are cleared on every call but are filled again only while the pin is
		/// Visible or Hiding and bound. Then it gets the empire tags, plus lost-at-sea,
		/// enemy-territory and enemy zone-of-control tags when they apply.
		/// </summary>
		private void RefreshStamp()
		{
			if (selectionToggle.Stamp.IsLoaded)
			{
				selectionToggle.Stamp.ClearTags();
				if ((base.Visibility != UIAbstractShowable.VisibilityState.Visible && base.Visibility != UIAbstractShowable.VisibilityState.Hiding) || armyInfoIndex < 0)
				{
					return;
				}
				ref ArmyInfo armyInfo = ref ArmyPinsSubset.GetData(armyInfoIndex);
				ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[armyInfo.EmpireIndex];
				// Tests the bit of ArmyFlags with mask 4 and passes the result to
				// SetEmpireInfoTags.
				bool isOnSiege = ((int)armyInfo.ArmyFlags & 4) != 0;
				Presentation.TutorialHelper.SetEmpireInfoTags(ref empireInfo, ref selectionToggle.Stamp, isOnSiege);
				if (armyInfo.IsLostAtSea)
				{
					selectionToggle.Stamp.AddTag(Data.Tutorial.TutorialTags.LostAtSeaTag);
				}
				if (Presentation.TutorialHelper.GetArmyCurrentTerritoryOwner(armyInfo.TileIndex) == Data.Tutorial.TerritoryOwnershipStatus.EnemyTerritory)
				{
					selectionToggle.Stamp.AddTag(Data.Tutorial.TutorialTags.InEnemyTerritoryTag);
				}
				if (Presentation.TutorialHelper.IsLocalArmyInZoC(ref armyInfo))
				{
					selectionToggle.Stamp.AddTag(Data.Tutorial.TutorialTags.InEnemyZoCTag);
				}
			}
		}
	}
}
