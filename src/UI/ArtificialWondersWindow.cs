/*
 * Game window that lists artificial wonders from the artificial wonders snapshot and lets the
 * player claim one. On presentation start it waits for the snapshot's first refresh, binds one
 * pooled item per wonder, sorts the items and subscribes Dirtyfy to snapshot changes. Refresh
 * matches items to wonders by definition name, hides discontinued wonders and updates the others.
 * Selecting an item expands the selection panel and shows the confirm button, whose state comes
 * from that wonder's failure flags. Confirming goes through a modal message, posts
 * OrderClaimArtificialWonder and hides the window when the order completes.
 */
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI;

using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
namespace Cyrotor.Mercury.UI
{
    public class ArtificialWondersWindow : GameWindow
    {
        /// <summary>
        /// A wonder whose failure flags include these is hidden in Refresh and is never used there
        /// as the selected wonder's failures.
        /// </summary>
        public const ArtificialWonderFailureFlags DiscardFlags = ArtificialWonderFailureFlags.Discontinued;

        [SerializeField]
        private UIScrollView wonderItemsScrollview;

        [SerializeField]
        private UITransform wonderItemsGroup;

        [SerializeField]
        private ArtificialWondersWindow_WonderItem wonderItemSample;

        /// <summary>
        /// The pool is given wonderItemsGroup and wonderItemSample in Load. BindAllItems takes
        /// items from it and UnbindAllItems returns them.
        /// </summary>
        private Helpers.Pool<ArtificialWondersWindow_WonderItem> wonderItemsPool;

        /// <summary>
        /// Active items in sorted order. Lookups go by definition name, not by snapshot index,
        /// because sorting can make the two orders differ.
        /// </summary>
        private List<ArtificialWondersWindow_WonderItem> currentWonderItems = new List<ArtificialWondersWindow_WonderItem>();

        [SerializeField]
        private ArtificialWondersWindow_Selection selection;

        [SerializeField]
        private Cyrotor.UI.Animations.Scene.UIAnimatorComponent expandAnimator;

        [SerializeField]
        private UIButton confirmButton;

        [SerializeField]
        private UILabel confirmButtonCostLabel;

        [SerializeField]
        private UITooltip confirmButtonTooltip;

        private TitleAndDescription confirmButtonTooltipTarget = new TitleAndDescription();

        [SerializeField]
        private UIButton closeButton;

        /// <summary>
        /// Built on the first confirm click and reused after that.
        /// </summary>
        private MessageModalWindow.Message? confirmMessage;

        #region Inputs

        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            // The base window handles the event first; only exit events it leaves unhandled close
            // this window.
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }

            if (inputEvent.IsExitEvent())
            {
                WindowsUtils.HideWindow(this);
                return true;
            }

