/*
 * Displays one technology in a popup: its title and tooltip, a research progress gauge,
 * remaining-turn and queue-position labels, its unlock items, and an effect that marks emblematic
 * unlocks. Load wires the toggle, the unlock item pool and two gauge animators, and Unload undoes
 * this. Bind stores the technology name, fills the texts and enables the toggle, while Refresh
 * pushes per-update data into the gauge, unlock items, toggle state and effect. Unbind disables
 * the toggle, stops the effect and releases the unlock items. Gauge animations advance only when
 * the owner calls UpdateAnimators, and toggle clicks are re-raised as Switch with this item as
 * sender.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using System;
    using System.Collections.Generic;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.UI.Tooltips;
    using Cyrotor.Mercury.UI.UIFx;
    using Cyrotor.UI;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Layouts;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Styles.Scene;
    using UnityEngine;
    using Cyrotor.Mercury.Data.Tutorial;
    using Cyrotor.Mercury.Data.Simulation;

    /// <summary>
    /// An item of the technology banner popup representing a technology and its unlocks.
    /// </summary>
    public class ControlBannerTechnologyPopup_TechnologyItem : UIComponent
    {
        [SerializeField, Header("Unlocks")]
        private UITable1D unlocksTable = null;
        [SerializeField]
        private PrefabReference unlockPrefab = null;
        [SerializeField]
        private UITransform unlockTooltipAnchor = null;
        [SerializeField]
        private UITooltipAnchorMode unlockTooltipAnchorMode;

        [SerializeField]
        private LinearGauge progressGauge = null;
        [SerializeField, Tooltip("Optional")]
        private UITransform noProgressSeparator = null;

        [SerializeField]
        private UILabel title = null;
        [SerializeField]
        private UILabel remainingTurnLabel = null;
        [SerializeField, Tooltip("Optional")]
        private UILabel indexInQueueLabel = null;

        [SerializeField]
        private UIFxRenderer emblematicFx = null;

        [SerializeField]
        private UIToggle toggle = null;
        [SerializeField, Tooltip("Optional")]
        private UITooltip tooltip = null;

		/// <summary>
		/// Empty while unbound. Bind sets it and Unbind clears it.
		/// </summary>
		private StaticString technologyDefinitionName = StaticString.Empty;
		public StaticString TechnologyDefinitionName
		{
			get { return this.technologyDefinitionName; }
		}

        /// <summary>
        /// Drives the gauge's MainValue, which holds the invested fraction. The next animator
        /// drives NextValue, which holds invested plus expected gain.
        /// </summary>
        [SerializeField]
        private FuzzyFloatAnimator progressMainAnimator = new FuzzyFloatAnimator();
        [SerializeField]
        private FuzzyFloatAnimator progressNextAnimator = new FuzzyFloatAnimator();

        /// <summary>
        /// Unlock items currently taken from the pool and shown. RefreshItems fills this list and
        /// ReleaseItems empties it.
        /// </summary>
        private List<TechnologyUnlockItem> currentUnlockItems = new List<TechnologyUnlockItem>();

        private Pool<TechnologyUnlockItem> unlockItemsPool = default(Pool<TechnologyUnlockItem>);

        [NonSerialized]
        private TitleAndDescription tooltipTarget = new TitleAndDescription();

        /// <summary>
        /// Tracks whether the effect is running. It is passed by reference to the renderer's start
        /// and stop calls.
        /// </summary>
        private bool playingEmblematicFx = false;
        /// <summary>
        /// Research cost still left, cached by Refresh only so CompareTechnologies can sort on it.
        /// </summary>
        private FixedPoint remainingResearch = FixedPoint.Zero;
        /// <summary>
        /// -1 means not queued and 0 means current research. Refresh sets it and Unbind resets it.
        /// </summary>
        private int indexInQueue = -1;

        public event Action<ControlBannerTechnologyPopup_TechnologyItem, bool> Switch;

		/// <summary>
		/// Queued items sort first, in ascending queue index, and unqueued items follow. For
		/// example, indices 2 and -1 give -1, so lhs comes first, while two unqueued items (-1, -1)
		/// fall through to the tie-breakers.
		/// </summary>
		public static int CompareTechnologies(ControlBannerTechnologyPopup_TechnologyItem lhs, ControlBannerTechnologyPopup_TechnologyItem rhs)
		{
			int result = 0;

			int lhsPrio = lhs.indexInQueue;
			int rhsPrio = rhs.indexInQueue;
			if (lhsPrio >= 0 && rhsPrio >= 0)
				result = lhsPrio.CompareTo(rhsPrio);
			else if (lhsPrio >= 0)
				result = -1;
			else if (rhsPrio >= 0)
				result = +1;
			
			// Ties are broken by less remaining research first, then by definition name.
			if (result == 0)
				result = lhs.remainingResearch.CompareTo(rhs.remainingResearch);
			
			if (result == 0)
				result = lhs.TechnologyDefinitionName.CompareTo(rhs.TechnologyDefinitionName);

			return result;
		}

        public void ReserveUnlockItems()
        {
            // Asks the pool to reserve four unlock items ahead of use.
            this.unlockItemsPool.ReserveItems(4);
        }

        public void Bind(
            ref TechnologyInfo technologyInfo)
        {
            // Bind sets only the identity and texts. Progress, unlocks, toggle state and the
            // effect wait for Refresh.
            this.technologyDefinitionName = technologyInfo.TechnologyDefinitionName;

            this.RefreshTexts();

            // The tooltip is optional. It is bound to tooltipTarget, which RefreshTexts has just
            // filled.
            this.tooltip?.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget);

            // The toggle is interactive only while bound, because Load and Unbind both switch it
            // off.
            this.toggle.UITransform.InteractiveSelf = true;
        }

        public void Unbind()
        {
            this.toggle.UITransform.InteractiveSelf = false;

            this.tooltip?.Unbind(true);
            
            if (this.emblematicFx != null)
                this.emblematicFx.StopFX(ref this.playingEmblematicFx);

            // A startIndex of 0 releases every current unlock item back to the pool.
            TechnologyUnlockItem.ReleaseItems(
                ref this.unlockItemsPool,
                this.currentUnlockItems,
                startIndex: 0);

            this.technologyDefinitionName = StaticString.Empty;
            // Reset so an unbound item compares as not queued.
            this.indexInQueue = -1;
        }

        /// <summary>
        /// The item shows no research cost, so refreshCost changes nothing here.
        /// </summary>
        public void Refresh(
            ref TechnologyInfo technologyInfo,
            bool instant = false,
            bool refreshCost = true)
        {
            // Example: a cost of 100 with 0.25 invested leaves 100 × 0.75 = 75.
            this.remainingResearch = technologyInfo.ResearchCost * (FixedPoint.One - technologyInfo.ResearchInvestedInPercent);
			this.indexInQueue = technologyInfo.IndexInQueue;

            // RefreshItems must run before RefreshEmblematicFx, because the effect logic reads
            // currentUnlockItems.
            this.RefreshProgress(ref technologyInfo, instant);

            TechnologyUnlockItem.RefreshItems(
                ref this.unlockItemsPool,
                this.currentUnlockItems,
                technologyInfo.UnlockInfo);

            // The toggle is on exactly when the technology is queued.
            this.toggle.State = technologyInfo.IndexInQueue >= 0;

            this.RefreshEmblematicFx(ref technologyInfo);
        }

        public void UpdateAnimators()
        {
            // The next animator waits until the main one finishes, so the gain segment moves only
            // after the invested segment settles.
            this.progressMainAnimator.SpecificUpdate();
            if (!this.progressMainAnimator.InProgress)
                this.progressNextAnimator.SpecificUpdate();
        }

        protected override void Load()
        {
            // The pool below is built on unlocksTable, so the table and toggle are loaded before
            // it.
            this.toggle.LoadIfNecessary();
            this.unlocksTable.LoadIfNecessary();

            base.Load();

            this.unlockItemsPool.Load(
                this.unlocksTable,
                this.unlockPrefab,
                this.LoadUnlockItem,
                this.UnloadUnlockItem);

            this.progressMainAnimator.Load(
                this.GetProgressMainValue,
                this.SetProgressMainValue);
            this.progressNextAnimator.Load(
                this.GetProgressNextValue,
                this.SetProgressNextValue);

            // This subscription is removed in Unload.
            this.toggle.Switch += this.Toggle_Switch;

            // The toggle stays non-interactive until Bind.
            this.toggle.UITransform.InteractiveSelf = false;
        }

        protected override void Unload()
        {
            this.toggle.Switch -= this.Toggle_Switch;

            this.progressMainAnimator.Unload();
            this.progressNextAnimator.Unload();
            
            this.unlockItemsPool.Unload();

            base.Unload();
        }

        private void LoadUnlockItem(
            TechnologyUnlockItem item)
        {
            // Every pooled unlock item shares one tooltip anchor and mode, and starts hidden.
            item.SetTooltipAnchor(this.unlockTooltipAnchor, this.unlockTooltipAnchorMode);
            item.UITransform.VisibleSelf = false;
        }

        private void UnloadUnlockItem(
            TechnologyUnlockItem item)
        {
        }

        private float GetProgressMainValue()
        {
            return this.progressGauge.MainValue;
        }

        private void SetProgressMainValue(float value)
        {
            this.progressGauge.MainValue = value;
        }

        private float GetProgressNextValue()
        {
            return this.progressGauge.NextValue;
        }

        private void SetProgressNextValue(float value)
        {
            this.progressGauge.NextValue = value;
        }

        private void RefreshTexts()
        {
            // Without a mapper, the raw name becomes the title and the description shows an error
            // text.
            TechnologyUIMapper technologyUIMapper = DataUtils.GetUIMapper<TechnologyUIMapper>(this.technologyDefinitionName);
            if (technologyUIMapper != null)
            {
                this.title.Text = technologyUIMapper.Title;
                this.tooltipTarget.Title = technologyUIMapper.Title;
                this.tooltipTarget.Description = technologyUIMapper.Description;
            }
            else
            {
                this.title.Text = this.technologyDefinitionName.ToString();
                this.tooltipTarget.Title = this.technologyDefinitionName.ToString();
                this.tooltipTarget.Description = TextUtils.ErrorText("Missing TechnologyUIMapper");
            }

            // Debug info always holds the raw definition name, whether or not a mapper was found.
            this.tooltipTarget.DebugInfo = this.technologyDefinitionName.ToString();
        }

        private void RefreshProgress(
            ref TechnologyInfo technologyInfo,
            bool instant)
        {
            int indexInQueue = technologyInfo.IndexInQueue;
            FixedPoint researchInvestedInPercent = technologyInfo.ResearchInvestedInPercent;
            FixedPoint researchGainInPercent = technologyInfo.ResearchGainInPercent;

            bool isCurrentResearch = indexInQueue == 0;
            bool isResearchQueued = indexInQueue >= 0;
            // Example: an unqueued technology with 0.3 invested still shows the gauge, while one
            // with nothing invested shows the optional separator instead.
            bool hasProgress = isResearchQueued || researchInvestedInPercent > FixedPoint.Epsilon;

            // Negative remaining turns are clamped to zero before formatting.
            FixedPoint clampedTurnRemaining = FixedPoint.Max(technologyInfo.NumberOfRemainingResearchTurn, FixedPoint.Zero);

            this.remainingTurnLabel.Text = FormatUtils.FormatDuration(clampedTurnRemaining, true);

            this.progressGauge.UITransform.VisibleSelf = hasProgress;
            if (this.noProgressSeparator != null)
                this.noProgressSeparator.VisibleSelf = !hasProgress;

            if (hasProgress)
            {
                // Both values are clamped to [0, 1]. Example: 0.6 invested and 0.5 gain give a
                // main value of 0.6 and a next value of min(1.1, 1) = 1.
                this.progressMainAnimator.AnimateTo((float)FixedPoint.Clamp(researchInvestedInPercent, FixedPoint.Zero, FixedPoint.One), instant);
                this.progressNextAnimator.AnimateTo((float)FixedPoint.Clamp(researchInvestedInPercent + researchGainInPercent, FixedPoint.Zero, FixedPoint.One), instant);
                ref UIStyleController styleController = ref this.progressGauge.StyleController;
                // AdditionalTagAcc is a shared accumulator, so it is cleared before use. Any gauge
                // that is not the current research gets the Inactive tag.
                DataUtils.AdditionalTagAcc.Clear();
                if (!isCurrentResearch)
                    DataUtils.AdditionalTagAcc.Add(StyleAdditionalTagsIdentifiers.Inactive);
				styleController.SetAdditionalTags(ref DataUtils.AdditionalTagAcc, false);
            }

            if (this.indexInQueueLabel != null)
            {
                this.indexInQueueLabel.UITransform.VisibleSelf = isResearchQueued;

                if (isResearchQueued)
                    this.indexInQueueLabel.Text = (indexInQueue + 1).ToString();
            }
        }

        private void RefreshEmblematicFx(
            ref TechnologyInfo technologyInfo)
        {
            // The blink and the effect appear only when displayFx is false, that is, when the
            // technology is neither available nor queued.
            bool displayFx = technologyInfo.TechnologyState == TechnologyStates.Available || technologyInfo.IsInQueue;

            bool emblematicBlinkVisible = false;
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            for (int unlockItemIndex = 0, unlockItemCount = this.currentUnlockItems.Count; unlockItemIndex < unlockItemCount; unlockItemIndex++)
            {
                ref UnlockInfo unlockInfo = ref this.currentUnlockItems[unlockItemIndex].UnlockInfo;
                
                // Emblematic status is checked for the local empire only.
                bool isEmblematic = GameUtils.IsEmblematicConstructibleFor(unlockInfo.UnlockElementName, localEmpireIndex);

                if (!emblematicBlinkVisible && isEmblematic)
                    emblematicBlinkVisible = true;

                // Each unlock blinks only if it is emblematic and displayFx is false.
                this.currentUnlockItems[unlockItemIndex].SetEmblematicBlinkVisible(!displayFx && isEmblematic);
            }

            if (this.emblematicFx != null)
                this.emblematicFx.StartOrStopFX(!displayFx && emblematicBlinkVisible, ref this.playingEmblematicFx);
        }

        private void Toggle_Switch(
            IUIToggle source,
            bool value)
        {
            // Passes this item as sender so listeners can tell which technology was toggled.
            this.Switch?.Invoke(this, value);
        }
    }
}
