/*
 * Displays one choice of a narrative event: its title, its localized description and the effects
 * that picking it would apply, sorted into ideology, follow-up event, civic choice, constructible,
 * gain and other groups. Bind stores the choice and its detail entry, then refreshes the effects.
 * ReserveItems first counts the effects in each pooled group so enough items exist. A second pass
 * fills the pooled items in order and hides the unused rest. The ideology tooltip text and the
 * trigger label text are built in static builders shared by all instances. ComputePreferredHeight
 * measures the visible content so an owner can size the item, and PreferredHeightChanged and
 * Selection report layout changes and toggle switches.
 */
using Cyrotor.Extensions;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class NarrativeChoiceItem : UIComponent
    {
        #region Fields

        [SerializeField] private UILabel title = null;
        [SerializeField] private UILabel description = null;
        [SerializeField] private UITable1D contentTable = null;

        [Header("Effects Layout")]
        [SerializeField] private UITransform effectsGroup = null;
        [SerializeField] private UIMaterialModifier effectsMaterialModifier = null;
        [SerializeField] private UIScrollView effectsScrollview = null;
        [SerializeField] private UITransform effectsScrollviewContent = null;

        [SerializeField] private UIToggle toggle = null;

        [Header("Ideology")]
        [SerializeField] private UIImage ideologyIcon = null;
        [SerializeField] private UITooltip ideologyTooltip = null;

        [Header("CivicChoice")]
        [SerializeField] private UITransform civicChoiceGroup = null;
        [SerializeField] private UILabel civicChoiceLabel = null;
        [SerializeField] private UIButton civicsScreenButton = null;

        [Header("Constructibles")]
        [SerializeField] private UITransform constructiblePortraitsGroup = null;
        [SerializeField] private NarrativeChoiceItem_ConstructibleItem constructibleItemSample = null;

        [Header("Trigger Event")]
        [SerializeField] private UILabel triggerEventsLabel = null;

        [Header("Gains")]
        [SerializeField] private UITransform gainCapsulesGroup = null;
        [SerializeField] private SimulationEventEffectCapsule gainCapsuleSample = null;

        [Header("Misc")]
        [SerializeField] private UITransform effectCapsulesGroup = null;
        [SerializeField] private SimulationEventEffectCapsule effectCapsuleSample = null;

        /// <summary>
        /// Set by Bind and cleared by Unbind. It supplies the title, the description text and the
        /// choice given to the ideology tooltip target.
        /// </summary>
        private NarrativeEventChoice choice = null;
        /// <summary>
        /// Entry of the event details at this choice's index. Its EffectInfo array drives both
        /// passes of the effect refresh, and a null array counts as no effects.
        /// </summary>
        private RequestNarrativeEventDetails.NarrativeEventChoice choiceDetails;

        /// <summary>
        /// Effect kinds are recognised by comparing an effect's definition type against these with
        /// equality. A subclass of one of these types is therefore not matched and falls through to
        /// the misc capsules.
        /// </summary>
        private static readonly Type ModifyIdeologicalAxisEffectType = typeof(SimulationEventEffect_ModifyIdeologicalAxis);
        private static readonly Type TriggerNarrativeEventEffectType = typeof(SimulationEventEffect_TriggerNarrativeEvent);
        private static readonly Type ForceCivicChoiceEffectType = typeof(SimulationEventEffect_ForceCivicChoice);
        private static readonly Type ProhibitConstructiblesEffectType = typeof(SimulationEventEffect_ProhibitConstructibles);
        private static readonly Type RemoveSettlementImprovementEffectType = typeof(SimulationEventEffect_RemoveSettlementImprovement);
        private static readonly Type AddOrRemoveMoneyEffectType = typeof(SimulationEventEffect_AddOrRemoveMoney);
        private static readonly Type AddFameEffectType = typeof(SimulationEventEffect_AddFame);
        private static readonly Type AddResearchEffectType = typeof(SimulationEventEffect_AddResearch);
        private static readonly Type AddInfluenceEffectType = typeof(SimulationEventEffect_AddInfluence);

        /// <summary>
        /// Civic named by the first civic-choice effect of the latest bind that had one; the civics
        /// screen button opens at it. Unbind does not reset it.
        /// </summary>
        private StaticString civicDefinitionName = StaticString.Empty;
        /// <summary>
        /// Pooled items per group. The lists only grow: after a refresh, the first N entries show
        /// the current choice and the rest are hidden and cleared.
        /// </summary>
        private List<NarrativeChoiceItem_ConstructibleItem> allConstructibleItems = new List<NarrativeChoiceItem_ConstructibleItem>();
        private List<SimulationEventEffectCapsule> allGainCapsules = new List<SimulationEventEffectCapsule>();
        private List<SimulationEventEffectCapsule> allEffectCapsules = new List<SimulationEventEffectCapsule>();

        /// <summary>
        /// Static, so every instance shares them. RefreshEffects clears both before use and turns
        /// them into strings before it returns.
        /// </summary>
        private static StringBuilder ideologyTooltipString = new StringBuilder();
        private static StringBuilder triggerEventLabelString = new StringBuilder();
        /// <summary>
        /// Stays -1 while no choice is bound.
        /// </summary>
        private short choiceIndex = -1;
        private IdeologyTooltipTarget ideologyTooltipTarget = new IdeologyTooltipTarget();
        private List<StatusTooltipTarget> statusTooltipTargets = new List<StatusTooltipTarget>();
        private StringBuilder tmpStringBuilder = new StringBuilder();

        #endregion

        #region Properties and events

        /// <summary>
        /// Raised when the effects scroll content changes size, so the owner can call
        /// ComputePreferredHeight again.
        /// </summary>
        public event Action PreferredHeightChanged;
        /// <summary>
        /// Carries the choice index on every toggle switch, whether the toggle was turned on or
        /// off.
        /// </summary>
        public event Action<short> Selection;

        public short ChoiceIndex
        {
            get => choiceIndex;
        }

        public IUIToggle Toggle
        {
            get => toggle;
        }

        #endregion

        #region Methods

        /// <summary>
        /// choiceIndex must be a valid index into eventDetails.NarrativeEventChoices, because the
        /// detail entry is read from there. The title and description are refreshed before the
        /// effects, and both read the stored choice.
        /// </summary>
        public void Bind(NarrativeEventChoice choice, short choiceIndex, RequestNarrativeEventDetails eventDetails)
        {
            this.choice = choice;
            this.choiceIndex = choiceIndex;
            this.choiceDetails = eventDetails.NarrativeEventChoices[this.choiceIndex];

            this.RefreshTitleAndDescription(eventDetails.LocalizedStringParameters);
            this.RefreshEffects();
        }

        /// <summary>
        /// Hides and clears every pooled item from index 0 and unbinds the ideology tooltip.
        /// choiceDetails keeps the last entry.
        /// </summary>
        public void Unbind()
        {
            this.choice = null;
            this.choiceIndex = -1;
            this.ClearEffectCapsules();
            this.ClearGainCapsules();
            this.ClearConstructibles();
            this.ideologyTooltip.Unbind();
        }

        /// <summary>
        /// Adds the table's top and bottom margins, the heights of the visible children and the
        /// gaps between them. The effects group counts as its scroll content height plus the scroll
        /// margins, and the two labels count by text height with margins, so measured content
        /// replaces their current transform height. Example: margin 10, three visible children of
        /// 30, 40 and 50, and spacing 5 give 20 + 120 + 2 × 5 = 150.
        /// </summary>
        public float ComputePreferredHeight()
        {
            float preferredHeight = this.contentTable.Margin * 2f;

            int visibleElementsCount = 0;

            for (int i = 0, count = this.contentTable.UITransform.Children.Count; i < count; i++)
            {
                UITransform child = this.contentTable.UITransform.Children.Data[i];

                if (child.VisibleSelf)
                {
                    if (child == this.effectsGroup)
                    {
                        preferredHeight += this.effectsScrollviewContent.Height + this.effectsScrollview.TopMargin + this.effectsScrollview.BottomMargin;
                    }
                    else if (child == this.description)
                    {
                        preferredHeight += this.description.TextHeightWithMargins;
                    }
                    else if (child == this.triggerEventsLabel)
                    {
                        preferredHeight += this.triggerEventsLabel.TextHeightWithMargins;
                    }
                    else
                    {
                        preferredHeight += child.Height;
                    }
                    visibleElementsCount++;
                }
            }

            // N visible children have N − 1 gaps between them.
            preferredHeight += (visibleElementsCount - 1) * this.contentTable.Spacing;

            return preferredHeight;
        }

        /// <summary>
        /// Handlers are attached after the base load. Unload detaches them before calling the base
        /// unload.
        /// </summary>
        protected override void Load()
        {
            this.toggle.LoadIfNecessary();

            base.Load();

            this.effectsScrollviewContent.PositionOrSizeChange += this.EffectsScrollViewContent_PositionOrSizeChanged;
            this.effectsGroup.PositionOrSizeChange += this.EffectsGroup_PositionOrSizeChange;
            this.civicsScreenButton.LeftClick += this.CivicsScreenButton_LeftClick;
            this.toggle.Switch += this.Toggle_Switch;
        }

        protected override void Unload()
        {
            this.toggle.Switch -= this.Toggle_Switch;
            this.civicsScreenButton.LeftClick -= this.CivicsScreenButton_LeftClick;
            this.effectsScrollviewContent.PositionOrSizeChange -= this.EffectsScrollViewContent_PositionOrSizeChanged;
            this.effectsGroup.PositionOrSizeChange -= this.EffectsGroup_PositionOrSizeChange;

            base.Unload();
        }

        /// <summary>
        /// Money, fame, research and influence effects go to the gain capsules.
        /// </summary>
        private static bool IsGain(ref SimulationEventEffectInfo info)
        {
            return info.SimulationEventEffectDefinitionType == AddOrRemoveMoneyEffectType
                || info.SimulationEventEffectDefinitionType == AddFameEffectType
                || info.SimulationEventEffectDefinitionType == AddResearchEffectType
                || info.SimulationEventEffectDefinitionType == AddInfluenceEffectType;
        }

        /// <summary>
        /// Removed settlement improvements and prohibited constructibles are shown as constructible
        /// portraits.
        /// </summary>
        private static bool IsConstructible(ref SimulationEventEffectInfo info)
        {
            return info.SimulationEventEffectDefinitionType == RemoveSettlementImprovementEffectType
                || info.SimulationEventEffectDefinitionType == ProhibitConstructiblesEffectType;
        }

        private void RefreshTitleAndDescription(LocalizedStringParameter[] localizedStringParameters)
        {
            this.title.Text = this.choice.Title;
            // The description is trimmed, then localized with the event's string parameters
            // converted to variable format.
            this.description.Text = Utils.TextUtils.Localize(this.choice.Description.Trim(), Helpers.TextUtils.SetParametersAsVariableFormat(ref localizedStringParameters));
        }

        /// <summary>
        /// ReserveItems runs first so every pool is large enough for the counters used below. Each
        /// counter advances as items are filled and ends as the number used. That number then sets
        /// the group's visibility and the index from which leftover pooled items are hidden.
        /// </summary>
        private void RefreshEffects()
        {
            this.ReserveItems();
            ideologyTooltipString.Clear();
            triggerEventLabelString.Clear();

            bool hasCivicChoice = false;

            int numberOfConstructibles = 0;
            int numberOfEffects = 0;
            int numberOfGains = 0;

            // A null effect array counts as zero effects.
            int numberOfEffectInfos = this.choiceDetails.EffectInfo?.Length ?? 0;
            for (int effectIndex = 0; effectIndex < numberOfEffectInfos; effectIndex++)
            {
                ref SimulationEventEffectInfo effectInfo = ref this.choiceDetails.EffectInfo[effectIndex];

                // Because there can be only one Civic Choice Effect, we use the first one we see
                if (effectInfo.SimulationEventEffectDefinitionType == ModifyIdeologicalAxisEffectType)
                {
                    this.RefreshEffect_ModifyIdeologyAxis(ref effectInfo);
                }
                else if (effectInfo.SimulationEventEffectDefinitionType == TriggerNarrativeEventEffectType)
                {
                    this.RefreshEffect_TriggerNarrativeEvent(ref effectInfo);
                }
                else if (effectInfo.SimulationEventEffectDefinitionType == ForceCivicChoiceEffectType)
                {
                    // Later civic-choice effects are skipped. ReserveItems never counts any
                    // civic-choice effect, so they take no pooled item.
                    if (!hasCivicChoice)
                    {
                        this.RefreshEffect_ForceCivicChoice(ref effectInfo);
                        hasCivicChoice = true;
                    }
                }
                else if (IsConstructible(ref effectInfo))
                {
                    this.RefreshEffect_Constructibles(ref effectInfo, ref numberOfConstructibles);
                }
                else if (IsGain(ref effectInfo))
                {
                    this.RefreshEffect_Gain(ref effectInfo, ref numberOfGains);
                }
                else
                {
                    this.RefreshEffect_Misc(ref effectInfo, ref numberOfEffects);
                }
            }

            // Example: with 5 pooled portraits and 2 constructible effects, items 0 and 1 were
            // filled, and ClearConstructibles(2) hides and clears items 2 to 4.
            this.constructiblePortraitsGroup.VisibleSelf = numberOfConstructibles > 0;
            this.ClearConstructibles(numberOfConstructibles);

            this.effectCapsulesGroup.VisibleSelf = numberOfEffects > 0;
            this.ClearEffectCapsules(numberOfEffects);

            this.gainCapsulesGroup.VisibleSelf = numberOfGains > 0;
            this.ClearGainCapsules(numberOfGains);

            // A builder is non-empty only if at least one effect of that kind appended text during
            // this refresh.
            bool hasIdeologyTooltip = ideologyTooltipString.Length > 0;
            this.ideologyIcon.UITransform.VisibleSelf = hasIdeologyTooltip;
            if (hasIdeologyTooltip)
            {
                // Each item reuses a single tooltip target and rebinds it on every refresh with
                // the joined ideology lines.
                this.ideologyTooltipTarget.NarrativeEventChoice = this.choice;
                this.ideologyTooltipTarget.Description = ideologyTooltipString.ToString();
                this.ideologyTooltip.Bind(TooltipUtils.IdeologyAxisRulers, this.ideologyTooltipTarget);
            }

            bool hasTriggerEventLabel = triggerEventLabelString.Length > 0;
            this.triggerEventsLabel.UITransform.VisibleSelf = hasTriggerEventLabel;
            if (hasTriggerEventLabel)
            {
                this.triggerEventsLabel.Text = triggerEventLabelString.ToString();
            }

            this.civicChoiceGroup.VisibleSelf = hasCivicChoice;

            // The ideology icon and the trigger label are not counted. A choice with only those
            // effects therefore sets the effects material alpha to 0.
            bool hasEffectCapsules = hasCivicChoice || numberOfConstructibles > 0 || numberOfEffects > 0 || numberOfGains > 0;

            this.effectsMaterialModifier.SetAlpha(hasEffectCapsules ? 1f : 0f);
        }

        /// <summary>
        /// These counts must match the dispatch in RefreshEffects. The tests run in a different
        /// order, but the type sets are disjoint, so each effect lands in the same group in both
        /// passes; a mismatch would index past the end of a pool.
        /// </summary>
        private void ReserveItems()
        {
            int numberOfConstructible = 0;
            int numberOfEffect = 0;
            int numberOfGain = 0;

            int numberOfEffectInfos = this.choiceDetails.EffectInfo?.Length ?? 0;
            for (int effectIndex = 0; effectIndex < numberOfEffectInfos; effectIndex++)
            {
                ref SimulationEventEffectInfo effectInfo = ref this.choiceDetails.EffectInfo[effectIndex];

                if (IsGain(ref effectInfo))
                {
                    numberOfGain++;
                }
                else if (IsConstructible(ref effectInfo))
                {
                    numberOfConstructible++;
                }
                else if (effectInfo.SimulationEventEffectDefinitionType == ForceCivicChoiceEffectType
                    || effectInfo.SimulationEventEffectDefinitionType == TriggerNarrativeEventEffectType
                    || effectInfo.SimulationEventEffectDefinitionType == ModifyIdeologicalAxisEffectType)
                {
                    // handled seperately or not at all
                }
                else
                {
                    numberOfEffect++;
                }
            }

            this.ReserveConstructibles(numberOfConstructible);
            this.ReserveEffectCapsules(numberOfEffect);
            this.ReserveGainCapsules(numberOfGain);
        }

        /// <summary>
        /// Grows the pool only when it is too small. ReserveChildren spawns copies of the sample
        /// under the group up to the needed count, and the list is then refilled from the group's
        /// children. A smaller request leaves the pool as it is.
        /// </summary>
        private void ReserveConstructibles(int numberOfConstructibles)
        {
            if (this.allConstructibleItems.Count < numberOfConstructibles)
            {
                this.constructiblePortraitsGroup.ReserveChildren(numberOfConstructibles, this.constructibleItemSample.transform, "Item");
                this.constructiblePortraitsGroup.GetComponentsInChildren(this.allConstructibleItems);
            }
        }

        /// <summary>
        /// Hides and clears pooled items from startingIndex to the end. The default of 0 clears
        /// them all, as Unbind does.
        /// </summary>
        private void ClearConstructibles(int startingIndex = 0)
        {
            for (int i = this.allConstructibleItems.Count, count = startingIndex; count < i; count++)
            {
                NarrativeChoiceItem_ConstructibleItem resource = this.allConstructibleItems[count];
                resource.UITransform.VisibleSelf = false;
                resource.Clear();
            }
        }

        /// <summary>
        /// Uses the same growth rule as the constructible pool.
        /// </summary>
        private void ReserveEffectCapsules(int numberOfCapsules)
        {
            if (this.allEffectCapsules.Count < numberOfCapsules)
            {
                this.effectCapsulesGroup.ReserveChildren(numberOfCapsules, this.effectCapsuleSample.transform, "Item");
                this.effectCapsulesGroup.GetComponentsInChildren(this.allEffectCapsules);
            }
        }

        /// <summary>
        /// Hides and clears capsules from startingIndex onward; 0 clears the whole pool.
        /// </summary>
        private void ClearEffectCapsules(int startingIndex = 0)
        {
            for (int i = this.allEffectCapsules.Count, count = startingIndex; count < i; count++)
            {
                SimulationEventEffectCapsule resource = this.allEffectCapsules[count];
                resource.Clear();
                resource.UITransform.VisibleSelf = false;
            }
        }

        /// <summary>
        /// Uses the same growth rule as the constructible pool.
        /// </summary>
        private void ReserveGainCapsules(int numberOfCapsules)
        {
            if (this.allGainCapsules.Count < numberOfCapsules)
            {
                this.gainCapsulesGroup.ReserveChildren(numberOfCapsules, this.gainCapsuleSample.transform, "Item");
                this.gainCapsulesGroup.GetComponentsInChildren(this.allGainCapsules);
            }
        }

        /// <summary>
        /// Hides and clears capsules from startingIndex onward; 0 clears the whole pool.
        /// </summary>
        private void ClearGainCapsules(int startingIndex = 0)
        {
            for (int i = this.allGainCapsules.Count, count = startingIndex; count < i; count++)
            {
                SimulationEventEffectCapsule resource = this.allGainCapsules[count];
                resource.Clear();
                resource.UITransform.VisibleSelf = false;
            }
        }

        /// <summary>
        /// A negative delta picks the axis's left icon, and zero or a positive delta picks the
        /// right one. With several such effects, the icon follows the last one, while every
        /// localized line is added to the tooltip text.
        /// </summary>
        private void RefreshEffect_ModifyIdeologyAxis(ref SimulationEventEffectInfo info)
        {
            IdeologicalAxisUIMapper mapper = Utils.DataUtils.GetUIMapper<IdeologicalAxisUIMapper>(info.IdeologicalAxisDefinitionName);
            this.ideologyIcon.Texture = info.IdeologicalAxisDelta < 0 ? mapper.LeftIcon : mapper.RightIcon;
            ideologyTooltipString.AppendInNewLine(info.Localization);
        }

        /// <summary>
        /// Stores the civic name for the civics screen button and shows the effect's text.
        /// </summary>
        private void RefreshEffect_ForceCivicChoice(ref SimulationEventEffectInfo info)
        {
            this.civicDefinitionName = info.CivicName;
            this.civicChoiceLabel.Text = info.Localization;
        }

        /// <summary>
        /// itemIndex is the caller's counter, and the post-increment leaves it at the count of
        /// items used. The gain and misc methods below work the same way.
        /// </summary>
        private void RefreshEffect_Constructibles(ref SimulationEventEffectInfo info, ref int itemIndex)
        {
            NarrativeChoiceItem_ConstructibleItem resource = this.allConstructibleItems[itemIndex++];
            resource.Refresh(ref info);
            resource.UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// Each follow-up event adds one line to the shared trigger label text.
        /// </summary>
        private void RefreshEffect_TriggerNarrativeEvent(ref SimulationEventEffectInfo info)
        {
            triggerEventLabelString.AppendInNewLine(info.Localization);
        }

        private void RefreshEffect_Gain(ref SimulationEventEffectInfo info, ref int itemIndex)
        {
            SimulationEventEffectCapsule resource = this.allGainCapsules[itemIndex++];
            resource.Refresh(ref info);
            resource.UITransform.VisibleSelf = true;
        }

        private void RefreshEffect_Misc(ref SimulationEventEffectInfo info, ref int itemIndex)
        {
            SimulationEventEffectCapsule resource = this.allEffectCapsules[itemIndex++];
            resource.Refresh(ref info);
            resource.UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// Only size changes are forwarded, so the owner can recompute the item's preferred height.
        /// </summary>
        private void EffectsScrollViewContent_PositionOrSizeChanged(bool positionChanged, bool sizeChanged)
        {
            if (sizeChanged)
            {
                this.PreferredHeightChanged?.Invoke();
            }
        }

        /// <summary>
        /// Caps the scroll view at the effects group's height, so effects taller than the group
        /// scroll inside it.
        /// </summary>
        private void EffectsGroup_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            if (sizeChanged)
            {
                this.effectsScrollview.MaxHeight = this.effectsGroup.Height;
            }
        }

        /// <summary>
        /// Opens the civics screen set to show the civic stored by the last civic-choice effect.
        /// </summary>
        private void CivicsScreenButton_LeftClick(IUIButton source)
        {
            CivicsScreen civicScreen = WindowsUtils.GetWindow<CivicsScreen>();
            civicScreen.OpenCivicsOnShow(this.civicDefinitionName);
            civicScreen.ShowWindow();
        }

        private void Toggle_Switch(IUIToggle toggle, bool state)
        {
            Selection?.Invoke(this.choiceIndex);
        }

        #endregion

        /// <summary>
        /// Tooltip data for the ideology icon: the joined ideology lines and the bound choice.
        /// </summary>
        class IdeologyTooltipTarget : IDescriptionProvider, INarrativeEventChoiceProvider
        {
            public string Description { get; set; }
            public NarrativeEventChoice NarrativeEventChoice { get; set; }
        }
    }
}