            return false;
        }

        #endregion

        #region Presentation Behaviour

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            // Polls once per frame until the snapshot has been refreshed, so the reserve and bind
            // below read filled data.
            while (!Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot.HasBeenRefreshedSinceStarted)
            {
                yield return null;
            }

            ArtificialWonderInfo[] allArtificialWonders = Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo;

            // Sizes the pool to the wonder count before any item is taken from it.
            wonderItemsPool.ReserveItems(allArtificialWonders.Length);

            BindAllItems(Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo);

            Cyrotor.Mercury.Interop.ArtificialWondersSnapshot artificialWondersSnapshot = Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot;
            // Subscribed only after the first bind. OnPresentationShuttingDown removes the handler
            // before unbinding the items.
            artificialWondersSnapshot.PresentationDataChanged += Dirtyfy;
        }

        [Cyrotor.Mercury.Presentation.PresentationShortcut(Cyrotor.Mercury.Presentation.PresentationGameShortcut.ShortcutWonderScreen, "Presentation.Game.{0}")]
        private static void ShortcutWonderScreen()
        {
            ManagementBanner managementBanner = WindowsUtils.GetWindow<ManagementBanner>();
            ArtificialWondersWindow artificialWondersWindow = WindowsUtils.GetWindow<ArtificialWondersWindow>();

            // Toggles through the management banner instead of showing the window directly: it
            // passes true when the window is hidden and false when it is shown.
            managementBanner.UpdateArtificialWondersWindowVisibility(!artificialWondersWindow.Shown);
        }

        public override void OnPresentationShuttingDown()
        {
            Cyrotor.Mercury.Interop.ArtificialWondersSnapshot artificialWondersSnapshot = Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot;
            artificialWondersSnapshot.PresentationDataChanged -= Dirtyfy;

            UnbindAllItems();

            base.OnPresentationShuttingDown();
        }

        #endregion

        #region Load & Unload

        protected override void Load()
        {
            // The child controls are loaded before base.Load and before the pool, which receives
            // the group and sample.
            confirmButton.LoadIfNecessary();
            closeButton.LoadIfNecessary();
            wonderItemSample.LoadIfNecessary();
            wonderItemsGroup.LoadIfNecessary();

            base.Load();

            wonderItemsPool.Load(wonderItemsGroup, wonderItemSample, LoadItem, UnloadItem);

            confirmButton.LeftClick += ConfirmButton_LeftClick;
            closeButton.LeftClick += CloseButton_LeftClick;
        }

        protected override void Unload()
        {
            confirmButton.LeftClick -= ConfirmButton_LeftClick;
            closeButton.LeftClick -= CloseButton_LeftClick;

            wonderItemsPool.Unload();

            base.Unload();
        }

        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();
            confirmButtonTooltipTarget.Title = "%ArtificialWondersWindowConfirmButtonTitle";
            confirmButtonTooltipTarget.Description = "%ArtificialWondersWindowConfirmButtonDescription";
            // Bound once after load and unbound in PreUnload. Later, only its Failures are
            // updated, in RefreshConfirmButtonState.
            confirmButtonTooltip.Bind(TooltipUtils.TitleAndDescription, confirmButtonTooltipTarget);
        }

        protected override void PreUnload()
        {
            confirmButtonTooltip.Unbind();

            base.PreUnload();
        }

        #endregion

        #region Show & Hide

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // Each time the window opens, the vertical scroll is reset and the selection panel
            // collapsed, then item highlights are reapplied from the current selection.
            wonderItemsScrollview.ResetVertically(false);
            expandAnimator.ResetToBeginning();

            RefreshItemsState();

            Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.SetScreenDomain(TutorialDomain.ArtificialWondersWindow);
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.UnsetScreenDomain(TutorialDomain.ArtificialWondersWindow);
        }

        protected override void OnEndHide(bool instant)
        {
            base.OnEndHide(instant);

            // The selection is cleared with instant set, so once hidden the animator snaps back
            // instead of playing the collapse.
            UnselectArtificialWonder(true);
        }

        #endregion

        #region Refresh

        protected override void Refresh()
        {
            base.Refresh();

            // Stays 0, so every IndexOfItem search starts at the first item.
            int startingIndex = 0;

            ArtificialWonderFailureFlags selectedArtificialWonderFailures = ArtificialWonderFailureFlags.None;
            StaticString selectedDefinitionName = selection.DefinitionName;

            for (int artificialWonderIndex = 0, artificialWonderCount = Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo.Length; artificialWonderIndex < artificialWonderCount; artificialWonderIndex++)
            {
                ref ArtificialWonderInfo artificialWonderInfo = ref Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[artificialWonderIndex];
                // Items are sorted, so snapshot order and item order can differ; the match is made
                // by definition name.
                int index = IndexOfItem(artificialWonderInfo.Definition.Name, startingIndex);
                ArtificialWondersWindow_WonderItem currentWonderItem = currentWonderItems[index];
                // HasFlag on the single Discontinued flag, so a wonder that is discontinued and
                // fails for other reasons is hidden too.
                bool shouldDiscard = artificialWonderInfo.FailureFlags.HasFlag(DiscardFlags);

                currentWonderItem.UITransform.VisibleSelf = !shouldDiscard;

                if (!shouldDiscard)
                {
                    currentWonderItem.Refresh(ref artificialWonderInfo);

                    // Failure flags are taken only for the selected wonder, and only while it is
                    // visible.
                    if (selectedDefinitionName == artificialWonderInfo.Definition.Name)
                    {
                        selectedArtificialWonderFailures = artificialWonderInfo.FailureFlags;
                    }
                }
            }

            RefreshItemsState();
            RefreshConfirmButtonState(selectedArtificialWonderFailures);
        }

        #endregion

        #region Private Methods

        private void LoadItem(ArtificialWondersWindow_WonderItem item)
        {
            item.LoadIfNecessary();

            item.Switch += ArtificialWonderItem_Switch;
        }

        private void UnloadItem(ArtificialWondersWindow_WonderItem item)
        {
            item.Switch -= ArtificialWonderItem_Switch;
        }

        private void BindAllItems(ArtificialWonderInfo[] allArtificialWonders)
        {
            for (int artificialWonderIndex = 0, artificialWonderCount = allArtificialWonders.Length; artificialWonderIndex < artificialWonderCount; artificialWonderIndex++)
            {
                // Each element is read by ref from the snapshot's own array at the same index, not
                // from the parameter.
                ref ArtificialWonderInfo artificialWonderInfo = ref Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[artificialWonderIndex];
                ArtificialWondersWindow_WonderItem wonderItem = wonderItemsPool.GetOrCreateItem();

                wonderItem.Bind(ref artificialWonderInfo);

                currentWonderItems.Add(wonderItem);
            }

            // Sorting after every item is added sets both the list order and the sibling order.
            SortItems();
        }

        private void UnbindAllItems()
        {
            for (int itemIndex = currentWonderItems.Count, itemIndexBase = 0; itemIndexBase < itemIndex; itemIndexBase++)
            {
                ArtificialWondersWindow_WonderItem wonderItem = currentWonderItems[itemIndexBase];

                wonderItem.Unbind();

                wonderItemsPool.ReleaseItem(wonderItem);
            }

            currentWonderItems.Clear();
        }

        private void SortItems()
        {
            // Uses the items' default comparison. Sibling order then follows the sorted list; for
            // example, the item sorted first becomes sibling 0.
            currentWonderItems.Sort();

            for (int itemIndex = currentWonderItems.Count, itemIndexBase = 0; itemIndexBase < itemIndex; itemIndexBase++)
            {
                currentWonderItems[itemIndexBase].transform.SetSiblingIndex(itemIndexBase);
            }
        }

        private int IndexOfItem(StaticString wonderName, int startingIndex)
        {
            // Linear scan from startingIndex that skips null entries and returns -1 if no item has
            // the name.
            for (int itemIndex = currentWonderItems.Count, itemIndexBase = startingIndex; itemIndexBase < itemIndex; itemIndexBase++)
            {
                ArtificialWondersWindow_WonderItem wonderItem = currentWonderItems[itemIndexBase];

                if (wonderItem != null && wonderItem.Cache.DefinitionName == wonderName)
                {
                    return itemIndexBase;
                }
            }

            return -1;
        }

        /// <summary>
        /// Unbinds every item from startingIndex onward and returns it to the pool, first
        /// collapsing the selection if it belongs to one of them. It then trims the list; for
        /// example, startingIndex 3 with 5 items releases two and keeps three.
        /// </summary>
        private void ReleaseItems(int startingIndex)
        {
            int itemCount = currentWonderItems.Count;

            for (int itemIndex = startingIndex; itemIndex < itemCount; itemIndex++)
            {
                ArtificialWondersWindow_WonderItem wonderItem = currentWonderItems[itemIndex];

                if (wonderItem != null)
                {
                    if (selection.DefinitionName == wonderItem.Cache.DefinitionName)
                    {
                        UnselectArtificialWonder();
                    }

                    wonderItem.Unbind();

                    wonderItemsPool.ReleaseItem(wonderItem);
                }
            }

            currentWonderItems.RemoveRange(startingIndex, itemCount - startingIndex);
        }

        private void SelectArtificialWonder(StaticString definitionName)
        {
            ArtificialWonderFailureFlags failureFlags = ArtificialWonderFailureFlags.None;

            // Stops at the first entry with the name. The animation, panel bind and captured flags
            // apply only when an entry matches.
            for (int artificialWonderIndex = 0, artificialWonderCount = Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo.Length; artificialWonderIndex < artificialWonderCount; artificialWonderIndex++)
            {
                ref ArtificialWonderInfo artificialWonderInfo = ref Cyrotor.Mercury.Interop.Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[artificialWonderIndex];

                if (artificialWonderInfo.Definition.Name == definitionName)
                {
                    expandAnimator.IsReversed = false;
                    expandAnimator.Play();

                    selection.Bind(ref artificialWonderInfo);

                    failureFlags = artificialWonderInfo.FailureFlags;

                    break;
                }
            }

            // Highlights are refreshed after selection.Bind so they compare against the new
            // selected name.
            RefreshItemsState();

            confirmButton.UITransform.VisibleSelf = true;

            RefreshConfirmButtonState(failureFlags);
        }

        private void UnselectArtificialWonder(bool instant = false)
        {
            // With instant set, the panel snaps closed; otherwise the expand animation plays in
            // reverse.
            if (instant)
            {
                expandAnimator.ResetToBeginning();
            }
            else
            {
                expandAnimator.IsReversed = true;
                expandAnimator.Play();
            }

            selection.Unbind();
            RefreshItemsState();

            confirmButton.UITransform.VisibleSelf = false;
        }

        private void RefreshItemsState()
        {
            StaticString selectedDefinitionName = selection.DefinitionName;

            for (int itemIndex = currentWonderItems.Count, itemIndexBase = 0; itemIndexBase < itemIndex; itemIndexBase++)
            {
                ArtificialWondersWindow_WonderItem wonderItem = currentWonderItems[itemIndexBase];

                wonderItem.SetState(wonderItem.Cache.DefinitionName == selectedDefinitionName);
            }
        }

        private void RefreshConfirmButtonState(ArtificialWonderFailureFlags failureFlags)
        {
            // With nothing selected, the button is disabled and the cost label and tooltip
            // failures keep their previous values.
            if (StaticString.IsNullOrEmpty(selection.DefinitionName))
            {
                confirmButton.UITransform.InteractiveSelf = false;
                return;
            }

            // Any failure flag disables confirming, but the cost is still shown.
            confirmButton.UITransform.InteractiveSelf = failureFlags == ArtificialWonderFailureFlags.None;

            ref EmpireInfo localEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
            // The cost shown is the empire's WonderCulturalThreshold, not a per-wonder value. It
            // is marked unaffordable only when NotEnoughCulture is among the flags.
            string cost = Utils.FormatUtils.FormatCultureCost(localEmpireInfo.WonderCulturalThreshold, true);

            if (failureFlags.HasFlag(ArtificialWonderFailureFlags.NotEnoughCulture))
            {
                cost = Utils.FormatUtils.FormatAsUnaffordable(cost);
            }

            confirmButtonCostLabel.Text = cost;

            confirmButtonTooltipTarget.Failures = FailureUtils.GenerateFailures(failureFlags).Translate();
        }

        #endregion

        #region Event Handlers

        private void ArtificialWonderItem_Switch(StaticString definitionName, bool state)
        {
            // Items report their new toggle state; false collapses the selection with the
            // animation.
            if (state)
            {
                SelectArtificialWonder(definitionName);
            }
            else
            {
                UnselectArtificialWonder();
            }
        }

        private void ConfirmButton_LeftClick(IUIButton source)
        {
            if (!confirmMessage.HasValue)
            {
                confirmMessage = new MessageModalWindow.Message
                {
                    Title = "%ArtificialWondersWindowConfirmationMessageTitle",
                    Description = "%ArtificialWondersWindowConfirmationMessageDescription",
                    Buttons = new MessageBoxButton.Data[] {
                        new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
                        new MessageBoxButton.Data(MessageBox.Choice.Ok, OnConfirmClicked, false)
                        {
                            Title = "%ArtificialWondersWindowConfirmationMessageConfirmButtonTitle",
                            Description = "%ArtificialWondersWindowConfirmationMessageConfirmButtonDescription",
                            OnClick = OnConfirmClicked
                        }
                    }
                };
            }

            MessageModalWindow.ShowMessage(confirmMessage.Value);
        }

        private bool OnConfirmClicked()
        {
            // Posts the claim for the wonder selected when the button is clicked; the window hides
            // only once the order completes.
            SandboxManager.PostAndTrackOrder(new OrderClaimArtificialWonder { ArtificialWonderName = selection.DefinitionName }).UponCompletion(OrderClaimArtificialWonder_UponCompletion);
            return true;
        }

        private void OrderClaimArtificialWonder_UponCompletion()
        {
            WindowsUtils.HideWindow(this);
        }

        private void CloseButton_LeftClick(IUIButton source)
        {
            WindowsUtils.HideWindow(this);
        }

    
#endregion
}
}
