/*
 * Drives the UI effects on three control-banner toggles: technology, society and religion.
 * LoadUIFxs keeps the toggles, subscribes to their gauge-complete and visibility events, and
 * creates the burst and continuous effects under each toggle's FxAnchor. UnloadUIFxs removes those
 * subscriptions. OnPresentationStarted records a baseline of turn, researched technology count and
 * civic affordability, and Refresh does nothing until then. After that, Refresh compares fresh
 * empire data with the baseline to start bursts or to start and stop continuous effects. The
 * expected order is LoadUIFxs, OnPresentationStarted, repeated Refresh calls, then
 * OnPresentationShuttingDown and UnloadUIFxs.
 */
using Cyrotor.UI.Windows;
using Cyrotor.UI;
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class ControlBannerFxHandler : UIComponent
    {
        /// <summary>
        /// Serialized datatable reference that LoadUIFxs passes by ref to FXUtils, together with
        /// the renderer field it fills.
        /// </summary>
        [Header("Technology FX"), SerializeField, DatatableElementReference(typeof(UIFxDefinition))]
        private DatatableElementReference technologyResearchedFxDefinition;

        [Header("Society FX"), SerializeField, DatatableElementReference(typeof(UIFxDefinition))]
        private DatatableElementReference civicPointGainedFxDefinition;
        [SerializeField, DatatableElementReference(typeof(UIFxDefinition))]
        private DatatableElementReference lowStabilityFxDefinition;

        [Header("Religion FX"), SerializeField, DatatableElementReference(typeof(UIFxDefinition))]
        private DatatableElementReference tenetUnlockedFxBurstDefinition;
        [SerializeField, DatatableElementReference(typeof(UIFxDefinition))]
        private DatatableElementReference tenetUnlockedFxContinuousDefinition;

        /// <summary>
        /// Burst renderer with two triggers: a change in the researched technology count seen on a
        /// turn change, and the technology gauge completing at a target of 1.
        /// </summary>
        private UIFxRenderer technologyResearchedBurstFx;

        private UIFxRenderer civicPointGainedBurstFx;

        private UIFxRenderer tenetUnlockedBurstFx;
        /// <summary>
        /// Continuous effect data that pairs a renderer with an IsPlayingFx flag, which
        /// StartOrStopFX and StopFX receive by ref so the flag follows the effect's state.
        /// </summary>
        private UIFxContinuousData tenetUnlockedContinuousFx;

        private UIFxContinuousData lowStabilityContinuousFx;

        private ControlBannerToggle technologyToggle;
        private ControlBannerToggle societyToggle;
        private ControlBannerToggle religionToggle;

        /// <summary>
        /// Gate for Refresh, set only by OnPresentationStarted and cleared by
        /// OnPresentationShuttingDown.
        /// </summary>
        private bool hasPresentationStarted = false;
        /// <summary>
        /// Starts at -1 and is set back to -1 on shutdown, so no real turn is recorded until the
        /// presentation starts.
        /// </summary>
        private int currentTurn = -1;
        private int currentNumberOfResearchedTechnologies = -1;

        /// <summary>
        /// Baseline for civic affordability; a flip in either direction on a new turn plays the
        /// civic burst.
        /// </summary>
        private bool canAffordCivic = false;

        /// <summary>
        /// Must run before Refresh and before any gauge animation completes, because those paths
        /// use the toggles and renderers assigned here.
        /// </summary>
        public void LoadUIFxs(ControlBannerToggle technologyToggle, ControlBannerToggle societyToggle, ControlBannerToggle religionToggle)
        {
            this.technologyToggle = technologyToggle;
            this.technologyToggle.GaugeMainValueAnimator.Complete += TechnologyGaugeMainValueAnimator_Complete;

            this.societyToggle = societyToggle;
            this.societyToggle.VisibilityChange += SocietyToggle_VisibilityChange;
            this.societyToggle.GaugeMainValueAnimator.Complete += SocietyGaugeMainValueAnimator_Complete;

            this.religionToggle = religionToggle;
            this.religionToggle.VisibilityChange += ReligionToggle_VisibilityChange;
            this.religionToggle.GaugeMainValueAnimator.Complete += ReligionGaugeMainValueAnimator_Complete;

            // Each effect is created under the FxAnchor of the toggle it belongs to, so it appears
            // on that banner button.
            FXUtils.InstantiateBurstFx(this.technologyToggle.FxAnchor, ref this.technologyResearchedBurstFx, ref this.technologyResearchedFxDefinition);

            FXUtils.InstantiateBurstFx(this.societyToggle.FxAnchor, ref this.civicPointGainedBurstFx, ref this.civicPointGainedFxDefinition);
            FXUtils.InstantiateContinuousFx(this.societyToggle.FxAnchor, ref this.lowStabilityContinuousFx, ref this.lowStabilityFxDefinition);

            FXUtils.InstantiateBurstFx(this.religionToggle.FxAnchor, ref this.tenetUnlockedBurstFx, ref this.tenetUnlockedFxBurstDefinition);
            FXUtils.InstantiateContinuousFx(this.religionToggle.FxAnchor, ref this.tenetUnlockedContinuousFx, ref this.tenetUnlockedFxContinuousDefinition);
        }

        /// <summary>
        /// Detaches exactly the handlers added in LoadUIFxs; the null checks make a repeated call,
        /// or a call before loading, do nothing.
        /// </summary>
        public void UnloadUIFxs()
        {
            if (this.technologyToggle != null)
            {
                this.technologyToggle.GaugeMainValueAnimator.Complete -= TechnologyGaugeMainValueAnimator_Complete;
                this.technologyToggle = null;
            }

            if (this.societyToggle != null)
            {
                this.societyToggle.VisibilityChange -= SocietyToggle_VisibilityChange;
                this.societyToggle.GaugeMainValueAnimator.Complete -= SocietyGaugeMainValueAnimator_Complete;
                this.societyToggle = null;
            }

            if (this.religionToggle != null)
            {
                this.religionToggle.VisibilityChange -= ReligionToggle_VisibilityChange;
                this.religionToggle.GaugeMainValueAnimator.Complete -= ReligionGaugeMainValueAnimator_Complete;
                this.religionToggle = null;
            }
        }

        /// <summary>
        /// Snapshots the current turn and empire state, so the first Refresh sees no turn change
        /// and plays no burst for state that already existed.
        /// </summary>
        public void OnPresentationStarted(ref EmpireInfo empireInfo)
        {
            this.currentTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
            this.currentNumberOfResearchedTechnologies = empireInfo.ResearchedTechnologiesCount;
            this.canAffordCivic = empireInfo.CanAffordEnactCivic;

            this.hasPresentationStarted = true;
        }

        public void OnPresentationShuttingDown()
        {
            this.currentTurn = -1;
            this.currentNumberOfResearchedTechnologies = -1;

            this.hasPresentationStarted = false;
        }

        /// <summary>
        /// The turn is compared once here and the same flag goes to all three sections, so they
        /// agree on whether a new turn began during this call.
        /// </summary>
        public void Refresh(ref EmpireInfo empireInfo)
        {
            if (!this.hasPresentationStarted)
            {
                return;
            }

            var turnChanged = false;
            if (this.currentTurn != Snapshots.GameSnapshot.PresentationData.CurrentTurn)
            {
                turnChanged = true;
                this.currentTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
            }

            this.RefreshTechnologyFxs(ref empireInfo, turnChanged);
            this.RefreshSocietyFxs(ref empireInfo, turnChanged);
            this.RefreshReligionFxs(ref empireInfo, turnChanged);
        }

        private void RefreshTechnologyFxs(ref EmpireInfo empireInfo, bool turnChanged)
        {
            var playResearchedFx = false;
            // A count change is acted on only when the turn also changed. For example, with a
            // baseline of 5 and 6 researched technologies on the new turn, the burst plays and the
            // baseline becomes 6. Changes within the same turn are left for the next turn change.
            if (turnChanged && this.currentNumberOfResearchedTechnologies != empireInfo.ResearchedTechnologiesCount)
            {
                this.currentNumberOfResearchedTechnologies = empireInfo.ResearchedTechnologiesCount;
                playResearchedFx = true;
            }

            if (playResearchedFx)
            {
                this.technologyResearchedBurstFx.StartUIFx();
            }
        }

        private void RefreshSocietyFxs(ref EmpireInfo empireInfo, bool turnChanged)
        {
            var playLowStabilityContinuousFx = false;

            // The low-stability effect is considered only when the empire has a stability
            // definition name; otherwise it is requested off.
            if (StaticString.IsNullOrEmpty(empireInfo.EmpireStabilityDefinitionName) == false)
            {
                // Bit 8192 of MiscFlags is read as the resettling state, and the effect is
                // suppressed while it is set.
                var isResettling = ((int)empireInfo.MiscFlags & 8192) == 8192;
                // On when the empire is in revolution or holds revolution points above zero, and
                // is not resettling.
                playLowStabilityContinuousFx = (empireInfo.IsInRevolution || empireInfo.RevolutionPointStock > FixedPoint.Zero) && isResettling == false;
            }
            // Called on every refresh with the desired state, so the effect follows the data
            // instead of only reacting to changes.
            FXUtils.StartOrStopFX(this.lowStabilityContinuousFx.FxRenderer, playLowStabilityContinuousFx, ref this.lowStabilityContinuousFx.IsPlayingFx);

            var playBurstFx = false;
            // For example, a baseline of false and CanAffordEnactCivic true on a new turn plays
            // the burst and stores true. The reverse flip also plays the burst.
            if (turnChanged && (this.canAffordCivic != empireInfo.CanAffordEnactCivic))
            {
                playBurstFx = true;
                this.canAffordCivic = empireInfo.CanAffordEnactCivic;
            }

            if (playBurstFx)
            {
                this.civicPointGainedBurstFx.StartUIFx();
            }
        }

        /// <summary>
        /// Called when the society toggle becomes hidden, so the continuous effect does not keep
        /// running on an invisible button.
        /// </summary>
        private void StopSocietyFxs()
        {
            FXUtils.StopFX(this.lowStabilityContinuousFx.FxRenderer, ref this.lowStabilityContinuousFx.IsPlayingFx);
        }

        private void RefreshReligionFxs(ref EmpireInfo empireInfo, bool turnChanged)
        {
            // A negative religion index falls back to ReligionInfo.Default, so the tenet check
            // below runs against default data instead of indexing the snapshot array.
            int religionIndex = empireInfo.ReligionIndex;
            ref readonly ReligionInfo religionInfo = ref ReligionInfo.Default;
            if (religionIndex >= 0)
            {
                // The info is held as a readonly ref into the snapshot's religion array, so it is
                // read without copying the struct.
                religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[religionIndex];
            }

            // On only when this empire leads its religion and that religion can choose a new
            // tenet.
            var playTenetUnlockedContinuousFx = religionInfo.LeaderEmpireIndex == empireInfo.EmpireIndex && religionInfo.CanChooseNewTenet;
            FXUtils.StartOrStopFX(this.tenetUnlockedContinuousFx.FxRenderer, playTenetUnlockedContinuousFx, ref this.tenetUnlockedContinuousFx.IsPlayingFx);
        }

        private void StopReligionFxs()
        {
            FXUtils.StopFX(this.tenetUnlockedContinuousFx.FxRenderer, ref this.tenetUnlockedContinuousFx.IsPlayingFx);
        }

        /// <summary>
        /// Plays the burst only when the finished animation's target is approximately 1, meaning
        /// the gauge filled completely. A target of 0.6 does nothing; a target of 1 plays the
        /// burst.
        /// </summary>
        private void PlayGaugeAnimatorCompleteBurstFx(ControlBannerToggle controlBannerToggle, FuzzyFloatAnimator floatAnimator, UIFxRenderer uiFxRenderer)
        {
            if (Mathf.Approximately(floatAnimator.Target, 1f) == false)
            {
                return;
            }

            uiFxRenderer.StartUIFx();
        }

        /// <summary>
        /// Connects each toggle's main gauge to its own burst renderer: technology to researched,
        /// society to civic point, religion to tenet unlocked.
        /// </summary>
        private void TechnologyGaugeMainValueAnimator_Complete()
        {
            this.PlayGaugeAnimatorCompleteBurstFx(this.technologyToggle, this.technologyToggle.GaugeMainValueAnimator, this.technologyResearchedBurstFx);
        }

        private void SocietyGaugeMainValueAnimator_Complete()
        {
            this.PlayGaugeAnimatorCompleteBurstFx(this.societyToggle, this.societyToggle.GaugeMainValueAnimator, this.civicPointGainedBurstFx);
        }

        private void ReligionGaugeMainValueAnimator_Complete()
        {
            this.PlayGaugeAnimatorCompleteBurstFx(this.religionToggle, this.religionToggle.GaugeMainValueAnimator, this.tenetUnlockedBurstFx);
        }

        /// <summary>
        /// Stops the effects only on the transition to Hidden; other visibility states leave them
        /// unchanged.
        /// </summary>
        private void SocietyToggle_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState nextState)
        {
            if (nextState == UIAbstractShowable.VisibilityState.Hidden)
            {
                this.StopSocietyFxs();
            }
        }

        private void ReligionToggle_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState nextState)
        {
            if (nextState == UIAbstractShowable.VisibilityState.Hidden)
            {
                this.StopReligionFxs();
            }
        }
    }
}
