/*
 * Lets the player pick one first-tier tenet and found a first religion with it. When presentation
 * starts, the window fills its tenet table from the religion snapshot. It reuses item children
 * already in the table, clones the sample for the rest, and wires each bound item's Switch event
 * to the selection logic. On show it checks that the scenario allows religion creation and that
 * items exist, sizes the scroll view to the tallest item and selects a default tenet. The choose
 * button posts the creation order with the current choice, and presentation shutdown detaches and
 * unbinds the items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.Text.Tags;
using Cyrotor.Graphics.UI.Mesh;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Steamworks;
using Cyrotor.UI;
using Cyrotor.UI.Event;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mesh;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    using Presentation = Cyrotor.Mercury.Presentation.Presentation;
    public class CreateReligionWindow : IntrusiveWindow
    {
        /// <summary>
        /// Template cloned under the table whenever fewer item children exist than first-tier
        /// tenets.
        /// </summary>
        [SerializeField]
        private CreateReligionWindow_TenetItem tenetItemSample;

        [SerializeField]
        private UIScrollView tenetItemsScrollView;

        [SerializeField]
        private UITransform tenetItemsTable;

        [SerializeField]
        private UIButton chooseButton;

        [SerializeField]
        private UIButton reduceButton;


        /// <summary>
        /// Items bound by the last OnPresentationStarted, in tenet order; null before that, which
        /// the loops below treat as zero items.
        /// </summary>
        private CreateReligionWindow_TenetItem[] allTenetItems;
        /// <summary>
        /// Definition name of the selected tenet, sent with the creation order. Only SelectTenet
        /// writes it, so a choice made before a hide is still there when the window is shown again.
        /// </summary>
        private StaticString choiceTenetDefinitionName = StaticString.Empty;


        /// <inheritdoc/>
        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            // The base class sees the event first; only events it leaves unhandled reach the exit
            // check.
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }

            // An exit input closes the window and is consumed so nothing further reacts to it.
            if (inputEvent.IsExitEvent())
            {
                RequestClosure();
                return true;
            }

            return false;
        }

        /// <inheritdoc/>
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            List<CreateReligionWindow_TenetItem> allTenetItemsToBe = new List<CreateReligionWindow_TenetItem>();
            tenetItemsTable.GetComponentsInChildren<CreateReligionWindow_TenetItem>(allTenetItemsToBe);
            int allTenetItemsToBeCount = allTenetItemsToBe?.Count ?? 0;

            int allTenetItemsCount = 0;
            var allTenets = Snapshots.ReligionSnapshot.PresentationData.TenetInfo;
            int allTenetsCount = allTenets.Length;
            // Walks every TenetInfo but binds only tier 0 entries, so allTenetItemsCount counts
            // bound items and is also the next slot to fill. Example: tiers [0, 1, 0] with one
            // child already in the table bind that child to index 0, skip index 1, clone the
            // sample for index 2, and end with two items.
            for (int index = 0; index < allTenetsCount; index++)
            {
                // For now, skip this TenetInfo if it is not the first Tier.
                if (allTenets[index].TierIndex != 0)
                {
                    continue;
                }

                CreateReligionWindow_TenetItem item = null;
                if (allTenetItemsCount < allTenetItemsToBeCount)
                {
                    item = allTenetItemsToBe[allTenetItemsCount];
                }
                else
                {
                    Transform newChild = tenetItemsTable.InstantiateChild(tenetItemSample.transform);
                    item = newChild.GetComponent<CreateReligionWindow_TenetItem>();
                    allTenetItemsToBe.Add(item);
                }
                allTenetItemsCount++;

                // The item receives the index into the full TenetInfo array, not its position
                // among the bound items.
                item.Bind(index);
                item.Switch += this.TenetItem_Switch;
            }

            // Trims to the bound items; any extra children found in the table beyond that count
            // stay out of the array and are neither bound nor subscribed.
            allTenetItems = allTenetItemsToBe.GetRange(0, allTenetItemsCount).ToArray();
        }

        /// <inheritdoc/>
        public override void OnPresentationShuttingDown()
        {
            // Mirrors OnPresentationStarted: every tracked item loses the Switch handler added
            // there and has its tenet name cleared.
            int allTenetItemsCount = allTenetItems?.Length ?? 0;
            for (int index = 0; index < allTenetItemsCount; index++)
            {
                CreateReligionWindow_TenetItem item = allTenetItems[index];
                item.Switch -= this.TenetItem_Switch;
                item.Unbind();
            }

            base.OnPresentationShuttingDown();
        }

        /// <inheritdoc/>
        protected override void Load()
        {
            // The buttons are loaded before the base load and their click handlers attached only
            // afterwards; Unload detaches the handlers before calling the base.
            chooseButton.LoadIfNecessary();
            reduceButton.LoadIfNecessary();

            base.Load();

            this.chooseButton.LeftClick += this.ChooseButton_LeftClick;
            this.reduceButton.LeftClick += this.ReduceButton_LeftClick;
        }

        /// <inheritdoc/>
        protected override void Unload()
        {
            this.chooseButton.LeftClick -= this.ChooseButton_LeftClick;
            this.reduceButton.LeftClick -= this.ReduceButton_LeftClick;

            base.Unload();
        }

        /// <inheritdoc/>
        protected override void Bind(ref IntrusiveData data)
        { }

        /// <inheritdoc/>
        protected override void Unbind()
        { }

        /// <inheritdoc/>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // Either failed check logs an error and closes at once, skipping sizing, default
            // selection and the tutorial domain.
            if (!ScenarioUtils.IsReligionCreationEnabled)
            {
                Diagnostics.LogError($"Trying to show the CreateReligionWindow, but the 'religion creation' feature is disabled by the current scenario.");
                RequestClosure();
                return;
            }

            if (this.allTenetItems == null || this.allTenetItems.Length == 0)
            {
                Diagnostics.LogError($"No tenet to be chosen to create a Religion.");
                RequestClosure();
                return;
            }

            AdjustHeight();

            // Falls back to the first item only when nothing is chosen yet, so an earlier choice
            // survives reopening.
            if (StaticString.IsNullOrEmpty(this.choiceTenetDefinitionName))
            {
                SelectTenet(this.allTenetItems[0].TenetDefinitionName);
            }

            // Paired with the unset in OnBeginHide, so the tutorial domain is active only while
            // the window is showing.
            Presentation.PresentationTutorialController.SetScreenDomain(TutorialDomain.CreateReligionWindow);
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            Presentation.PresentationTutorialController.UnsetScreenDomain(TutorialDomain.CreateReligionWindow);
        }

        /// <summary>
        /// Sets the scroll view height to the tallest item so any tenet fits. Example: item heights
        /// 80, 120 and 95 give 120; no items give 0.
        /// </summary>
        private void AdjustHeight()
        {
            float maxHeight = 0f;
            int allTenetItemsCount = this.allTenetItems?.Length ?? 0;
            for (int index = 0; index < allTenetItemsCount; index++)
            {
                float currentHeight = this.allTenetItems[index].ComputeHeight();
                maxHeight = Mathf.Max(maxHeight, currentHeight);
            }

            this.tenetItemsScrollView.UITransform.Height = maxHeight;
        }

        /// <summary>
        /// Marks every item whose name matches as selected and clears the rest, then stores the
        /// name. When nothing matches, it recurses with the first item's name, which matches that
        /// item, so the stored choice ends up as the first tenet before the error names the
        /// rejected one. The fallback needs at least one item.
        /// </summary>
        private void SelectTenet(StaticString tenetDefinitionName)
        {
            bool found = false;
            int allTenetItemsCount = this.allTenetItems?.Length ?? 0;
            for (int index = 0; index < allTenetItemsCount; index++)
            {
                bool currentState = this.allTenetItems[index].TenetDefinitionName == tenetDefinitionName;
                this.allTenetItems[index].State = currentState;
                found |= currentState;
            }

            this.choiceTenetDefinitionName = tenetDefinitionName;

            if (!found)
            {
                // Try to find a valid tenet to be selected by default instead.
                SelectTenet(this.allTenetItems[0].TenetDefinitionName);
                Diagnostics.LogError($"Tenet choice '{tenetDefinitionName}' is invalid");
            }
        }

        /// <summary>
        /// Raised by an item's toggle; because selection goes by name, switching off the already
        /// chosen item marks it selected again.
        /// </summary>
        private void TenetItem_Switch(StaticString definitionName)
        {
            SelectTenet(definitionName);
        }

        private void ChooseButton_LeftClick(IUIButton source)
        {
            // The order carries only the chosen tenet name; the tutorial is then told the window
            // was validated, and the window closes.
            SandboxManager.PostOrder(new OrderCreateFirstReligion()
            { 
                TenetName = this.choiceTenetDefinitionName
            });

            Presentation.PresentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.Religion_TutorialPopup_CreateReligionWindow_Valided, SimulationEntityGUID.Zero);
            RequestClosure();
        }

        /// <summary>
        /// Closes without posting any order; the stored choice is kept for the next show.
        /// </summary>
        private void ReduceButton_LeftClick(IUIButton source)
        {
            RequestClosure();
        }
    }
}
