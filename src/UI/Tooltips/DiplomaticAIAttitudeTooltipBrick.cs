/*
 * Shows an AI empire's attitude: a title and description for its behaviour state, a trust trend
 * title, a superiority bucket title, and two lists of modifier rows, one for superiority and one
 * for trust. The static constructor builds the localization key tables that Bind and the modifier
 * rows read by index. RefreshModifiers first counts the entries of each kind, grows the two item
 * pools from modifierItemSample, fills the rows in entry order, and then hides the leftover rows
 * along with any empty group and its separator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI.Tooltips {
	using static Cyrotor.Mercury.UI.Utils;
    public class DiplomaticAIAttitudeTooltipBrick: TooltipBrick {
        #region Fields

        /// <summary>
        /// Indexed by (int)RelationTendency, so this relies on the enum's values running from 0
        /// without gaps, since the table has one key per name.
        /// </summary>
        public static readonly string[] TrustTitleByValue;
        public static readonly string[] DiplomaticScoreModifierTitlesByValue;
        /// <summary>
        /// The thresholds must stay in ascending order, starting at 0, for RefreshSuperiority's
        /// walk to work.
        /// </summary>
        public static readonly KeyValuePair<float, string>[] SuperiorityTitleByThreshold;

        [SerializeField]
        private global::Cyrotor.UI.Renderers.UILabel attitudeTitle;
        [SerializeField]
        private global::Cyrotor.UI.Renderers.UILabel attitudeDescription;

        [SerializeField]
        private global::Cyrotor.UI.Renderers.UILabel trustTitle;
        [SerializeField]
        private global::Cyrotor.UI.UITransform trustSeparator;
        [SerializeField]
        private global::Cyrotor.UI.UITransform trustModifiersGroup;

        [SerializeField]
        private global::Cyrotor.UI.Renderers.UILabel superiorityTitle;
        [SerializeField]
        private global::Cyrotor.UI.UITransform superioritySeparator;
        [SerializeField]
        private global::Cyrotor.UI.UITransform superiorityModifiersGroup;

        [SerializeField]
        private DiplomaticAIAttitudeTooltipBrick_ModifierItem modifierItemSample;

        /// <summary>
        /// Pools of rows that grow but never shrink; rows not in use are hidden rather than
        /// destroyed.
        /// </summary>
        private List<DiplomaticAIAttitudeTooltipBrick_ModifierItem> allTrustModifierItems = new List<DiplomaticAIAttitudeTooltipBrick_ModifierItem>();
        private List<DiplomaticAIAttitudeTooltipBrick_ModifierItem> allSuperiorityModifierItems = new List<DiplomaticAIAttitudeTooltipBrick_ModifierItem>();

        #endregion

        static DiplomaticAIAttitudeTooltipBrick() {
            SuperiorityTitleByThreshold = new KeyValuePair<float, string>[] {
                new KeyValuePair<float, string>(0.0f, "%DiplomaticAIAttitudeTooltipBrickSuperiorityMuchWeaker"),
                new KeyValuePair<float, string>(0.2f, "%DiplomaticAIAttitudeTooltipBrickSuperiorityWeaker"),
                new KeyValuePair<float, string>(0.4f, "%DiplomaticAIAttitudeTooltipBrickSuperiorityEven"),
                new KeyValuePair<float, string>(0.6f, "%DiplomaticAIAttitudeTooltipBrickSuperiorityStronger"),
                new KeyValuePair<float, string>(0.8f, "%DiplomaticAIAttitudeTooltipBrickSuperiorityMuchStronger"),
            };

            int numberOfTrustTitles = Enum.GetNames(typeof(Cyrotor.Mercury.Data.AI.RelationTendency)).Length;
            DiplomaticAIAttitudeTooltipBrick.TrustTitleByValue = new string[numberOfTrustTitles];
            for( int i = 0; i < numberOfTrustTitles; ++i )
            {
                // The key is built from the enum member's name: a member named X gives
                // "%AIBehaviourStateTrendXTitle".
                DiplomaticAIAttitudeTooltipBrick.TrustTitleByValue[i] = $"%AIBehaviourStateTrend{(Cyrotor.Mercury.Data.AI.RelationTendency)i}Title";
            }

            string[] scoreModifierNames = Enum.GetNames(typeof(DiplomaticScoreModifier));
            int numberOfModifiers = scoreModifierNames?.Length ?? 0;
            DiplomaticAIAttitudeTooltipBrick.DiplomaticScoreModifierTitlesByValue = new string[numberOfModifiers];
            for( int i = 0; i < numberOfModifiers; ++i )
            {
                // Enum.GetNames returns the names in value order, so index i matches
                // (int)ScoreModifier only if the values run from 0 without gaps.
                DiplomaticAIAttitudeTooltipBrick.DiplomaticScoreModifierTitlesByValue[i] = $"%DiplomaticScoreModifier{scoreModifierNames[i]}Title";
            }
        }

        #region Methods

        public override void Unbind() {
            // Every pooled row is hidden but kept for reuse.
            DiplomaticAIAttitudeTooltipBrick.ClearItems(this.allTrustModifierItems, startIndex: 0);
            DiplomaticAIAttitudeTooltipBrick.ClearItems(this.allSuperiorityModifierItems, startIndex: 0);

            base.Unbind();
        }

        protected override bool Bind(string message, object target, object context) {
            if (base.Bind(message, target, context) == false) {
                return false;
            }

            IDiplomaticAIAttitudeProvider diplomaticAIAttitudeProvider = target as IDiplomaticAIAttitudeProvider;
            if (diplomaticAIAttitudeProvider == null) {
                return false;
            }

            // NOTE: Does not make sense to display a tooltip if we're at peace AND we have never seen them.
            if (diplomaticAIAttitudeProvider.BehaviourState == AIBehaviourState.UnknownWithNoPreviousAgreement || diplomaticAIAttitudeProvider.BehaviourState == AIBehaviourState.None) {
                return false;
            }

            this.RefreshAttitude(diplomaticAIAttitudeProvider.BehaviourState);
            this.trustTitle.Text = DiplomaticAIAttitudeTooltipBrick.TrustTitleByValue[(int)diplomaticAIAttitudeProvider.TrustTrend];

            // Clamping keeps the ratio at or above 0, the first threshold, so RefreshSuperiority
            // always finds a bucket and never indexes -1.
            this.RefreshSuperiority(UnityEngine.Mathf.Clamp01(diplomaticAIAttitudeProvider.SuperiorityScore));
            this.RefreshModifiers(diplomaticAIAttitudeProvider.FeedbackEntries, diplomaticAIAttitudeProvider.FeedbackEntriesLength);

            return true;
        }

        /// <summary>
        /// Every superiority entry is counted, but a trust entry is skipped when both its type and
        /// its archetype are None. RefreshModifiers must use the same rule, or its row indices will
        /// not match these counts.
        /// </summary>
        private static void CountModifiers(DiplomaticScoreModifierEntry[] feedbackEntries, int feedbackEntriesLength, out int numberOfSuperiorityModifiers, out int numberOfTrustModifiers) {
            // Precounting stuff to avoid re-instantiation / deletion
            numberOfSuperiorityModifiers = 0;
            numberOfTrustModifiers = 0;
            
            for (int i = 0; i < feedbackEntriesLength; ++i) {
                ref DiplomaticScoreModifierEntry modifierEntry = ref feedbackEntries[i];
                if (modifierEntry.IsSuperiorityModifier) {
                    ++numberOfSuperiorityModifiers;
                } else if (IsNoneArchetype(modifierEntry)) {
                    // Do not count if archetype is none
                    continue;
                } else {
                    ++numberOfTrustModifiers;
                }
            }
        }

        /// <summary>
        /// Hides the rows from startIndex to the end of the list and leaves the earlier ones
        /// untouched.
        /// </summary>
        private static void ClearItems(List<DiplomaticAIAttitudeTooltipBrick_ModifierItem> items, int startIndex) {
            // Hiding the unused modifier items only
            int numberOfTrustModifierItems = items.Count;
            for (int i = startIndex; i < numberOfTrustModifierItems; ++i) {
                items[i].UITransform.VisibleSelf = false;
            }
        }

        private static void UpdateGroupAndSeparator(global::Cyrotor.UI.UITransform separator, global::Cyrotor.UI.UITransform group, int numberOfItems) {
            // The separator and the group share one visibility, shown only when at least one row
            // exists.
            bool grpVisible = numberOfItems > 0;
            group.VisibleSelf = grpVisible;
            separator.VisibleSelf = grpVisible;
        }

        private static bool IsNoneArchetype(DiplomaticScoreModifierEntry entry) {
            return entry.ModifierType == DiplomaticScoreModifierType.None && entry.Archetype == Archetype.None;
        }

        #region Refreshing Method

        /// <summary>
        /// Without a UI mapper, error text is shown in place of the title and description.
        /// </summary>
        private void RefreshAttitude(AIBehaviourState behaviourState) {
            UIMapper uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(behaviourState);
            if (uiMapper != null) {
                this.attitudeTitle.Text = uiMapper.Title;
                this.attitudeDescription.Text = uiMapper.Description;
            } else {
                this.attitudeTitle.Text = TextUtils.ErrorText(behaviourState.ToString());
                this.attitudeDescription.Text = TextUtils.ErrorText("Missing UIMapper");
            }
        }

        /// <summary>
        /// Walks the ascending thresholds, keeping the last one at or below the ratio and stopping
        /// at the first one above it: 0.5 selects the 0.4 bucket, and both 0.8 and 1.0 select the
        /// last one.
        /// </summary>
        private void RefreshSuperiority(float ratio) {
            int numberOfThresholds = SuperiorityTitleByThreshold.Length;
            int correspondingThreshold = -1;
            for (int i = 0; i < numberOfThresholds; ++i) {
                ref KeyValuePair<float, string> thresholdAndTitle = ref SuperiorityTitleByThreshold[i];

                if (ratio < thresholdAndTitle.Key) {
                    break;
                } else {
                    correspondingThreshold = i;
                }
            }

            this.superiorityTitle.Text = SuperiorityTitleByThreshold[correspondingThreshold].Value;
        }

        private void RefreshModifiers(DiplomaticScoreModifierEntry[] feedbackEntries, int feedbackEntriesLength) {
            int numberOfSuperiorityModifiers, numberOfTrustModifiers;
            DiplomaticAIAttitudeTooltipBrick.CountModifiers(feedbackEntries, feedbackEntriesLength, out numberOfSuperiorityModifiers, out numberOfTrustModifiers);

            // Reserving items if needed
            this.ReserveModifierItems(superiorityModifiersGroup, this.allSuperiorityModifierItems, numberOfSuperiorityModifiers);
            // Both pools are grown before the loop so that the indexed reads below stay in range.
            this.ReserveModifierItems(trustModifiersGroup, this.allTrustModifierItems, numberOfTrustModifiers);

            // Refreshing modifiers
            int iSup = 0;
            int iTrus = 0;
            for (int i = 0; i < feedbackEntriesLength; ++i) {
                ref DiplomaticScoreModifierEntry modifierEntry = ref feedbackEntries[i];
                // Same skip rule as CountModifiers, so iSup and iTrus end equal to the counted
                // totals.
                if (modifierEntry.IsSuperiorityModifier == false && IsNoneArchetype(modifierEntry)) {
                    continue;
                }

                DiplomaticAIAttitudeTooltipBrick_ModifierItem modifierItem;
                if (modifierEntry.IsSuperiorityModifier == false) {
                    modifierItem = this.allTrustModifierItems[iTrus++];
                } else {
                    modifierItem = this.allSuperiorityModifierItems[iSup++];
                }
                modifierItem.Refresh(ref modifierEntry);
                modifierItem.UITransform.VisibleSelf = true;
            }

            // Rows left over from a previous, longer list are hidden, starting where this fill
            // stopped.
            DiplomaticAIAttitudeTooltipBrick.ClearItems(this.allSuperiorityModifierItems, startIndex: iSup);
            DiplomaticAIAttitudeTooltipBrick.UpdateGroupAndSeparator(this.superioritySeparator, this.superiorityModifiersGroup, numberOfSuperiorityModifiers);

            DiplomaticAIAttitudeTooltipBrick.ClearItems(this.allTrustModifierItems, startIndex: iTrus);
            DiplomaticAIAttitudeTooltipBrick.UpdateGroupAndSeparator(this.trustSeparator, this.trustModifiersGroup, numberOfTrustModifiers);
        }

        /// <summary>
        /// Grows the group's children only when the pool is too small, then reads the list back
        /// from the group's children; the return value is the number of rows available.
        /// </summary>
        private int ReserveModifierItems(global::Cyrotor.UI.UITransform group, List<DiplomaticAIAttitudeTooltipBrick_ModifierItem> allItems, int count) {
            int numberOfItems = allItems.Count;
            if (numberOfItems < count) {
                group.ReserveChildren(count, this.modifierItemSample.transform, nameTemplate: "Item");
                group.GetComponentsInChildren<DiplomaticAIAttitudeTooltipBrick_ModifierItem>(allItems);
                numberOfItems = count;
            }
            return numberOfItems;
        }
        #endregion

        #endregion
    }

    public class DiplomaticAIAttitudeTooltipBrick_ModifierItem: global::Cyrotor.UI.UIComponent {
        #region Fields

        [Header("Superiority Pictos")]
        [SerializeField]
        private global::Cyrotor.UI.UITexture pictoSuperiorityPositiveImpact = global::Cyrotor.UI.UITexture.None;
        [SerializeField]
        private global::Cyrotor.UI.UITexture pictoSuperiorityNegativeImpact = global::Cyrotor.UI.UITexture.None;
        [SerializeField]
        private global::Cyrotor.UI.UITexture pictoSuperiorityNeutralImpact = global::Cyrotor.UI.UITexture.None;

        [Header("Trust Pictos")]
        [SerializeField]
        private global::Cyrotor.UI.UITexture pictoTrustPositiveImpact = global::Cyrotor.UI.UITexture.None;
        [SerializeField]
        private global::Cyrotor.UI.UITexture pictoTrustNegativeImpact = global::Cyrotor.UI.UITexture.None;
        [SerializeField]
        private global::Cyrotor.UI.UITexture pictoTrustNeutralImpact = global::Cyrotor.UI.UITexture.None;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel description;
        [SerializeField]
        private Cyrotor.UI.Renderers.UIImage picto;

        #endregion

        #region Methods

        /// <summary>
        /// Picks the description by modifier type: a failure turns its log name into translated
        /// failure text, a score uses the title key from the static table, and None shows the
        /// archetype's title.
        /// </summary>
        public void Refresh(ref DiplomaticScoreModifierEntry modifierEntry) {
            switch (modifierEntry.ModifierType) {
                case DiplomaticScoreModifierType.Failure:
                    this.description.Text = modifierEntry.LogName
                        .GenerateFailures<LogNames>()
                        .Translate();
                    break;
                case DiplomaticScoreModifierType.Score:
                    this.description.Text = DiplomaticAIAttitudeTooltipBrick.DiplomaticScoreModifierTitlesByValue[(int)modifierEntry.ScoreModifier];
                    break;
                case DiplomaticScoreModifierType.None:
                    this.description.Text = TextUtils.Localize("%DiplomaticAIAttitudeTooltipBrickModifiersArchetype",
                        DataUtils.EnumUIMappers.GetEnumUIMapper(modifierEntry.Archetype)?.Title ?? TextUtils.ErrorText(modifierEntry.Archetype.ToString()));
                    break;
            }

            // The sign of Impact, with a dead zone of float.Epsilon, picks a positive, negative or
            // neutral picto: 0.5 is positive and 0 is neutral.
            if (modifierEntry.Impact > float.Epsilon) {
                this.picto.Texture = modifierEntry.IsSuperiorityModifier ?
                    this.pictoSuperiorityPositiveImpact :
                    this.pictoTrustPositiveImpact;
            } else if (modifierEntry.Impact < -float.Epsilon) {
                this.picto.Texture = modifierEntry.IsSuperiorityModifier ?
                    this.pictoSuperiorityNegativeImpact :
                    this.pictoTrustNegativeImpact;
            } else {
                this.picto.Texture = modifierEntry.IsSuperiorityModifier ?
                    this.pictoSuperiorityNeutralImpact :
                    this.pictoTrustNeutralImpact;
            }
            // The image is disabled when the chosen texture is not defined, for example when it
            // keeps its None default.
            this.picto.enabled = this.picto.TextureRef.IsDefined;
        }

        #endregion
    }
}
