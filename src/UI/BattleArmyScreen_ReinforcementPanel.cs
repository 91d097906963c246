/*
 * Shows the reinforcement participants of the battle contender selected on the battle army screen
 * as a scrolling list of pooled item views, together with two toggles for auto-selecting deployed
 * units and auto-deploying. The owning screen drives the panel through IBattleArmyScreenPanel:
 * PostLoad stores the screen, binds the toggles and subscribes to events, and PreUnload releases
 * items and undoes each of those steps, so the two must stay paired. Each Refresh first copies the
 * valid reinforcements into a working list, then matches existing item views to it by participant
 * GUID, reusing matches, taking new items from the pool and returning leftovers. The auto-select
 * toggle writes a UI setting and the auto-deploy toggle posts a sandbox order, and both states are
 * read back on the next Refresh. When hiding ends, the panel releases every item and resets its
 * scroll position.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleArmyScreen_ReinforcementPanel : UIPanel, IBattleArmyScreenPanel, IReinforcementPanel
	{
		[SerializeField]
		private UITransform contentTransform;

		[SerializeField]
		private UITransform adviceLabel;

		[SerializeField]
		private UIScrollView scrollview;

		[SerializeField]
		private PrefabReference participantItemPrefab;

		[SerializeField]
		private UITransform participantItemsTable;

		[SerializeField]
		private BattleActionItem_ToggleWithSlider autoSelectToggle;

		[SerializeField]
		private BattleActionItem_ToggleWithSlider autoDeployToggle;

		private IUISettingsService uiSettingsService;

		private IBattleArmyScreen battleArmyScreen;

		/// <summary>
		/// Rebuilt by FillParticipantInfos on every Refresh and then read by
		/// RefreshParticipantItems; it is a field rather than a local, so one list instance serves
		/// every refresh.
		/// </summary>
		private ListOfStruct<ParticipantInfo> workingParticipantInfos = new ListOfStruct<ParticipantInfo>();

		/// <summary>
		/// Loaded in Load and unloaded in Unload; items leave it through GetOrCreateItem and come
		/// back through ReleaseItem.
		/// </summary>
		private Pool<BattleArmyScreen_ParticipantItem> participantItemsPool;

		/// <summary>
		/// Item views in participant order between refreshes; during RefreshParticipantItems it
		/// also holds null slots where matched items were claimed, and the trailing release removes
		/// them.
		/// </summary>
		private List<BattleArmyScreen_ParticipantItem> currentParticipantItems = new List<BattleArmyScreen_ParticipantItem>();

		bool IBattleArmyScreenPanel.Shown => base.Shown;

		UITransform IReinforcementPanel.ContentTransform => contentTransform;

		void IBattleArmyScreenPanel.Show(bool instant)
		{
			base.Show(instant);
		}

		void IBattleArmyScreenPanel.Hide(bool instant)
		{
			base.Hide(instant);
		}

		void IBattleArmyScreenPanel.UpdateVisibility(bool visibility, bool instant)
		{
			base.UpdateVisibility(visibility, instant);
		}

		void IBattleArmyScreenPanel.RefreshNow()
		{
			base.RefreshNow();
		}

		void IBattleArmyScreenPanel.PostLoad(IBattleArmyScreen battleArmyScreen)
		{
			this.battleArmyScreen = battleArmyScreen;
			// Reserves six item views in the pool ahead of the first refresh.
			participantItemsPool.ReserveItems(6);
			uiSettingsService = Services.GetService<IUISettingsService>();
			// Both toggles are bound with no failure flags and the shared default hiding flags;
			// their real state, visibility and failures are pushed later by
			// RefreshBattleContenderActionToggle.
			autoSelectToggle.Bind(UIBattleActionsType.SelectDeployedUnit, ActionItemTooltipAutoFill.All, UIBattleActionsFailureFlags.None, BattleActionsUtils.DefaultHidingFailureFlags);
			autoDeployToggle.Bind(UIBattleActionsType.AutoDeploy, ActionItemTooltipAutoFill.All, UIBattleActionsFailureFlags.None, BattleActionsUtils.DefaultHidingFailureFlags);
			autoSelectToggle.Switch += AutoSelectToggle_Switch;
			autoDeployToggle.Switch += AutoDeployToggle_Switch;
			// The event is static and its handler dereferences battleArmyScreen, so PreUnload must
			// remove it before that field is set to null.
			UITransform.GlobalPositionOrSizeChange += UITransform_GlobalPositionOrSizeChange;
		}

		void IBattleArmyScreenPanel.PreUnload()
		{
			// Items are released while battleArmyScreen is still set, before the rest of the
			// teardown.
			ReleaseParticipantItems();
			uiSettingsService = null;
			autoSelectToggle.Switch -= AutoSelectToggle_Switch;
			autoDeployToggle.Switch -= AutoDeployToggle_Switch;
			autoSelectToggle.Unbind();
			autoDeployToggle.Unbind();
			UITransform.GlobalPositionOrSizeChange -= UITransform_GlobalPositionOrSizeChange;
			this.battleArmyScreen = null;
		}

		void IBattleArmyScreenPanel.OnPresentationStarted()
		{
		}

		void IBattleArmyScreenPanel.OnPresentationShuttingDown()
		{
		}

		bool IBattleArmyScreenPanel.CatchNextInputEvent(ref Cyrotor.UI.InputEvent inputEvent)
		{
			// This panel never consumes input events.
			return false;
		}

		/// <summary>
		/// Releases every item (start index 0) and scrolls back to the top, so the panel starts
		/// empty the next time it is filled.
		/// </summary>
		public void Clear()
		{
			ReleaseParticipantItems();
			scrollview.ResetVertically();
		}

		protected override void OnEndHide(bool instant)
		{
			Clear();
			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();
			PresentationBattle presentationBattle = battleArmyScreen.BattleScreen.PresentationBattle;
			// The contender is taken by reference and passed on by reference to the fill and
			// toggle helpers.
			ref PresentationBattleContender presentationBattleContender = ref battleArmyScreen.BattleScreen.GetSelectedPresentationBattleContender();
			FillParticipantInfos(presentationBattle, ref presentationBattleContender);
			RefreshParticipantItems();
			// Passing !Shown makes the state change instant while the panel is hidden, so it does
			// not animate while off screen.
			RefreshBattleContenderActionToggle(autoSelectToggle, presentationBattle, ref presentationBattleContender, UIBattleActionsType.SelectDeployedUnit, uiSettingsService.SelectDeployedUnit, !base.Shown);
			// The auto-deploy state comes from the current empire info, not from the toggle
			// itself, so the displayed state reflects an order only after it is applied.
			RefreshBattleContenderActionToggle(autoDeployToggle, presentationBattle, ref presentationBattleContender, UIBattleActionsType.AutoDeploy, Utils.GameUtils.GetCurrentEmpireInfo().BattleAutoDeploy, !base.Shown);
			// The advice label is shown only when the selected contender belongs to the local
			// empire.
			adviceLabel.UITransform.VisibleSelf = (presentationBattleContender.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
		}

		protected override void Load()
		{
			base.Load();
			// Registers LoadParticipantItem and UnloadParticipantItem as the pool's per-item load
			// and unload hooks.
			participantItemsPool.Load(participantItemsTable, participantItemPrefab, LoadParticipantItem, UnloadParticipantItem);
		}

		protected override void Unload()
		{
			participantItemsPool.Unload();
			base.Unload();
		}

		/// <summary>
		/// A null Participants list yields an empty working list; null participants and those
		/// failing IsValidReinforcement for this battle are skipped.
		/// </summary>
		private void FillParticipantInfos(PresentationBattle presentationBattle, ref PresentationBattleContender presentationBattleContender)
		{
			workingParticipantInfos.Clear();
			int participantCount = presentationBattleContender.Participants?.Count ?? 0;
			for (int i = 0; i < participantCount; i++)
			{
				PresentationParticipant presentationParticipant = presentationBattleContender.Participants[i];
				if (!(presentationParticipant == null) && presentationParticipant.IsValidReinforcement(presentationBattle))
				{
					workingParticipantInfos.Add(ref presentationParticipant.ParticipantInfo);
				}
			}
		}

		/// <summary>
		/// Worked case: items [A,B,C] and new data [C,A]. C is found at 2 and nulled, then inserted
		/// at 0, giving [C,A,B,null]. A is found at 1 and nulled, then inserted at 1, giving
		/// [C,A,null,B,null]. The release from index 2 returns B to the pool and leaves [C,A].
		/// </summary>
		private void RefreshParticipantItems()
		{
			participantItemsTable.enabled = false;
			int participantCount = workingParticipantInfos?.Length ?? 0;
			int insertIndex = 0;
			for (int i = 0; i < participantCount; i++)
			{
				ref ParticipantInfo participantInfo = ref workingParticipantInfos.Data[i];
				BattleArmyScreen_ParticipantItem participantItem = null;
				// The search starts at insertIndex because slots below it already hold this pass's items;
				// a match found above is nulled out so it cannot be claimed twice or released.
				int existingItemIndex = IndexOfParticipantItem(participantInfo.ParticipantGUID, insertIndex);
				if (existingItemIndex >= 0)
				{
					participantItem = currentParticipantItems[existingItemIndex];
					currentParticipantItems[existingItemIndex] = null;
					participantItem.Refresh(ref participantInfo);
				}
				else
				{
					participantItem = participantItemsPool.GetOrCreateItem();
					// New items are bound to the battle GUID and the participant; reused items
					// only get Refresh with the new data.
					participantItem.Bind(battleArmyScreen.BattleScreen.PresentationBattle.BattleGuid, ref participantInfo);
				}
				// Insert at insertIndex pushes leftover items from the last refresh to the back; for
				// example three kept items and two dropped ones leave the dropped pair after index
				// 2, where ReleaseParticipantItems(3) frees them.
				currentParticipantItems.Insert(insertIndex++, participantItem);
			}
			ReleaseParticipantItems(insertIndex);
			// After the release the list holds exactly participantCount items in data order, so sibling order
			// matches the participant order.
			for (int k = 0; k < participantCount; k++)
			{
				currentParticipantItems[k].transform.SetSiblingIndex(k);
			}
			participantItemsTable.enabled = true;
		}

		/// <summary>
		/// Returns the index of the first non-null item at or after startIndex whose bound
		/// participant GUID matches, or -1; null slots left by claimed items are skipped.
		/// </summary>
		private int IndexOfParticipantItem(SimulationEntityGUID participantGUID, int startIndex = 0)
		{
			int itemCount = currentParticipantItems.Count;
			for (int i = startIndex; i < itemCount; i++)
			{
				BattleArmyScreen_ParticipantItem participantItem = currentParticipantItems[i];
				if (!(participantItem == null) && participantItem.GetParticipantInfo().ParticipantGUID == participantGUID)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Unbinds every non-null item from startIndex to the end and returns it to the pool, then
		/// removes those slots, including null placeholders; with startIndex equal to Count nothing
		/// changes.
		/// </summary>
		private void ReleaseParticipantItems(int startIndex = 0)
		{
			int itemCount = currentParticipantItems.Count;
			for (int i = startIndex; i < itemCount; i++)
			{
				currentParticipantItems[i]?.Unbind();
				if (currentParticipantItems[i] != null)
				{
					participantItemsPool.ReleaseItem(currentParticipantItems[i]);
				}
			}
			currentParticipantItems.RemoveRange(startIndex, itemCount - startIndex);
		}

		/// <summary>
		/// Failure flags are recomputed from None on each call; if UpdateVisibility returns false,
		/// the state, interactivity and failures are left untouched, and the toggle is interactive
		/// only when no failure flag is set.
		/// </summary>
		private void RefreshBattleContenderActionToggle(BattleActionItem_ToggleWithSlider battleActionToggleWithSlider, PresentationBattle presentationBattle, ref PresentationBattleContender presentationBattleContender, UIBattleActionsType uiBattleActionsType, bool state, bool instant = false)
		{
			UIBattleActionsFailureFlags outFlags = UIBattleActionsFailureFlags.None;
			BattleActionsUtils.FillBattleContenderActionFailureFlags(presentationBattle, ref presentationBattleContender, uiBattleActionsType, ref outFlags);
			if (battleActionToggleWithSlider.UpdateVisibility(outFlags))
			{
				battleActionToggleWithSlider.SetState(state, instant);
				battleActionToggleWithSlider.SetInteractive(outFlags == UIBattleActionsFailureFlags.None);
				battleActionToggleWithSlider.SetFailures(outFlags);
			}
		}

		/// <summary>
		/// Pool hook for each created item: it starts hidden, gets the screen and this panel, and
		/// anchors its tooltip to the mouse cursor.
		/// </summary>
		private void LoadParticipantItem(BattleArmyScreen_ParticipantItem item)
		{
			item.UITransform.VisibleSelf = false;
			item.PostLoad(battleArmyScreen, this);
			item.SetTooltipAnchor(item.UITransform, UITooltipAnchorMode.MouseCursor);
		}

		/// <summary>
		/// Pool hook that undoes LoadParticipantItem's PostLoad and clears the tooltip anchor.
		/// </summary>
		private void UnloadParticipantItem(BattleArmyScreen_ParticipantItem item)
		{
			item.PreUnload();
			item.SetTooltipAnchor(item.UITransform, UITooltipAnchorMode.None);
		}

		/// <summary>
		/// Runs on any global position or size change, because the event is static. The scroll view
		/// may grow only to the screen's maximum height minus its own top offset inside the screen;
		/// for example, MaximumHeight 800, scroll view y 520 and screen y 400 give 800 - 120 = 680.
		/// </summary>
		private void UITransform_GlobalPositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			scrollview.MaxHeight = battleArmyScreen.MaximumHeight - (scrollview.UITransform.GlobalRect.y - battleArmyScreen.UITransform.GlobalRect.y);
		}

		private void AutoSelectToggle_Switch(bool state)
		{
			// Refresh reads this setting back into the toggle.
			uiSettingsService.SelectDeployedUnit = state;
		}

		private void AutoDeployToggle_Switch(bool state)
		{
			// The order is posted for the local empire in this battle; the toggle shows the result
			// only when Refresh reads BattleAutoDeploy again.
			SandboxManager.PostOrder(new OrderBattleSetAutoDeploy(battleArmyScreen.BattleScreen.PresentationBattle.BattleGuid, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex, state));
		}
	}
}
