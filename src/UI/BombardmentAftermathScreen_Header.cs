/*
 * Fills the header strip of the bombardment aftermath screen. The strip holds an aftermath
 * counter, a title, a context sentence, empire badges with gradients on the left and right,
 * previous/next target buttons, and a row of empire blips with a position label. All data is read
 * through the screen interface stored by PostLoad, so PostLoad must precede Bind and Refresh, and
 * PreUnload drops that reference again. Load sets up the blip pool that PostLoad pre-fills.
 * Refresh reuses blips already bound to an empire, draws new ones from the pool and returns
 * leftovers. Button clicks and blip switches go back to the screen as target-selection calls.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class BombardmentAftermathScreen_Header : UIComponent
    {
    #region Inspector

        [SerializeField] private UILabel numberOfAftermathsLabel;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel contextLabel;
        /// <summary>
        /// Left badge, bound in Bind from the screen's striker aftermath entry and released in
        /// Unbind.
        /// </summary>
        [SerializeField] private BombardmentAftermathScreen_EmpireMacaroon leftEmpireMacaroon;
        [SerializeField] private UISquircleImage leftEmpireBackground;
        /// <summary>
        /// Right badge, rebound on every Refresh to whichever target entry the screen currently
        /// exposes.
        /// </summary>
        [SerializeField] private BombardmentAftermathScreen_EmpireMacaroon righEmpireMacaroon;
        [SerializeField] private UISquircleImage rightEmpireBackground;
        [Header("Target")]
        [SerializeField] private BombardmentAftermathScreen_Button previousTargetButton;
        [SerializeField] private BombardmentAftermathScreen_Button nextTargetButton;
        [SerializeField] private UILabel currentTargetLabel;
        /// <summary>
        /// Parent transform that pooled blips are created under; Load passes it to the pool.
        /// </summary>
        [SerializeField] private UITransform empireBlipItemsGroup;
        /// <summary>
        /// Template blip the pool uses for new items; it is loaded in Load before the pool receives
        /// it.
        /// </summary>
        [SerializeField] private BombardmentAftermathScreen_EmpireBlip empireBlipItemSample;

    #endregion

    #region Fields

        /// <summary>
        /// Set in PostLoad and cleared in PreUnload; Bind, Refresh and the click callbacks all
        /// dereference it.
        /// </summary>
        private IBombardmentAftermathScreen bombardmentAftermathScreen;
        /// <summary>
        /// Blips currently displayed, in display order. During RefreshTargets a reused blip's old
        /// slot is set to null so later searches cannot match it twice.
        /// </summary>
        private System.Collections.Generic.List<BombardmentAftermathScreen_EmpireBlip> currentEmpireBlipItems = new System.Collections.Generic.List<BombardmentAftermathScreen_EmpireBlip>();

        /// <summary>
        /// Recycles blip widgets between refreshes; the load and unload hooks are registered in
        /// Load.
        /// </summary>
        private Pool<BombardmentAftermathScreen_EmpireBlip> empireBlipItemsPool;

    #endregion

    #region Methods

        /// <summary>
        /// Stores the screen, binds both buttons to their control entries, hooks their clicks, and
        /// reserves ten blips in the pool set up by Load.
        /// </summary>
        public void PostLoad(IBombardmentAftermathScreen bombardmentAftermathScreen)
        {
            this.bombardmentAftermathScreen = bombardmentAftermathScreen;

            previousTargetButton.Bind(BombardmentAftermathScreen_Controls.PreviousTargetButton);
            previousTargetButton.LeftClick += PreviousTargetButton_LeftClick;

            nextTargetButton.Bind(BombardmentAftermathScreen_Controls.NextTargetButton);
            nextTargetButton.LeftClick += NextTargetButton_LeftClick;

            empireBlipItemsPool.ReserveItems(10);
        }

        /// <summary>
        /// Mirrors PostLoad in reverse: drops the screen, unbinds and unhooks both buttons, and
        /// returns every displayed blip to the pool.
        /// </summary>
        public void PreUnload()
        {
            this.bombardmentAftermathScreen = null;

            previousTargetButton.Unbind();
            previousTargetButton.LeftClick -= PreviousTargetButton_LeftClick;
            nextTargetButton.Unbind();
            nextTargetButton.LeftClick -= NextTargetButton_LeftClick;

            ReleaseEmpireBlipItems();
        }

        /// <summary>
        /// Binds the left badge and gradient to the entry the screen exposes as its striker
        /// aftermath info. Hiding applies only when the aftermath is stealthy and that entry's
        /// empire differs from the local empire. For example, with IsStealthy true and entry and
        /// local empire both 2, the badge is shown openly.
        /// </summary>
        public void Bind(ref BombardmentAftermathInfo bombardmentAftermathInfo)
        {
            // Taken by ref, so the struct is read in place instead of being copied.
            ref BombardmentAftermathEmpireInfo targetBombardmentAftermathEmpireInfo = ref bombardmentAftermathScreen.StrikerBombardmentAftermathEmpireInfo;

            bool isTargetEmpireStealth = bombardmentAftermathInfo.IsStealthy
                && targetBombardmentAftermathEmpireInfo.TargetEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            leftEmpireMacaroon.Bind(
                targetBombardmentAftermathEmpireInfo.TargetEmpireIndex,
                targetBombardmentAftermathEmpireInfo.GetFirstCollectionArmyFlags(),
                isTargetEmpireStealth);

            GameUtils.FillEmpireGradient(
                targetBombardmentAftermathEmpireInfo.TargetEmpireIndex,
                leftEmpireBackground.Gradient,
                isTargetEmpireStealth);
        }

        /// <summary>
        /// Releases both badges; blips stay displayed until the next RefreshTargets or PreUnload.
        /// </summary>
        public void Unbind()
        {
            leftEmpireMacaroon.Unbind();
            righEmpireMacaroon.Unbind();
        }

        /// <summary>
        /// Redraws the whole header. The counter is one-based: SelectedAftermathIndex 0 with three
        /// aftermaths passes 1 and 3 to the format. The target buttons are refreshed before the
        /// blips, and the right side is refreshed last.
        /// </summary>
        public void Refresh(ref BombardmentAftermathInfo bombardmentAftermathInfo)
        {
            numberOfAftermathsLabel.Text = TextUtils.Localize(
                "%BombardmentAftermathPinStackFormat",
                bombardmentAftermathScreen.SelectedAftermathIndex + 1,
                bombardmentAftermathScreen.NumberOfAftermaths);

            ref BombardmentAftermathEmpireInfo currentTargetAftermathEmpireInfo = ref bombardmentAftermathScreen.TargetBombardmentAftermathEmpireInfo;

            RefreshTitleAndContextLabel(ref bombardmentAftermathInfo, ref currentTargetAftermathEmpireInfo);
            RefreshButton(previousTargetButton, -1);
            RefreshButton(nextTargetButton, 1);
            RefreshTargets(ref bombardmentAftermathInfo);
            RefreshRightSide(ref currentTargetAftermathEmpireInfo);
        }

    #endregion

    #region Internals

        /// <summary>
        /// The group and sample are loaded before base.Load and before the pool receives them as
        /// parent and template.
        /// </summary>
        protected override void Load()
        {
            empireBlipItemsGroup.LoadIfNecessary();
            empireBlipItemSample.LoadIfNecessary();
            base.Load();

            empireBlipItemsPool.Load(empireBlipItemsGroup, empireBlipItemSample, LoadEmpireBlipItem, UnloadEmpireBlipItem);
        }

        /// <summary>
        /// The pool is unloaded before the base component, while its parent is still loaded.
        /// </summary>
        protected override void Unload()
        {
            empireBlipItemsPool.Unload();
            base.Unload();
        }

        /// <summary>
        /// Builds the title from the bombardment type's UI mapper. A missing mapper yields error
        /// text naming the enum value. The context sentence uses one of three formats chosen by who
        /// struck and whether that striker is hidden.
        /// </summary>
        private void RefreshTitleAndContextLabel(ref BombardmentAftermathInfo bombardmentAftermathInfo, ref BombardmentAftermathEmpireInfo currentTargetAftermathEmpireInfo)
        {
            string localizedBombardmentTypename = bombardmentAftermathInfo.BombardmentType.GetEnumUIMapper()?.Title ?? TextUtils.ErrorText($"Missing UIMapper for {bombardmentAftermathInfo.BombardmentType.GetType().Name} value :'{bombardmentAftermathInfo.BombardmentType}'.");

            titleLabel.Text = TextUtils.Localize("%BombardmentAftermathScreenHeaderTitle", localizedBombardmentTypename, false);

            // Here stealth concerns the striker. It is hidden only when the aftermath is stealthy
            // and the striker is not the local empire.
            bool isTargetEmpireStealth = bombardmentAftermathInfo.IsStealthy && bombardmentAftermathInfo.StrikerEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            string localizedTargetEmpireName = GameUtils.GetEmpireName(bombardmentAftermathInfo.StrikerEmpireIndex, isConsideringEmpireColor: false, isStealth: isTargetEmpireStealth);
            string targetEntityTypename = bombardmentAftermathInfo.StrikerEntityNameInfo.ToString();

            // The current target's name is always resolved with stealth off, so it is shown in
            // every format.
            string realCurrentTargetEmpireName = GameUtils.GetEmpireName(currentTargetAftermathEmpireInfo.TargetEmpireIndex, isConsideringEmpireColor: false, isStealth: false);

            // When the local empire struck, the sentence names its own striking entity. The
            // stealth format omits the entity name and uses the striker name resolved with stealth
            // on. The last format includes both the striker and its entity.
            if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == bombardmentAftermathInfo.StrikerEmpireIndex)
            { contextLabel.Text = TextUtils.Localize("%BombardmentAftermathScreenYourBombardmentFormat", targetEntityTypename, localizedBombardmentTypename, realCurrentTargetEmpireName, false, false, false); }
            else if (isTargetEmpireStealth)
            { contextLabel.Text = TextUtils.Localize("%BombardmentAftermathScreenTheirStealthBombardmentFormat", localizedTargetEmpireName, localizedBombardmentTypename, realCurrentTargetEmpireName, false, false, false); }
            else
            { contextLabel.Text = TextUtils.Localize("%BombardmentAftermathScreenTheirBombardmentFormat", localizedTargetEmpireName, targetEntityTypename, localizedBombardmentTypename, realCurrentTargetEmpireName, false, false, false, false); }
        }

        /// <summary>
        /// Unbinds only when the badge belongs to another empire, then binds again with anonymity
        /// off. The right side therefore always shows the target's real identity.
        /// </summary>
        private void RefreshRightSide(ref BombardmentAftermathEmpireInfo currentTargetAftermathEmpireInfo)
        {
            if (righEmpireMacaroon.IsBoundTo(currentTargetAftermathEmpireInfo.TargetEmpireIndex) == false)
            { righEmpireMacaroon.Unbind(); }
            righEmpireMacaroon.Bind(currentTargetAftermathEmpireInfo.TargetEmpireIndex, currentTargetAftermathEmpireInfo.GetFirstCollectionArmyFlags(), isAnonymous: false);

            GameUtils.FillEmpireGradient(
                currentTargetAftermathEmpireInfo.TargetEmpireIndex,
                rightEmpireBackground.Gradient,
                isAnonymous: false);
        }

        /// <summary>
        /// A negative index from the screen means no target exists in that direction. Moving
        /// forward then flags ReachedEnd and moving back flags ReachedStart. Otherwise zero is
        /// passed, which clears earlier flags. For example, delta -1 at the first target returns -1
        /// and sets ReachedStart.
        /// </summary>
        private void RefreshButton(BombardmentAftermathScreen_Button button, int delta)
        {
            UIFailureFlags failures = 0L;
            if (bombardmentAftermathScreen.GetNextTargetAftermathIndex(delta) < 0)
            {
                failures |= delta > 0
                    ? UIFailureFlags.ReachedEnd
                    : UIFailureFlags.ReachedStart;
            }

            button.SetFailures(failures);
        }

        /// <summary>
        /// Walks the per-empire entries and gives each counted target a blip at its display
        /// position. Existing blips are reused and others come from the pool; everything past the
        /// last target is released.
        /// </summary>
        private void RefreshTargets(ref BombardmentAftermathInfo bombardmentAftermathInfo)
        {
            int numberOfTargets = 0;

            for (int index = 0; index < bombardmentAftermathInfo.AftermathPerEmpireCount; index++)
            {
                ref BombardmentAftermathEmpireInfo aftermathPerEmpire = ref bombardmentAftermathInfo.AftermathPerEmpire[index];

                // With more than one entry, the striker's own entry is skipped. A single entry is
                // kept even when it belongs to the striker.
                if (bombardmentAftermathInfo.AftermathPerEmpireCount > 1 && aftermathPerEmpire.TargetEmpireIndex == bombardmentAftermathInfo.StrikerEmpireIndex)
                    continue;

                numberOfTargets++;

                BombardmentAftermathScreen_EmpireBlip empireBlipItem = null;
                // Searching from the current display slot skips blips already placed in this pass.
                // Trace: [A,B] with targets [B,C] finds B at 1, leaving [A,null], then inserts B
                // at 0, giving [B,A,null]. C finds no match from slot 1 and is inserted new,
                // giving [B,C,A,null]. Releasing from 2 leaves [B,C].
                int indexOfTargetEmpireItem = IndexOfEmpireBlipItem(aftermathPerEmpire.TargetEmpireIndex, numberOfTargets - 1);

                // Existing item
                if (indexOfTargetEmpireItem >= 0)
                {
                    empireBlipItem = currentEmpireBlipItems[indexOfTargetEmpireItem];
                    currentEmpireBlipItems[indexOfTargetEmpireItem] = null;

                    // A reused blip is already bound to this empire, so only its selected state is
                    // updated.
                    empireBlipItem.SetState(empireBlipItem.IsBoundTo(bombardmentAftermathScreen.TargetBombardmentAftermathEmpireInfo.TargetEmpireIndex));
                }
                // New item
                else
                {
                    empireBlipItem = empireBlipItemsPool.GetOrCreateItem(false);

                    empireBlipItem.Bind(aftermathPerEmpire.TargetEmpireIndex);
                    empireBlipItem.SetState(empireBlipItem.IsBoundTo(bombardmentAftermathScreen.TargetBombardmentAftermathEmpireInfo.TargetEmpireIndex));
                    // Pool items are hidden by LoadEmpireBlipItem, so new ones must be made
                    // visible here.
                    empireBlipItem.UITransform.VisibleSelf = true;
                }

                currentEmpireBlipItems.Insert(numberOfTargets - 1, empireBlipItem);
            }

            // Every entry past the counted targets is either a stale blip or a null slot left by
            // reuse.
            ReleaseEmpireBlipItems(numberOfTargets);

            int indexOfCurrentTargetEmpireItem = IndexOfEmpireBlipItem(bombardmentAftermathScreen.TargetBombardmentAftermathEmpireInfo.TargetEmpireIndex);
            // If the current target has no blip, the index is -1 and the label shows 0 of the
            // count.
            currentTargetLabel.Text = FormatUtils.FormatRatio(indexOfCurrentTargetEmpireItem + 1, currentEmpireBlipItems.Count);
        }

        /// <summary>
        /// Null slots are ones vacated during RefreshTargets and are skipped.
        /// </summary>
        private int IndexOfEmpireBlipItem(int empireIndex, int startingIndex = 0)
        {
            int count = currentEmpireBlipItems.Count;
            for (int index = startingIndex; index < count; index++)
            {
                BombardmentAftermathScreen_EmpireBlip empireBlipItem = currentEmpireBlipItems[index];
                if (empireBlipItem != null && empireBlipItem.IsBoundTo(empireIndex))
                { return index; }
            }
            return -1;
        }

        /// <summary>
        /// Hides, unbinds and pools every blip from startingIndex on, then trims the list. The
        /// default 0 clears it entirely.
        /// </summary>
        private void ReleaseEmpireBlipItems(int startingIndex = 0)
        {
            int count = currentEmpireBlipItems.Count;
            for (int index = startingIndex; index < count; index++)
            {
                BombardmentAftermathScreen_EmpireBlip item = currentEmpireBlipItems[index];
                if (item != null)
                {
                    item.UITransform.VisibleSelf = false;
                    item.Unbind();
                    empireBlipItemsPool.ReleaseItem(item);
                }
            }

            // Requires startingIndex not to exceed Count. This holds in RefreshTargets because
            // every counted target inserted one entry.
            currentEmpireBlipItems.RemoveRange(startingIndex, count - startingIndex);
        }

        #region Callbacks

        private void PreviousTargetButton_LeftClick()
        {
            bombardmentAftermathScreen.SelectTarget(-1);
        }

        private void NextTargetButton_LeftClick()
        {
            bombardmentAftermathScreen.SelectTarget(1);
        }

        /// <summary>
        /// The switch state is ignored; any switch selects that empire as the target.
        /// </summary>
        private void EmpireBlip_Switch(int empireIndex, bool state)
        {
            bombardmentAftermathScreen.SelectSpecificTarget(empireIndex);
        }

        #endregion

        #region Pool methods

        /// <summary>
        /// Pool creation hook: new blips start hidden and subscribe to Switch once for their pooled
        /// lifetime.
        /// </summary>
        private void LoadEmpireBlipItem(BombardmentAftermathScreen_EmpireBlip empireBlip)
        {
            empireBlip.LoadIfNecessary();
            empireBlip.UITransform.VisibleSelf = false;

            empireBlip.Switch += EmpireBlip_Switch;
        }

        /// <summary>
        /// Pool teardown hook that undoes the Switch subscription made in LoadEmpireBlipItem.
        /// </summary>
        private void UnloadEmpireBlipItem(BombardmentAftermathScreen_EmpireBlip item)
        {
            item.Switch -= EmpireBlip_Switch;
        }

        #endregion

    #endregion
    }
}
