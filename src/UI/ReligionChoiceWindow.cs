/*
 * A window that lists religions, shows details of the selected one in a side panel, and posts a
 * change-religion order when confirmed. On show, RefreshReligions rebuilds the list from the
 * religion snapshots, reusing already bound items. It skips religions whose failure flags share a
 * bit with HidingFlags and sorts the rest by local followers. Toggling an item raises Switch into
 * Item_Switch, which binds or unbinds the selection panel and then resynchronizes every item's
 * toggle and the confirm button. The confirm button is enabled only when the selected religion has
 * no failure flags at all. List items and tenet items are recycled through pools.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;
using Diagnostics = Cyrotor.Diagnostics;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;

namespace Cyrotor.Mercury.UI {
	using static Cyrotor.Mercury.UI.Utils;

    public class ReligionChoiceWindow : GameWindow {

        /// <summary>
        /// A religion with any of these flag bits is left out of the list entirely; other flags
        /// still list it but keep confirm disabled.
        /// </summary>
        public static readonly ReligionFailureFlags HidingFlags = (ReligionFailureFlags)773;

        [SerializeField]
        private UITransform contentGroup;
        [SerializeField]
        private UITransform religionItemsGroup;
        [SerializeField]
        private ReligionChoiceWindow_ReligionItem religionItemSample;
        [SerializeField]
        private ReligionChoiceWindow_SelectionPanel selectionPanel;
        [SerializeField]
        private UIButton confirmButton;
        [SerializeField]
        private SquircleButton closeButton;

        private Pool<ReligionChoiceWindow_ReligionItem> religionItemsPool;
        private List<ReligionChoiceWindow_ReligionItem> currentReligionItems = new List<ReligionChoiceWindow_ReligionItem>();
        private StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// The base class gets the event first; an unhandled exit event hides this window and is
        /// consumed.
        /// </summary>
        public override bool CatchInputEvent(ref InputEvent inputEvent) {
            if (base.CatchInputEvent(ref inputEvent))
                return true;

            if (inputEvent.IsExitEvent()) {
                WindowsUtils.HideWindow(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// True as soon as one religion has no failure flags at all; the UI snapshot's flag array
        /// is indexed with the same religion index as ReligionInfo.
        /// </summary>
        internal static bool AnyPickableReligion() {
            int numberOfReligions = Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Length;
            for (int religionIndex = 0; religionIndex < numberOfReligions; ++religionIndex) {
                var religionFlags = Snapshots.ReligionUISnapshot.PresentationData.CanChangeReligionFailureFlagsByReligionIndex[religionIndex];
                if (religionFlags == ReligionFailureFlags.None)
                    return true;
            }
            return false;
        }

        // ----

        protected override void Load() {
            confirmButton.LoadIfNecessary();
            religionItemsGroup.LoadIfNecessary();
            base.Load();
            // The pool callbacks subscribe and unsubscribe each item's Switch event, so every
            // pooled item reports to Item_Switch.
            religionItemsPool.Load(religionItemsGroup, religionItemSample, LoadReligionItem, UnloadReligionItem);
            confirmButton.LeftClick += ConfirmButton_LeftClick;
            closeButton.LeftClick += CloseButton_LeftClick;
        }

        protected override void Unload() {
            closeButton.LeftClick -= CloseButton_LeftClick;
            confirmButton.LeftClick -= ConfirmButton_LeftClick;
            religionItemsPool.Unload();
            base.Unload();
        }

        protected override bool IsReadyForShowing() {
            // Showing waits until the religion UI snapshot has refreshed at least once.
            return Snapshots.ReligionUISnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void OnBeginShow(bool instant) {
            base.OnBeginShow(instant);
            UITransform.InteractiveSelf = true;
            // Items must be rebuilt before their toggle states and the confirm button are derived
            // from selectionPanel.ReligionIndex.
            RefreshReligions();
            RefreshReligionItemsState();
            RefreshConfirmButton();
            selectionPanel.UpdateVisibility(selectionPanel.ReligionIndex >= 0, instant);
            // The window takes its width from the content group here and again on every frame in
            // SpecificUpdate.
            UITransform.Width = contentGroup.Width;
            Presentation.Presentation.PresentationTutorialController.SetScreenDomain(TutorialDomain.Religion);
        }

        protected override void OnBeginHide(bool instant) {
            base.OnBeginHide(instant);
            UITransform.InteractiveSelf = false;
            Presentation.Presentation.PresentationTutorialController.UnsetScreenDomain(TutorialDomain.Religion);
            // Unbinding resets ReligionIndex to -1, so the next show starts with no selection.
            selectionPanel.Unbind(instant);
        }

        protected override void OnEndHide(bool instant) {
            base.OnEndHide(instant);
            // Forces the panel fully hidden once the window has finished hiding, whatever the hide
            // mode.
            selectionPanel.Hide(instant: true);
        }

        protected override void SpecificUpdate() {
            base.SpecificUpdate();
            UITransform.Width = contentGroup.Width;
        }

        /// <summary>
        /// Toggles the window: when it is shown, canShow is false and the window hides; otherwise
        /// it shows only if the banner button and religion change are both allowed.
        /// </summary>
        [PresentationShortcut(PresentationGameShortcut.ShortcutChangeReligionPanel)]
        private static void ShortcutChangeReligionPanel() {
            var religionWindow = WindowsUtils.GetWindow<ReligionChoiceWindow>();
            bool canShow = !religionWindow.Shown;

            if (canShow)
                canShow &= ControlBanner.CanShowReligionButton() && ControlBannerReligionPopup.CanChangeReligion();

            WindowsUtils.UpdateWindowVisibility(religionWindow, canShow);
        }

        // ----

        private void LoadReligionItem(ReligionChoiceWindow_ReligionItem item) {
            item.Switch += Item_Switch;
        }

        private void UnloadReligionItem(ReligionChoiceWindow_ReligionItem item) {
            item.Switch -= Item_Switch;
        }

        private void RefreshReligions() {
            // Walks every religion in snapshot order; index counts items placed so far, and those
            // sit at the front of currentReligionItems. Example: old list [A(r0), B(r2)], now r2
            // and r3 shown. For r2, B is found at 1, its slot nulled and B inserted at 0, giving
            // [B, A, null], index 1. For r3, the search from 1 skips A and the null, so a new C is
            // inserted at 1, giving [B, C, A, null], index 2. Release then frees A from index 2
            // onward.
            ref ArrayWithFrame<ReligionInfo> religionInfos = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo;
            int length = religionInfos.Length;

            int index = 0;
            for (int religionIndex = 0; religionIndex < length; ++religionIndex) {
                ref var religionInfo = ref religionInfos.Data[religionIndex];
                var religionFlags = Snapshots.ReligionUISnapshot.PresentationData.CanChangeReligionFailureFlagsByReligionIndex[religionIndex];
                bool shown = (religionFlags & HidingFlags) == ReligionFailureFlags.None;

                if (shown) {
                    ReligionChoiceWindow_ReligionItem item = null;
                    // The search starts at index because earlier slots already hold items placed
                    // in this pass.
                    int itemIndex = IndexOfReligionItem(religionIndex, index);
                    if (itemIndex >= 0) {
                        item = currentReligionItems[itemIndex];
                        currentReligionItems[itemIndex] = null;
                    } else {
                        item = religionItemsPool.GetOrCreateItem(false);
                    }
                    // Reused items are bound again so their cached follower count and labels are
                    // current.
                    item.Bind(ref religionInfo, religionIndex);

                    currentReligionItems.Insert(index, item);
                    ++index;
                }
            }

            ReleaseReligionItems(index);
            // Sorting happens after the release so only placed items remain; sibling order then
            // follows the sorted list.
            currentReligionItems.Sort(SortReligionItems);

            for (int i = 0; i < index; ++i)
                currentReligionItems[i].transform.SetSiblingIndex(i);
        }

        /// <summary>
        /// Confirm is enabled only for a selected religion with no failure flags; its tooltip adds
        /// the translated failures when any flag is set.
        /// </summary>
        private void RefreshConfirmButton() {
            bool enabled = false;
            int religionIndex = selectionPanel.ReligionIndex;
            if (religionIndex >= 0) {
                var religionFlags = Snapshots.ReligionUISnapshot.PresentationData.CanChangeReligionFailureFlagsByReligionIndex[religionIndex];
                enabled = religionFlags == ReligionFailureFlags.None;

                var tooltip = confirmButton.GetTooltip();
                if (tooltip != null) {
                    stringBuilder.AppendLine(Utils.TextUtils.Localize("%ReligionChoiceWindowConfirmButtonDescription", false));
                    if (religionFlags != ReligionFailureFlags.None) {
                        stringBuilder.AppendLine()
                            .Append(((IFailureWorker)Helpers.FailureUtils.GenerateFailures(religionFlags)).Translate(true));
                    }

                    tooltip.Message = stringBuilder.ToString();
                    // The builder is shared by the window, so it is emptied after each use.
                    stringBuilder.Clear();
                }
            }

            confirmButton.UITransform.InteractiveSelf = enabled;
            if (enabled) {
                // The tutorial tag is applied only when confirming is possible.
                confirmButton.Stamp.ClearTags();
                confirmButton.Stamp.AddTag(TutorialTags.ReligionChoiceAvailableTag);
            }

            Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow(false);
        }

        /// <summary>
        /// Skips null slots left by RefreshReligions and returns -1 when no item carries that
        /// religion index.
        /// </summary>
        private int IndexOfReligionItem(int religionIndex, int startIndex = 0) {
            int count = currentReligionItems.Count;
            for (int i = startIndex; i < count; ++i) {
                var item = currentReligionItems[i];
                if (item == null)
                    continue;
                if (item.ReligionIndex == religionIndex)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Unbinds and returns to the pool every non-null item from startIndex on, then truncates
        /// the list there.
        /// </summary>
        private void ReleaseReligionItems(int startIndex = 0) {
            int count = currentReligionItems.Count;
            for (int i = startIndex; i < count; ++i) {
                var item = currentReligionItems[i];
                if (item == null)
                    continue;

                item.Unbind();
                religionItemsPool.ReleaseItem(item);
            }

            currentReligionItems.RemoveRange(startIndex, count - startIndex);
        }

        /// <summary>
        /// Only the item matching the selection is switched on; with no selection (-1) every toggle
        /// is off.
        /// </summary>
        private void RefreshReligionItemsState() {
            int religionIndex = selectionPanel.ReligionIndex;

            int count = currentReligionItems.Count;
            for (int i = 0; i < count; ++i) {
                var item = currentReligionItems[i];
                item.SetState(item.ReligionIndex == religionIndex);
            }
        }

        /// <summary>
        /// A toggle switched on binds the panel to that religion; switched off, it unbinds it.
        /// Either way, the item states and the confirm button are then recomputed.
        /// </summary>
        private void Item_Switch(int religionIndex, bool state) {
            if (state)
                selectionPanel.Bind(ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[religionIndex], religionIndex, false);
            else
                selectionPanel.Unbind(false);

            RefreshReligionItemsState();
            RefreshConfirmButton();
        }

        private void ConfirmButton_LeftClick(IUIButton source) {
            int religionIndex = selectionPanel.ReligionIndex;
            // Confirm is only reachable with a selection, so a negative index is logged and
            // ignored.
            if (religionIndex < 0) {
                Diagnostics.LogError("Invalid ReligionIndex");
                return;
            }
            var ticket = SandboxManager.PostAndTrackOrder(new OrderChangeReligion() {
                ReligionIndex = religionIndex
            });
            // The window hides only when the posted order completes, not on click.
            ticket.UponCompletion(() => {
                WindowsUtils.HideWindow<ReligionChoiceWindow>();
            });

            Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref confirmButton.Stamp);
        }

        private void CloseButton_LeftClick(IUIButton source) {
            WindowsUtils.HideWindow(this);
        }

        /// <summary>
        /// The comparison is negated, so more local followers sort first (12 before 5); ties fall
        /// back to ascending religion index, which keeps the order stable.
        /// </summary>
        private static int SortReligionItems(ReligionChoiceWindow_ReligionItem lhs, ReligionChoiceWindow_ReligionItem rhs) {
            int count = -lhs.NumberOfFollowersInLocalEmpire.CompareTo(rhs.NumberOfFollowersInLocalEmpire);
            if (count == 0)
                count = lhs.ReligionIndex.CompareTo(rhs.ReligionIndex);
            return count;
        }

    }

    // ----

    public class ReligionChoiceWindow_ReligionItem : UIComponent {

        /// <summary>
        /// Raised with this item's bound religion index and the new toggle state.
        /// </summary>
        public event Action<int, bool> Switch;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel title;
        [SerializeField]
        private Cyrotor.UI.Renderers.UIImage holySiteImage;
        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel detailsLabel;
        [SerializeField]
        private UIToggle toggle;

        /// <summary>
        /// -1 while unbound.
        /// </summary>
        public int ReligionIndex { get; private set; } = -1;
        public int NumberOfFollowersInLocalEmpire { get; private set; }

        public void Bind(ref ReligionInfo religionInfo, int religionIndex) {
            ReligionIndex = religionIndex;
            // The follower count is cached at bind time; the sort reads this cached value, and
            // reused items are bound again on each refresh.
            NumberOfFollowersInLocalEmpire = Snapshots.ReligionUISnapshot.PresentationData.LocalEmpireFollowersCountPerReligion[religionIndex];

            title.Text = religionInfo.Name.ToString();
            UITexture image = GameUtils.Religion.FindImage(ref religionInfo);
            holySiteImage.Texture = image;
            holySiteImage.enabled = image != UITexture.None;

            // Fills a shared four-slot parameter table: tenet count, the tenet word with the count
            // as its float value, local followers, and local holy sites.
            var tableOfParams = TextUtils.LocalizationParametersByLength[4];
            tableOfParams[0] = new Framework.Localization.LocalizedStringParameter() {
                StringValue = religionInfo.NumberOfTenets.ToString(),
                Prefix = Helpers.TextUtils.VariableFormattingBeginTag,
                Suffix = Helpers.TextUtils.VariableFormattingEndTag
            };
            tableOfParams[1] = new Framework.Localization.LocalizedStringParameter() {
                StringValue = "%Tenet",
                FloatValue = religionInfo.NumberOfTenets
            };
            tableOfParams[2] = new Framework.Localization.LocalizedStringParameter() {
                FloatValue = (float)NumberOfFollowersInLocalEmpire,
                Prefix = Helpers.TextUtils.VariableFormattingBeginTag,
                Suffix = Helpers.TextUtils.VariableFormattingEndTag
            };
            // Stays 0 when the per-empire holy site array is null or shorter than the local empire
            // index.
            int holySiteCount = 0;
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            // The bound check keeps the index below the length, as the indexer requires.
            if (religionInfo.HolySiteCountPerMajorEmpireIndex != null && localEmpireIndex < religionInfo.HolySiteCountPerMajorEmpireIndex.Length) {
                holySiteCount = religionInfo.HolySiteCountPerMajorEmpireIndex[localEmpireIndex];
            }
            tableOfParams[3] = new Framework.Localization.LocalizedStringParameter() {
                FloatValue = (float)holySiteCount,
                Prefix = Helpers.TextUtils.VariableFormattingBeginTag,
                Suffix = Helpers.TextUtils.VariableFormattingEndTag
            };
            detailsLabel.Text = Utils.TextUtils.Localize("%ReligionChoiceWindowItemDetails", tableOfParams);

            // Items are hidden on Load and become visible only once bound.
            UITransform.VisibleSelf = true;
        }

        public void Unbind() {
            UITransform.VisibleSelf = false;
            // Resetting to -1 means this item no longer matches any selection in
            // RefreshReligionItemsState.
            ReligionIndex = -1;
        }

        public void SetState(bool value) {
            toggle.State = value;
        }

        protected override void Load() {
            toggle.LoadIfNecessary();
            base.Load();
            // Items start hidden until a Bind makes them visible.
            toggle.Switch += Toggle_Switch;
            UITransform.VisibleSelf = false;
        }

        protected override void Unload() {
            toggle.Switch -= Toggle_Switch;
            base.Unload();
        }

        /// <summary>
        /// Forwards the toggle change tagged with the bound religion index, then reports the
        /// interaction to the tutorial controller.
        /// </summary>
        private void Toggle_Switch(IUIToggle source, bool state) {
            Switch?.Invoke(ReligionIndex, state);
            Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
        }

    }

    // ----

    public class ReligionChoiceWindow_SelectionPanel : UIShowable {

        /// <summary>
        /// -1 when no religion is selected; the window reads this to derive item states and the
        /// confirm button.
        /// </summary>
        public int ReligionIndex { get; private set; } = -1;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel title;
        [SerializeField]
        private Cyrotor.UI.Renderers.UIImage holySiteImage;
        [SerializeField]
        private Cyrotor.UI.Renderers.UIImage leaderPicto;
        [SerializeField]
        private Cyrotor.UI.Renderers.UIImage leaderPictoStroke;
        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel leaderTitle;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel tenetsCountLabel;
        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel followersCountLabel;
        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel holySitesCountLabel;

        [SerializeField]
        private UITransform tenetItemsGroup;
        [SerializeField]
        private PrefabReference tenetItemPrefab;

        private Pool<ReligionTenetItem> tenetItemsPool;
        private List<ReligionTenetItem> currentTenetItems = new List<ReligionTenetItem>();

        /// <summary>
        /// Tenet items are cleared only when switching to a different religion; re-binding the same
        /// one keeps them and passes them to Refresh.
        /// </summary>
        public void Bind(ref ReligionInfo religionInfo, int religionIndex, bool instant) {
            if (ReligionIndex != -1 && ReligionIndex != religionIndex)
                ReligionTenetItem.Clear(ref tenetItemsPool, currentTenetItems);

            ReligionIndex = religionIndex;

            title.Text = religionInfo.Name.ToString();
            ref var devotionElementInternalList = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo;

            var picto = GameUtils.Religion.FindPicto(ref religionInfo);
            leaderPicto.Texture = picto;
            leaderPictoStroke.Texture = picto;
            leaderPicto.Color = GameUtils.Religion.FindColor(ref religionInfo, ref devotionElementInternalList, EmpireColor.UI);
            // A non-negative leader index shows the leader empire's name; otherwise a no-leader
            // title is shown.
            leaderTitle.Text = religionInfo.LeaderEmpireIndex >= 0
                ? Utils.TextUtils.Localize("%ControlBannerReligionPopupLeaderThemTitle", GameUtils.GetEmpireName(religionInfo.LeaderEmpireIndex, EmpireColor.UI, false, false), false)
                : Utils.TextUtils.Localize("%ControlBannerReligionPopupLeaderNoneTitle", false)
            ;
            UITexture image = GameUtils.Religion.FindImage(ref religionInfo);
            holySiteImage.Texture = image;
            holySiteImage.enabled = image != UITexture.None;

            // The two-slot table carries the tenet count and the tenet word keyed by that count.
            var tableOfParams = TextUtils.LocalizationParametersByLength[2];
            tableOfParams[0] = new Framework.Localization.LocalizedStringParameter() {
                StringValue = religionInfo.NumberOfTenets.ToString(),
                Prefix = Helpers.TextUtils.VariableFormattingBeginTag,
                Suffix = Helpers.TextUtils.VariableFormattingEndTag
            };
            tableOfParams[1] = new Framework.Localization.LocalizedStringParameter() {
                StringValue = "%Tenet",
                FloatValue = religionInfo.NumberOfTenets
            };
            tenetsCountLabel.Text = Utils.TextUtils.Localize("%ReligionChoiceWindowSelectionTenetsCount", tableOfParams);
            // These counts are religion-wide, whereas list items show local empire counts.
            followersCountLabel.Text = religionInfo.FollowerCount.ToString();
            holySitesCountLabel.Text = religionInfo.HolySiteCount.ToString();

            ReligionTenetItem.Refresh(ref religionInfo, ref tenetItemsPool, currentTenetItems);

            // Binding always shows the panel.
            base.Show(instant);
        }

        public void Unbind(bool instant) {
            // Only the index is reset and the panel hidden here; tenet items are cleared later, in
            // OnEndHide.
            ReligionIndex = -1;
            base.Hide(instant);
        }

        protected override void Load() {
            tenetItemsGroup.LoadIfNecessary();
            tenetItemPrefab.Load();
            base.Load();
            // The tenet pool is created from the loaded prefab under the tenet group.
            tenetItemsPool.Load(tenetItemsGroup, tenetItemPrefab);
        }

        protected override void Unload() {
            tenetItemsPool.Unload();
            base.Unload();
        }

        protected override void OnEndHide(bool instant) {
            base.OnEndHide(instant);
            // Tenet items are returned to the pool only after the hide has finished.
            ReligionTenetItem.Clear(ref tenetItemsPool, currentTenetItems);
        }

    }

}
