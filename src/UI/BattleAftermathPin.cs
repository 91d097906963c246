/*
 * Shows a pin for a finished battle from the local empire's point of view. Bind splits the
 * aftermath data into a left (local) group and a right (opposing) group. It copies each side's
 * leader empire, army flags and post-battle strength into a companion info struct, then starts a
 * victory, defeat or draw FX chosen from the local result. Load connects the buttons to the
 * LeftClick and DismissPin events, and Unload removes them. Each Refresh rebinds if the stored
 * left leader no longer matches the local empire, then reapplies the configured pin state, which
 * also controls whether the pin line is visible.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleAftermathPin : Pin<BattleAftermathNotificationData>
	{
		public UITransform PinGroup => this.pinGroup;

		public UITransform PinLine => this.pinLine;

		public override bool AlwaysOnForeground => true;

		/// <summary>
		/// Raised with this pin when the pin button or the open button is left-clicked.
		/// </summary>
		public event Action<BattleAftermathPin> LeftClick;

		/// <summary>
		/// Raised with this pin when the pin button is right-clicked or the dismiss button is
		/// clicked with either mouse button.
		/// </summary>
		public event Action<BattleAftermathPin> DismissPin;

		public override void Bind(BattleAftermathNotificationData battleAftermathNotificationData)
		{
			// base.Bind must run first because RefreshLeftAndRightBattleGroups reads
			// PresentationInfo, and the groups must be split before their leaders and flags are
			// read below.
			base.Bind(battleAftermathNotificationData);

			this.RefreshLeftAndRightBattleGroups();

			ArmyFlags leftArmyFlags;
			ArmyFlags rightArmyFlags;
			// Each group's flags come from the main participant of the contender whose empire
			// leads that group.
			this.GetBattleAftermathGroupInfoArmyFlags(ref this.leftBattleGroup, out leftArmyFlags);
			this.GetBattleAftermathGroupInfoArmyFlags(ref this.rightBattleGroup, out rightArmyFlags);

			// Update BattlePinCompagnon & BattlePin
			this.battlePinCompagnonInfo.LeftLeaderEmpireIndex = leftBattleGroup.LeaderEmpireIndex;
			this.battlePinCompagnonInfo.LeftLeaderArmyFlags = leftArmyFlags;
			this.battlePinCompagnonInfo.LeftGroupCombatStrength = leftBattleGroup.CombatStrengthAfterBattle;
			this.battlePinCompagnonInfo.RightLeaderEmpireIndex = rightBattleGroup.LeaderEmpireIndex;
			this.battlePinCompagnonInfo.RightLeaderArmyFlags = rightArmyFlags;
			this.battlePinCompagnonInfo.RightGroupCombatStrength = rightBattleGroup.CombatStrengthAfterBattle;
			// Stays None only if the local empire is in neither group; that case is logged, and
			// RefreshFX then plays the draw FX for None.
			BattleResult battleResult = BattleResult.None; // local empire battle result
			// Both groups are checked rather than assuming the left one, so a result is still
			// found if the local empire ends up on the right.
			if (leftBattleGroup.IsLocalEmpireContainedInThisGroup())
			{
				battleResult = leftBattleGroup.BattleResult;

			}
			else if (rightBattleGroup.IsLocalEmpireContainedInThisGroup())
			{
				battleResult = rightBattleGroup.BattleResult;
			}
			else
			{
				Cyrotor.Diagnostics.LogError("Trying to refresh a BattleAftermathPin where the local empire didn't take part in!");
			}

			this.battlePinCompagnonInfo.StateUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(battleResult);

			// The companion is bound and then refreshed with the same info, passed by ref.
			this.battlePinCompagnon.Bind(ref this.battlePinCompagnonInfo);
			this.battlePinCompagnon.Refresh(ref this.battlePinCompagnonInfo);

			this.RefreshFX(battleResult);
		}
		public override void Unbind()
		{
			// Resetting to Invalid lets the next Bind start from a clean state, and the result FX
			// is stopped before the base unbinds.
			this.battlePinCompagnonInfo = BattlePinCompagnonInfo.Invalid;
			this.battlePinCompagnon.Unbind();

			FXUtils.StartOrStopFX(
				battleResultFX,
				false,
				ref isPlayingBattleResultFX);

			base.Unbind();
		}

		/// <inheritdoc/>
		public override bool IsBoundTo(BattleAftermathNotificationData battleAftermathNotificationData)
		{
			// Two notifications count as the same pin whenever their battle GUIDs match, whatever
			// else differs.
			return this.PresentationInfo.BattleAftermathInfo.BattleGUID == battleAftermathNotificationData.BattleAftermathInfo.BattleGUID;
		}
		protected override void Load()
		{
			// Buttons are loaded before base.Load and subscribed after it; openPinButton shares
			// the pin button's left-click handler.
			this.pinButton.LoadIfNecessary();
			this.openPinButton.LoadIfNecessary();
			this.dismissButton.LoadIfNecessary();

			base.Load();

			this.pinButton.LeftClick += new Action<IUIButton>(this.PinButton_LeftClick);
			this.pinButton.RightClick += new Action<IUIButton>(this.PinButton_RightClick);

			this.openPinButton.LeftClick += new Action<IUIButton>(this.PinButton_LeftClick);

			this.dismissButton.LeftClick += new Action<IUIButton>(this.DismissButton_LeftClick);
			this.dismissButton.RightClick += new Action<IUIButton>(this.DismissButton_RightClick);
		}
		protected override void Unload()
		{
			// Removes the handlers Load added; delegates built from the same instance method
			// compare equal, so these new Action instances still unsubscribe.
			this.pinButton.LeftClick -= new Action<IUIButton>(this.PinButton_LeftClick);
			this.pinButton.RightClick -= new Action<IUIButton>(this.PinButton_RightClick);

			this.openPinButton.LeftClick -= new Action<IUIButton>(this.PinButton_LeftClick);

			this.dismissButton.LeftClick -= new Action<IUIButton>(this.DismissButton_LeftClick);
			this.dismissButton.RightClick -= new Action<IUIButton>(this.DismissButton_RightClick);

			base.Unload();
		}
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			// Sizes the pin itself to its pin group before it becomes interactive.
			this.UITransform.Height = this.PinGroup.Height;

			this.UITransform.InteractiveSelf = true;
			// Applied instantly so a newly shown pin does not animate from an old state.
			this.RefreshPinState(true);
		}
		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			this.UITransform.InteractiveSelf = false;
		}
		protected override void Refresh()
		{
			base.Refresh();

			// Only the left leader is compared with the local empire; a mismatch rebuilds both
			// sides through Bind, which also restarts the result FX.
			if (this.battlePinCompagnonInfo.LeftLeaderEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				// Swap result is instantly rebinded on packets sent, dirty trick. We need to suffer this.
				// Because of that, faction can be the enemy one.
				this.Bind(this.PresentationInfo);
			}

			this.RefreshPinState();
		}

		private void RefreshPinState(bool instant = false)
		{
			// The config flags set the companion's state, and the TellMeWhy flag alone decides
			// whether the pin line is shown.
			BattlePinsConfig battlePinsConfig = this.GetPinsConfig<BattlePinsConfig>();
			BattlePinsConfig.Flags flags = battlePinsConfig.ConfigFlags;

			this.battlePinCompagnon.RefreshPinState(flags, instant);

			this.pinLineShowable.UpdateVisibility(BattlePinsConfig.ContainsFlags(flags, BattlePinsConfig.Flags.TellMeWhy), false);
		}

		private void RefreshLeftAndRightBattleGroups()
		{
			// Separate battle groups from a local empire perspective.
			byte localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			BattleAftermathNotificationData battleAftermathNotificationData = this.PresentationInfo;
			// Find which group is local empire. If the index is this local one.
			if (battleAftermathNotificationData.BattleAftermathInfo.Defender.IndexOfContender(localEmpireIndex) >= 0)
			{
				// Local empire is attacked
				this.leftBattleGroup = this.PresentationInfo.BattleAftermathInfo.Defender;
				this.rightBattleGroup = this.PresentationInfo.BattleAftermathInfo.Attacker;
			}
			else
			{
				// Local empire is Attacking
				this.leftBattleGroup = this.PresentationInfo.BattleAftermathInfo.Attacker;
				this.rightBattleGroup = this.PresentationInfo.BattleAftermathInfo.Defender;
			}
		}
		/// <summary>
		/// Finds the contender for the group's leader empire, then that contender's main
		/// participant. For example, a leader at contender slot 1 whose main participant is at slot
		/// 0 yields BattleContenderAftermathInfos[1].ParticipantAftermathInfos[0].ArmyFlags.
		/// </summary>
		private void GetBattleAftermathGroupInfoArmyFlags(
			ref BattleGroupAftermathInfo battleGroupAftermathInfo,
			out ArmyFlags armyFlags)
		{
			int contenderIndex = battleGroupAftermathInfo.IndexOfContender(battleGroupAftermathInfo.LeaderEmpireIndex);
			ref BattleContenderAftermathInfo battleContenderAftermathInfo = ref battleGroupAftermathInfo.BattleContenderAftermathInfos[contenderIndex];
			int battleUnitIndex = battleContenderAftermathInfo.IndexOfMainParticipant();
			armyFlags = battleContenderAftermathInfo.ParticipantAftermathInfos[battleUnitIndex].ArmyFlags;
		}

		private void RefreshFX(BattleResult battleResult)
		{
			DatatableElementReference uiFxDefinitionReference = new DatatableElementReference();
			// Victory and Defeat have their own FX; every other result, None included, uses the
			// draw FX.
			if (battleResult == BattleResult.Victory)
			{
				uiFxDefinitionReference = this.victoryFxDefinitionReference;
			}
			else if (battleResult == BattleResult.Defeat)
			{
				uiFxDefinitionReference = this.defeatFxDefinitionReference;
			}
			else
			{
				uiFxDefinitionReference = this.drawFxDefinitionReference;
			}

			// Only when the element name differs does the renderer get the new reference and get
			// stopped, so the start below recreates it; with the same name the FX is just started
			// again.
			if (this.battleResultFX.UIFxDefinitionReference.XmlSerializableElementName != uiFxDefinitionReference.XmlSerializableElementName)
			{
				// Update FX
				this.battleResultFX.SetUIFxDefinitionReference(ref uiFxDefinitionReference);

				// Recreate
				FXUtils.StartOrStopFX(
					battleResultFX,
					false,
					ref isPlayingBattleResultFX);
			}

			// Display & Start FX
			FXUtils.StartOrStopFX(
				battleResultFX,
				true,
				ref isPlayingBattleResultFX);
		}
		private void PinButton_LeftClick(IUIButton button)
		{
			this.LeftClick?.Invoke(this);
		}
		private void PinButton_RightClick(IUIButton button)
		{
			this.DismissPin?.Invoke(this);
		}
		private void OpenPinButton_LeftClick(IUIButton button)
		{
			this.LeftClick?.Invoke(this);
		}
		private void DismissButton_RightClick(IUIButton button)
		{
			this.DismissPin?.Invoke(this);
		}
		private void DismissButton_LeftClick(IUIButton button)
		{
			this.DismissPin?.Invoke(this);
		}

		[SerializeField]
		private UITransform pinGroup;

		[SerializeField]
		private UIButton pinButton;

		[SerializeField]
		private UIButton openPinButton;

		[SerializeField]
		private UIButton dismissButton;

		[SerializeField]
		private BattlePinCompagnon battlePinCompagnon;

		[SerializeField]
		private UITransform pinLine;

		/// <summary>
		/// Shown only when the pins config has the TellMeWhy flag.
		/// </summary>
		[SerializeField]
		private UIShowable pinLineShowable;

		/// <summary>
		/// RefreshFX chooses one of these three FX definitions from the local battle result.
		/// </summary>
		[Header("FX")]
		[SerializeField]
		[DatatableElementReference(typeof(UIFxDefinition))]
		private DatatableElementReference victoryFxDefinitionReference;

		[SerializeField]
		[DatatableElementReference(typeof(UIFxDefinition))]
		private DatatableElementReference defeatFxDefinitionReference;

		[SerializeField]
		[DatatableElementReference(typeof(UIFxDefinition))]
		private DatatableElementReference drawFxDefinitionReference;

		[SerializeField]
		private UIFxRenderer battleResultFX;

		private BattlePinCompagnonInfo battlePinCompagnonInfo = BattlePinCompagnonInfo.Invalid;

		/// <summary>
		/// Left is the local empire's group and right the opposing one, as set by
		/// RefreshLeftAndRightBattleGroups.
		/// </summary>
		private BattleGroupAftermathInfo leftBattleGroup;
		private BattleGroupAftermathInfo rightBattleGroup;

		/// <summary>
		/// Tracks whether battleResultFX is running; FXUtils.StartOrStopFX reads and updates it by
		/// ref.
		/// </summary>
		private bool isPlayingBattleResultFX = false;
	}
}
