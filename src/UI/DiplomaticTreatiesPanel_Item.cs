/*
 * A UI item that shows one level of one diplomatic agreement category. Bind looks up the level's
 * UI mapper, falling back to the category's mapper for images, and fills in the title, pictures
 * and tooltip title. Refresh then applies the state for the current pass: interactivity, the arrow
 * toward the next level, the proposed or refused label, a timeout, style tags, the tooltip text
 * and failures, and a trespass hint for active cultural agreements. Refresh builds the tooltip on
 * the description stored by Bind, so Bind must come first. Load wires the button click, which
 * raises OnClick with the bound category and level.
 */
using System;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class DiplomaticTreatiesPanel_Item : UIComponent
    {
        /// <summary>
        /// Bind sets Invalid until the next Refresh supplies a real state; the numeric values are
        /// used as indices into StyleTagsPerState.
        /// </summary>
        public enum AgreementState
        {
            Invalid = 0,

            Available,
            Selected,
            Active,
            UpgradeProposed,
            UpgradeReceived,
            Unavailable,
        }
        
        public struct RefreshArgs
        {
            public AgreementState State;
            /// <summary>
            /// Compared with this item's level in RefreshArrow to decide where the arrow between
            /// levels is shown.
            /// </summary>
            public int CategoryLevel;
            /// <summary>
            /// A negative value means no empire refused; zero or more adds the refused label, the
            /// Refused style tag and a refusal line in the tooltip.
            /// </summary>
            public int RefusingEmpireIndex;
            /// <summary>
            /// A negative value means there is no timeout to show.
            /// </summary>
            public int RemainingTimeOut;
            public DiplomaticActionFailureFlags FailureFlags;
            public UIFailureFlags UIFailureFlags;
            /// <summary>
            /// State of the item one level above this one, read only when this item's level equals
            /// CategoryLevel.
            /// </summary>
            public AgreementState NextLevelState;
        }

        /// <summary>
        /// Tooltip data for the agreement: title and description from the base class, plus the
        /// level and category exposed for diplomacy ability bonuses.
        /// </summary>
        private class TooltipTarget : TitleAndDescription, IDiplomacyAbilityBonusProvider
        {
            public int Level;
            public AgreementCategory Category;

            int IDiplomacyAbilityBonusProvider.Level => Level;
            AgreementCategory IDiplomacyAbilityBonusProvider.Category => Category;

            public override void Clear()
            {
                base.Clear();

                Level = 0;
                Category = AgreementCategory.None;
            }
        }
        
        /// <summary>
        /// Feeds the trespass tooltip; it has no header but keeps the title visible, and its hint
        /// and orientation are rewritten in place by RefreshExpansionnistGroup.
        /// </summary>
        private class CanTrespassTooltipTarget : IGameplayOrientationHintProvider
        {
            string IGameplayOrientationHintProvider.Header => null;
            bool IGameplayOrientationHintProvider.IsTitleVisible => true;
            string IGameplayOrientationHintProvider.Hint => GameplayOrientationHint;
            GameplayOrientation IGameplayOrientationHintProvider.GameplayOrientation => GameplayOrientation;

            public string GameplayOrientationHint;
            public GameplayOrientation GameplayOrientation = GameplayOrientation.Undefined;

            public void Clear()
            {
                GameplayOrientation = GameplayOrientation.Undefined;
                GameplayOrientationHint = string.Empty;
            }
        }

        /// <summary>
        /// Raised from Button_LeftClick with the bound category and level.
        /// </summary>
        public event Action<AgreementCategory, int> OnClick;

        [SerializeField]
        private UILabel title;
        [SerializeField]
        private UIImage portrait;
        [SerializeField]
        private UIImage picto;
        [SerializeField]
        private UIImage pictoGlow;
        [SerializeField]
        private UILabel proposedLabel;
        [SerializeField]
        private UILabel timeoutLabel;
        [SerializeField]
        private StyleAdditionalTagListeners styleTagsListeners;
        [SerializeField]
        private UIButton button;
        [SerializeField]
        private UITooltip tooltip;
        [SerializeField]
        private UIImage nextArrow;
        [SerializeField]
        private StyleAdditionalTagListeners nextArrowStyleTagsListeners;
        [Header("Can Trespass")]
        [SerializeField]
        private UITransform canTrespassGroup;
        [SerializeField]
        private UITooltip canTrespassTooltip;
        [Header("Fx")]
        [SerializeField]
        private UIFx.UIFxRenderer proposedFx;
        [SerializeField]
        private UIFx.UIFxRenderer signedFx;

        /// <summary>
        /// Indexed by the integer value of AgreementState; only Selected, Active, UpgradeProposed,
        /// UpgradeReceived and Unavailable get a tag, so the Invalid and Available slots keep their
        /// default.
        /// </summary>
        private static readonly StaticString[] StyleTagsPerState;
        private static readonly StaticString UnbreakableStyleTags = new StaticString("Unbreakable");
        private static readonly StaticString TimeOutStyleTags = new StaticString("TimeOut");

        private TooltipTarget tooltipTarget = new TooltipTarget();
        private CanTrespassTooltipTarget canTrespassTooltipTarget = new CanTrespassTooltipTarget();
        
        private AgreementCategory agreementCategory = AgreementCategory.None;
        /// <summary>
        /// Stays -1 until Bind runs; it is not reset by Unbind.
        /// </summary>
        private int level = -1;
        /// <summary>
        /// True when this item is the lowest level of its section, which adds the Unbreakable style
        /// tag.
        /// </summary>
        private bool isLowestLevel = false;
        /// <summary>
        /// Localized once in Bind and reused on every RefreshTooltip as the start of the tooltip
        /// description.
        /// </summary>
        private string baseDescription = string.Empty;

        private AgreementState agreementState = AgreementState.Available;

        static DiplomaticTreatiesPanel_Item()
        {
            StyleTagsPerState = null;
            // The array length is the number of enum values, which works as an index range because
            // the values run without gaps from 0 (Invalid) to 6 (Unavailable).
            StyleTagsPerState = new StaticString[typeof(AgreementState).GetEnumValues().Length];
            StyleTagsPerState[(int)AgreementState.Selected] = new StaticString("Selected");
            StyleTagsPerState[(int)AgreementState.Active] = new StaticString("Active");
            StyleTagsPerState[(int)AgreementState.UpgradeProposed] = new StaticString("UpgradeProposed");
            StyleTagsPerState[(int)AgreementState.UpgradeReceived] = new StaticString("UpgradeReceived");
            StyleTagsPerState[(int)AgreementState.Unavailable] = new StaticString("Unavailable");
        }

        public AgreementState CurrentAgreementState => agreementState;

        public int Level => level;

        public void Bind(AgreementCategory category, int level, int lowestSectionLevel)
        {
            this.agreementCategory = category;
            this.level = level;
            // For example, with lowestSectionLevel 1, only the item bound with level 1 is marked
            // lowest.
            this.isLowestLevel = level == lowestSectionLevel;
            this.agreementState = AgreementState.Invalid;

            // The level mapper supplies the title and description; the category mapper is used
            // only as an image fallback.
            FindUIMappers(category, level, out UIMapper categoryUiMapper, out UIMapper levelUiMapper);

            // Without a level mapper the title becomes error text built from the category name, a
            // # and the level.
            title.Text = levelUiMapper?.Title ?? Utils.TextUtils.ErrorText($"{category} #{level}");
            portrait.Texture = FindPicto(levelUiMapper, categoryUiMapper, DataUtils.ImageSize.DiplomaticPortraitFrame);

            // The same texture is used for the picto and its glow.
            var pictoTexture = FindPicto(levelUiMapper, categoryUiMapper, DataUtils.ImageSize.Picto);
            this.picto.Texture = pictoTexture;
            this.pictoGlow.Texture = pictoTexture;

            tooltipTarget.Title = levelUiMapper?.Title ?? Utils.TextUtils.ErrorText($"{category} #{level}");
            tooltipTarget.Category = category;
            tooltipTarget.Level = level;

            // A missing level mapper leaves an error text in place of the description, which every
            // later tooltip refresh starts from.
            this.baseDescription = levelUiMapper != null ? Utils.TextUtils.Localize(levelUiMapper.Description) : Utils.TextUtils.ErrorText("Missing UIMapper");
            tooltip.Bind(TooltipUtils.DiplomaticAgreement, tooltipTarget);

            this.UITransform.VisibleSelf = true;
        }

        public void Unbind()
        {
            // Only the description and tooltip data are cleared; category, level and state keep
            // their last values.
            this.UITransform.VisibleSelf = false;
            this.baseDescription = string.Empty;
            tooltipTarget.Clear();
            tooltip.Unbind(true);
        }

        /// <summary>
        /// diplomaticActionInfo is used only for the influence cost shown in the tooltip failures.
        /// </summary>
        public void Refresh(ref DiplomaticActionInfo diplomaticActionInfo, ref RefreshArgs args)
        {
            agreementState = args.State;

            // Only Available and Selected items take input.
            UITransform.InteractiveSelf = IsInteractive(args.State);

            RefreshArrow(args.CategoryLevel, args.State, args.NextLevelState);

            // The label text is only changed in these three cases; in any other case it keeps
            // whatever text an earlier refresh set.
            if (args.State == AgreementState.UpgradeProposed)
                proposedLabel.Text = "%DiplomaticTreatiesPanelItemProposedTitle";
            else if (args.State == AgreementState.UpgradeReceived)
                proposedLabel.Text = "%DiplomaticTreatiesPanelItemReceivedTitle";
            else if (args.RefusingEmpireIndex >= 0)
                proposedLabel.Text = "%DiplomaticTreatiesPanelItemRefusedTitle";

            // A timeout is shown only for Available or Selected items; for example an
            // UpgradeProposed item with 3 remaining hides the label.
            bool anyTimeOut = (args.State == AgreementState.Available || args.State == AgreementState.Selected) && args.RemainingTimeOut >= 0;
            timeoutLabel.UITransform.VisibleSelf = anyTimeOut;
            if (anyTimeOut)
                timeoutLabel.Text = Utils.FormatUtils.FormatDuration(args.RemainingTimeOut, true);

            // Called after anyTimeOut is known so the TimeOut style tag matches the label's
            // visibility.
            RefreshStyleTags(args.State, args.RefusingEmpireIndex, anyTimeOut);

            RefreshTooltip(diplomaticActionInfo, args.RefusingEmpireIndex, args.FailureFlags, args.UIFailureFlags);

            RefreshExpansionnistGroup(args.State);
        }

        public void TriggerProposedFx()
        {
            proposedFx.StartUIFx();
        }

        public void TriggerSignedFx()
        {
            signedFx.StartUIFx();
        }

        protected override void Load()
        {
            // Button and trespass tooltip are loaded before base.Load so the click subscription
            // and binding below act on loaded components.
            button.LoadIfNecessary();
            canTrespassTooltip.LoadIfNecessary();
            base.Load();
            button.LeftClick += Button_LeftClick;
            styleTagsListeners.Reload();
            nextArrowStyleTagsListeners.Reload();
            // The trespass tooltip is bound once for the loaded lifetime;
            // RefreshExpansionnistGroup only changes the target's fields.
            canTrespassTooltip.Bind(TooltipUtils.GameplayOrientationHint, canTrespassTooltipTarget);
        }

        protected override void Unload()
        {
            // Teardown unbinds, unloads listeners and unsubscribes before base.Unload, reversing
            // Load.
            canTrespassTooltip.Unbind(true);
            styleTagsListeners.Unload();
            nextArrowStyleTagsListeners.Unload();
            button.LeftClick -= Button_LeftClick;
            base.Unload();
        }

        /// <summary>
        /// Returns the level mapper's image for the given size, or the category mapper's image, or
        /// UITexture.None if neither mapper exists or has one.
        /// </summary>
        private static UITexture FindPicto(UIMapper uiMapper, UIMapper uiMapperFallback, StaticString imageSize)
        {
            UITexture image = UITexture.None;
            image = uiMapper?.GetImage(imageSize) ?? UITexture.None;
            if (image == UITexture.None)
            {
                // try to fall back to category
                image = uiMapperFallback?.GetImage(imageSize) ?? UITexture.None;
            }

            return image;
        }

        private static bool IsInteractive(AgreementState state)
        {
            return state == AgreementState.Available || state == AgreementState.Selected;
        }

        /// <summary>
        /// Rebuilds the tag set from scratch each time; for example an Active lowest-level item
        /// refused by an empire gets Active, Unbreakable and Refused.
        /// </summary>
        private void RefreshStyleTags(AgreementState state, int refusingEmpireIndex, bool anyTimeOut)
        {
            styleTagsListeners.ClearTags(false);
            styleTagsListeners.AddTag(StyleTagsPerState[(int)state]);
            if (isLowestLevel)
                styleTagsListeners.AddTag(UnbreakableStyleTags);
            if (refusingEmpireIndex >= 0)
                styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Refused);
            if (anyTimeOut)
                styleTagsListeners.AddTag(TimeOutStyleTags);
            styleTagsListeners.ApplyTags(false);
        }

        /// <summary>
        /// With categoryLevel 3, items at levels 0 and 1 show a plain arrow, level 2 shows it
        /// reversed and highlighted when Selected, level 3 shows it only if the next level is
        /// Available or under negotiation, and level 4 and above hide it.
        /// </summary>
        private void RefreshArrow(int categoryLevel, AgreementState state, AgreementState nextLevelState)
        {
            bool visible = false;
            bool highlighted = false;
            bool reversed = false;
            if (this.level < categoryLevel - 1)
            {
                visible = true;
            }
            else if (this.level == categoryLevel - 1)
            {
                // the last (or the only) item with has reverted arrow if being acquired
                visible = true;
                if (state == AgreementState.Selected)
                {
                    highlighted = true;
                    reversed = true;
                }
            }
            else if (this.level == categoryLevel)
            {
                // the item after the last one has arrow if available to select, or negotiation is in progress
                highlighted = nextLevelState == AgreementState.Selected || nextLevelState == AgreementState.UpgradeProposed || nextLevelState == AgreementState.UpgradeReceived;
                // Available gives a plain arrow; Selected, UpgradeProposed and UpgradeReceived
                // give a highlighted one; any other next state hides it.
                visible = nextLevelState == AgreementState.Available || highlighted;
            }

            this.nextArrow.UITransform.VisibleSelf = visible;

            // Arrow tags are only rebuilt while it is visible; a hidden arrow keeps its previous
            // tags until it shows again.
            if (visible)
            {
                nextArrowStyleTagsListeners.ClearTags(false);
                if (highlighted)
                    nextArrowStyleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted);
                if (reversed)
                    nextArrowStyleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Reversed);
                nextArrowStyleTagsListeners.ApplyTags(false);
            }
        }

        private void RefreshTooltip(DiplomaticActionInfo diplomaticActionInfo, int refusingEmpireIndex, DiplomaticActionFailureFlags failureFlags, UIFailureFlags uiFailureFlags)
        {
            // The other empire comes from the diplomatic cursor snapshot, so this reflects the
            // relation currently opened in the panel.
            int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherEmpireIndex;
            int numberTurnsBeforeCanProposeAgain = 0;
            // The turn count is looked up only when the already-one-proposal flag is set;
            // otherwise the parameter formats a duration of 0.
            if ((failureFlags & DiplomaticActionFailureFlags.DiplomaticActionAlreadyOneProposal) != DiplomaticActionFailureFlags.None)
                numberTurnsBeforeCanProposeAgain = Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex].NumberOfTurnsBeforeCanProposeAgain;

            // The shared StringBuilder is cleared before use and read into Description before
            // anything else can reuse it.
            Utils.GameUtils.StringBuilder.Clear();
            Utils.GameUtils.StringBuilder.Append(this.baseDescription);
            if (refusingEmpireIndex >= 0)
            {
                Utils.GameUtils.StringBuilder
                     .AppendInNewLine(Utils.TextUtils.Localize("%DiplomaticPropositionRefusedBy", Utils.GameUtils.GetEmpireName(refusingEmpireIndex)));
            }

            tooltipTarget.Description = Utils.GameUtils.StringBuilder.ToString();
            // Both flag sets are written as text, one per line, for debugging.
            tooltipTarget.DebugInfo = failureFlags.ToString() + "\n" + uiFailureFlags.ToString();

            // Failure entries come from the action flags, then parameters for the proposal wait
            // and influence cost are attached, then UI flags are added before translation.
            tooltipTarget.Failures = FailureUtils.GenerateFailures(failureFlags)
                                                 .AppendParam(DiplomaticActionFailureFlags.DiplomaticActionAlreadyOneProposal, Utils.FormatUtils.FormatDuration(numberTurnsBeforeCanProposeAgain, true))
                                                 .AppendParam(DiplomaticActionFailureFlags.DiplomaticActionNoRemainingInfluence, diplomaticActionInfo.InfluenceCostForEmpire.Format())
                                                 .GenerateFailures(uiFailureFlags)
                                                 .Translate();
        }
        
        private void RefreshExpansionnistGroup(AgreementState state)
        {
            // Any other category or state hides the group and resets its tooltip data, so a stale
            // hint is not shown later.
            if (agreementCategory != AgreementCategory.CulturalAgreementsCategory || state != AgreementState.Active)
            {
                canTrespassGroup.VisibleSelf = false;
                canTrespassTooltipTarget.Clear();
                return;
            }

            // check if either me or the other guy is an expansionist with the ExoticAbility
            int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherEmpireIndex;
            // Both entries are taken by reference and only read.
            ref var local = ref Utils.GameUtils.GetCurrentEmpireInfo();
            ref var other = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[otherEmpireIndex];
            
            bool iCanTrespass = (local.ExoticAbilityFlags & ExoticAbilityFlags.CanTrespass) != 0;
            bool theyCanTrespass = (other.ExoticAbilityFlags & ExoticAbilityFlags.CanTrespass) != 0;
            bool anyCanTrespass = iCanTrespass || theyCanTrespass;
            canTrespassGroup.VisibleSelf = anyCanTrespass;
            if (!anyCanTrespass)
                return;

            // The key depends on who can trespass: both, only the local empire, or only the other
            // one.
            string loc = iCanTrespass && theyCanTrespass ? "%GameplayOrientationHintCanTrespassBoth"
                       : iCanTrespass ? "%GameplayOrientationHintCanTrespassMe"
                       : "%GameplayOrientationHintCanTrespassThem"
                       ;
            var locWorker = Utils.TextUtils.StartLocalize(loc);
            // Parameters are added local first, then other, so the both-case key receives two
            // empire names in that order.
            if (iCanTrespass)
                locWorker.AddParam(Utils.GameUtils.GetEmpireName(local.EmpireIndex));
            if (theyCanTrespass)
                locWorker.AddParam(Utils.GameUtils.GetEmpireName(other.EmpireIndex));

            canTrespassTooltipTarget.GameplayOrientationHint = locWorker.Translate(null);
            // The orientation follows the local empire's faction when it can trespass, otherwise
            // the other empire's.
            canTrespassTooltipTarget.GameplayOrientation = Utils.GameUtils.GetGameplayOrientation(iCanTrespass ? local.CurrentFactionDefinitionName : other.CurrentFactionDefinitionName);
        }

        /// <summary>
        /// The level is cast to the category's own agreement enum; an unknown category leaves
        /// levelUiMapper null, which leads to the error texts in Bind.
        /// </summary>
        private void FindUIMappers(AgreementCategory category, int level, out UIMapper categoryUiMapper, out UIMapper levelUiMapper)
        {
            categoryUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(category);

            switch (category)
            {
                case AgreementCategory.EconomicalAgreementsCategory:
                    levelUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((EconomicalAgreements)level);
                    break;
                case AgreementCategory.InformationAgreementsCategory:
                    levelUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((InformationAgreements)level);
                    break;
                case AgreementCategory.CulturalAgreementsCategory:
                    levelUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((CulturalAgreements)level);
                    break;
                case AgreementCategory.MilitaryAgreementsCategory:
                    levelUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((MilitaryAgreements)level);
                    break;
                default:
                    levelUiMapper = null;
                    break;
            }
        }

        private void Button_LeftClick(IUIButton source)
        {
            // The tutorial controller is told about the interaction before listeners handle the
            // click.
            Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
            OnClick?.Invoke(agreementCategory, this.Level);
        }
    }
}
