/*
 * Runs the window that reports the result of the battle selected in the battle aftermath pins
 * subset. It looks the battle up by GUID among the notification banner's notifications and picks
 * which contender to detail: the local empire when it fought, the attacker's leader otherwise. It
 * then binds the status header, the breakdown and the contender panel from that shared
 * BattleAftermathInfo. Changes of the pinned selection, god mode toggles and new army info frames
 * only mark the window dirty, and Refresh then redraws every panel. The pins subset must be
 * fetched in PostLoad before showing, since Bind, Refresh, the exit key and the close button all
 * read it.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;
using WindowsUtil = Cyrotor.Mercury.UI.Helpers.WindowsUtils;

namespace Cyrotor.Mercury.UI
{
	public class BattleAftermathScreen : GameWindow, IBattleAftermathScreen
	{
		#region Fields

		[SerializeField] private BattleAftermathScreen_BattleStatus battleStatus;
		[SerializeField] private UIToggle breakdownToggle;
		[SerializeField] private BattleAftermathScreen_Breakdown breakdown;
		[SerializeField] private UIButton closeButton;
		[SerializeField] private BattleAftermathScreen_Contender contender;

		private BattleAftermathPinsSubset pinsSubset;

		/// <summary>
		/// GUID of the battle currently bound; it is Zero after Unbind.
		/// </summary>
		private SimulationEntityGUID lastBattleGuid = SimulationEntityGUID.Zero;

		/// <summary>
		/// Last ArmyInfo frame seen. It starts at -1 so that the first snapshot change marks the
		/// window dirty, unless that frame is also -1.
		/// </summary>
		private int armyInfoFrame = -1;

		#endregion

		#region Properties

		/// <summary>
		/// Empire index of the contender shown in the contender panel, or -1 when none is selected.
		/// </summary>
		public int SelectedBattleAftermathContenderEmpireIndex { get; private set; } = -1;

		public SimulationEntityGUID LastBattleGuid => this.lastBattleGuid;

		#endregion

		#region Methods

		public void SelectBattleAftermathContender(ref BattleAftermathInfo battleAftermathInfo, int empireIndex, bool instant = false)
		{
			// Empires that did not fight are ignored. Past this check, the empire is looked up
			// among the attackers first, then among the defenders.
			if (!battleAftermathInfo.IsContender(empireIndex))
			{
				return;
			}

			int index = battleAftermathInfo.Attacker.IndexOfContender(empireIndex);
			if (index >= 0)
			{
				this.ChangeSelectedBattleAftermathContender(ref battleAftermathInfo, ref battleAftermathInfo.Attacker.BattleContenderAftermathInfos[index], instant);
			}
			else
			{
				index = battleAftermathInfo.Defender.IndexOfContender(empireIndex);
				this.ChangeSelectedBattleAftermathContender(ref battleAftermathInfo, ref battleAftermathInfo.Defender.BattleContenderAftermathInfos[index], instant);
			}
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			GodMode.Toggled += this.GodMode_Toggled;
			Snapshots.GameSnapshot.PresentationDataChanged += this.GameSnapshot_PresentationDataChanged;
		}

		public override void OnPresentationShuttingDown()
		{
			GodMode.Toggled -= this.GodMode_Toggled;
			Snapshots.GameSnapshot.PresentationDataChanged -= this.GameSnapshot_PresentationDataChanged;
			base.OnPresentationShuttingDown();
		}

		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			// Exit is consumed here and turned into unselecting the battle in the pins subset,
			// instead of being passed on.
			if (inputEvent.IsExitEvent())
			{
				this.pinsSubset.UnselectBattleAftermath();
				return true;
			}
			return base.CatchInputEvent(ref inputEvent);
		}

		protected override void Load()
		{
			this.closeButton.LoadIfNecessary();
			this.breakdownToggle.LoadIfNecessary();
			base.Load();
			// Handlers are attached only after base.Load and removed in Unload, so each load adds
			// them once.
			this.closeButton.LeftClick += this.CloseButton_LeftClick;
			this.breakdownToggle.Switch += this.BreakdownToggle_Switch;
		}

		protected override void Unload()
		{
			this.closeButton.LeftClick -= this.CloseButton_LeftClick;
			this.breakdownToggle.Switch -= this.BreakdownToggle_Switch;
			base.Unload();
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			this.pinsSubset = WindowsUtil.GetWindow<PinsWindow>()?.GetPinsSubset<BattleAftermathPinsSubset>();
			// Any new selection only marks the window dirty; Refresh then decides whether to
			// rebind.
			this.pinsSubset.SelectedBattleAftermathGuidChanged += this.Dirtyfy;

			// The breakdown and the contender panel finish loading after the pins subset is known;
			// the contender panel receives this screen.
			yield return this.breakdown.DoPostLoad();
			yield return this.contender.DoPostLoad(this);
		}

		protected override void PreUnload()
		{
			this.breakdown.PreUnload();
			this.contender.PreUnload();

			if (this.pinsSubset != null)
			{
				this.pinsSubset.SelectedBattleAftermathGuidChanged -= this.Dirtyfy;
				this.pinsSubset = null;
			}
			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.UITransform.InteractiveSelf = true;

			WindowsUtil.GetWindow<ControlBanner>()?.RequestNoneState();

			// Every show starts with the breakdown toggle on and the breakdown shown instantly,
			// whatever their state was when last hidden.
			this.breakdownToggle.State = true;
			this.breakdown.Show(true);
			this.Bind(instant);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			this.UITransform.InteractiveSelf = false;
		}

		protected override void OnEndHide(bool instant)
		{
			this.Unbind(instant);
			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();

			SimulationEntityGUID currentBattleGUID = this.pinsSubset.SelectedBattleAftermathGuid;
			// With no valid selection, whatever is shown stays as it is.
			if (!currentBattleGUID.IsValid)
			{
				return;
			}
			else if (currentBattleGUID != this.lastBattleGuid)
			{
				// Another battle was selected while the window is open. The window is hidden
				// instantly and shown again, so the new battle goes through the hide and show
				// handlers, which unbind and rebind.
				WindowsUtil.HideWindow(this, true);
				WindowsUtil.ShowWindow(this, false);
				return;
			}

			int index = Snapshots.NotificationBannerSnapshot.PresentationData.IndexOfBattleAftermath(this.lastBattleGuid);
			// The notification for this battle is not in the snapshot yet; a later refresh tries
			// again.
			if (index < 0)
			{
				return;
			}

			ref BattleAftermathInfo battleAftermathInfo = ref (Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[index] as Notification<BattleAftermathNotificationData>).Data.BattleAftermathInfo;
			if (this.SelectedBattleAftermathContenderEmpireIndex < 0)
			{
				// Bind found no notification earlier, so the binding it skipped is done now.
				this.SelectDefaultContender(ref battleAftermathInfo);
				this.battleStatus.Bind(this, ref battleAftermathInfo);
			}

			this.battleStatus.Refresh(ref battleAftermathInfo);
			this.breakdown.Refresh(ref battleAftermathInfo);
			// The contender data is passed by reference into the snapshot's array and is found
			// again on each refresh from the selected empire index.
			this.contender.Refresh(ref battleAftermathInfo, ref this.GetSelectedBattleContenderAftermathInfo(ref battleAftermathInfo));
		}

		private ref BattleContenderAftermathInfo GetSelectedBattleContenderAftermathInfo(ref BattleAftermathInfo battleAftermathInfo)
		{
			// Attackers are searched first, then defenders.
			int index = battleAftermathInfo.Attacker.IndexOfContender(this.SelectedBattleAftermathContenderEmpireIndex);
			if (index >= 0)
			{
				return ref battleAftermathInfo.Attacker.BattleContenderAftermathInfos[index];
			}
			else
			{
				index = battleAftermathInfo.Defender.IndexOfContender(this.SelectedBattleAftermathContenderEmpireIndex);
				return ref battleAftermathInfo.Defender.BattleContenderAftermathInfos[index];
			}
		}

		private void Bind(bool instant = false)
		{
			// The GUID is stored before the lookup, so Refresh treats the same selection as
			// already bound even when its notification is not found.
			this.lastBattleGuid = this.pinsSubset.SelectedBattleAftermathGuid;

			int index = Snapshots.NotificationBannerSnapshot.PresentationData.IndexOfBattleAftermath(this.lastBattleGuid);
			if (index < 0)
			{
				return;
			}

			ref BattleAftermathInfo battleAftermathInfo = ref (Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[index] as Notification<BattleAftermathNotificationData>).Data.BattleAftermathInfo;
			this.SelectDefaultContender(ref battleAftermathInfo, instant);

			this.battleStatus.Bind(this, ref battleAftermathInfo);
		}

		private void Unbind(bool instant = false)
		{
			this.UnselectCurrentContenderIfNecessary(instant);
			this.battleStatus.Unbind();
			this.lastBattleGuid = SimulationEntityGUID.Zero;
		}

		private void SelectDefaultContender(ref BattleAftermathInfo battleAftermathInfo, bool instant = false)
		{
			// For example, if the local empire fought as a defender, the attacker lookup returns a
			// negative index and the defender entry is selected. If the local empire did not
			// fight, the attackers' leader is shown.
			byte empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (battleAftermathInfo.IsContender(empireIndex))
			{
				int index = battleAftermathInfo.Attacker.IndexOfContender(empireIndex);
				if (index >= 0)
				{
					this.ChangeSelectedBattleAftermathContender(ref battleAftermathInfo, ref battleAftermathInfo.Attacker.BattleContenderAftermathInfos[index], instant);
				}
				else
				{
					index = battleAftermathInfo.Defender.IndexOfContender(empireIndex);
					this.ChangeSelectedBattleAftermathContender(ref battleAftermathInfo, ref battleAftermathInfo.Defender.BattleContenderAftermathInfos[index], instant);
				}
			}
			else
			{
				int index = battleAftermathInfo.Attacker.IndexOfContender(battleAftermathInfo.Attacker.LeaderEmpireIndex);
				this.ChangeSelectedBattleAftermathContender(ref battleAftermathInfo, ref battleAftermathInfo.Attacker.BattleContenderAftermathInfos[index], instant);
			}
		}

		private void ChangeSelectedBattleAftermathContender(ref BattleAftermathInfo battleAftermathInfo, ref BattleContenderAftermathInfo battleContenderAftermathInfo, bool instant = false)
		{
			// Reselecting the current empire does nothing, so the panel is not rebound or
			// replayed.
			if (this.SelectedBattleAftermathContenderEmpireIndex == battleContenderAftermathInfo.EmpireIndex)
			{
				return;
			}

			// The previous contender is hidden instantly before the new one is bound, so the two
			// never animate together.
			this.UnselectCurrentContenderIfNecessary(true);
			this.SelectedBattleAftermathContenderEmpireIndex = battleContenderAftermathInfo.EmpireIndex;
			this.contender.Bind(ref battleAftermathInfo, ref battleContenderAftermathInfo);
			this.contender.Show(instant);
			// Marks the window dirty so that the next Refresh redraws the panels for the new
			// contender.
			this.Dirtyfy();
		}

		private void UnselectCurrentContenderIfNecessary(bool instant = false)
		{
			if (this.SelectedBattleAftermathContenderEmpireIndex < 0)
			{
				return;
			}

			this.contender.Unbind();
			this.contender.Hide(instant);
			this.SelectedBattleAftermathContenderEmpireIndex = -1;
		}

		private void GodMode_Toggled(bool toggled)
		{
			this.Dirtyfy();
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			// Presentation data can change without new army info, so only a new ArmyInfo frame
			// triggers a refresh; e.g. several changes within frame 42 cause one refresh.
			int currentFrame = Snapshots.GameSnapshot.PresentationData.ArmyInfo.Frame;
			if (this.armyInfoFrame != currentFrame)
			{
				this.Dirtyfy();
				this.armyInfoFrame = currentFrame;
			}
		}

		private void BreakdownToggle_Switch(IUIToggle source, bool state)
		{
			this.breakdown.UpdateVisibility(state, false);
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			// Dismisses whichever battle is selected at click time.
			this.pinsSubset.DismissBattleAftermath(this.pinsSubset.SelectedBattleAftermathGuid);
		}

		#endregion
	}
}
