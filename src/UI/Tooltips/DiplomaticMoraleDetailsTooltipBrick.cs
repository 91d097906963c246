/*
 * Explains the diplomatic morale between two empires, using data fetched asynchronously. Bind
 * stores both empire indices and starts a tracked morale-details request through the effect mapper
 * service. BindRequestedData then receives the operation and writes the current and maximum
 * morale. It fills the over-time and instant change lists through RefreshLines, and shows the
 * affinity bonus group when a bonus exists. The two lists share one row template, but each keeps
 * its own row cache, which grows as needed. Unbind resets the indices to -1.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

using UnityEngine;


namespace Cyrotor.Mercury.UI.Tooltips
{
    public class DiplomaticMoraleDetailsTooltipBrick : AsyncTooltipBrick<DiplomaticMoraleDetailsAsyncOperation>
    {
        [SerializeField] UILabel valueLabel = null;

        [SerializeField] DiplomaticMoraleDetailsTooltipBrick_LineItem lineItemSample = null;

        [SerializeField] UILabel overTimeTitle = null;
        [SerializeField] UITransform overTimeLinesTable = null;
        /// <summary>
        /// Row cache for the over-time table. RefreshLines grows it on demand, and it is kept
        /// across binds.
        /// </summary>
        DiplomaticMoraleDetailsTooltipBrick_LineItem[] allOverTimeLines;

        [SerializeField] UILabel instantTitle = null;
        [SerializeField] UITransform instantLinesTable = null;
        DiplomaticMoraleDetailsTooltipBrick_LineItem[] allInstantLines;

        [Header("Gameplay Affinity Bonus")]
        [SerializeField] UITransform gameplayAffinityGroup;
        [SerializeField] UIImage gameplayAffinityPicto;
        [SerializeField] UILabel gameplayAffinityTitle;
        [SerializeField] UILabel gameplayAffinityHint;

        /// <summary>
        /// Empire indices from the last Bind, or -1 when unbound. BindRequestedData uses
        /// myEmpireIndex to pick the empire snapshot for the affinity section.
        /// </summary>
        int myEmpireIndex = -1;
        int otherEmpireIndex = -1;

        public override void Unbind()
        {
            this.myEmpireIndex = -1;
            this.otherEmpireIndex = -1;

            base.Unbind();
        }

        protected override bool Bind(string message, object target, object context)
        {
            if (base.Bind(message, target, context) == false)
                return false;

            var updatesProvider = target as IDiplomaticMoraleDetailsProvider;
            if (updatesProvider == null)
                return false;

            // Stored before the request starts because BindRequestedData reads myEmpireIndex when
            // the result arrives.
            this.myEmpireIndex = updatesProvider.MyEmpireIndex;
            this.otherEmpireIndex = updatesProvider.OtherEmpireIndex;

            var effectMapperService = Services.GetService<IEffectMapperService>();
            this.TrackAsyncOperation(effectMapperService.GetDiplomaticMoraleDetailsAsyncOperation(updatesProvider.MyEmpireIndex, updatesProvider.OtherEmpireIndex)
                .UponCompletion(OnAsyncOperationCompleted)
                .UponException(OnAsyncOperationFailed));


            // Returns true before any data exists; the labels are filled when the request result
            // is bound.
            return true;
        }

        protected override bool BindRequestedData(DiplomaticMoraleDetailsAsyncOperation request)
        {
            // The evaluation is read through a ref local, so its members are accessed in place.
            ref var data = ref request.DiplomaticMoralEvaluation;

            this.valueLabel.Text = Utils.TextUtils.Localize("%DiplomaticMoraleDetailsTooltipBrickValue",
                                                            data.Morale.Format(),
                                                            data.MaxMorale.Format(), false, false);

            {
                // A section's title and table are shown only when its count is positive, and
                // RefreshLines runs only then. An empty section keeps its previous rows, but they
                // are hidden.
                bool anyOverTimeValues = (data.DeltaOverTimeCount > 0);
                overTimeLinesTable.VisibleSelf = anyOverTimeValues;
                this.overTimeTitle.UITransform.VisibleSelf = anyOverTimeValues;
                if (anyOverTimeValues)
                {
                    RefreshLines(this.overTimeTitle,
                                 this.overTimeLinesTable,
                                 this.lineItemSample,
                                 ref this.allOverTimeLines,
                                 data.DeltaOverTime,
                                 data.DeltaOverTimeValues,
                                 data.DeltaOverTimeLines,
                                 data.DeltaOverTimeCount);
                }
            }

            {
                bool anyInstantValues = (data.DeltaInstantCount > 0);
                this.instantTitle.UITransform.VisibleSelf = anyInstantValues;
                instantLinesTable.VisibleSelf = anyInstantValues;
                if (anyInstantValues)
                {
                    RefreshLines(this.instantTitle,
                                 this.instantLinesTable,
                                 this.lineItemSample,
                                 ref this.allInstantLines,
                                 data.DeltaInstant,
                                 data.DeltaInstantValues,
                                 data.DeltaInstantLines,
                                 data.DeltaInstantCount);
                }
            }

            {
                // The affinity group appears only for a nonzero bonus. The hint shows the morale
                // without the bonus and the bonus itself. Example: default morale 60 with a bonus
                // of 10 gives a base value of 60 - 10 = 50 and a bonus of 10.
                bool isGameplayAffinityDefined = (data.BonusDefaultMoraleFromAffinity != 0);
                gameplayAffinityGroup.VisibleSelf = isGameplayAffinityDefined;
                if (isGameplayAffinityDefined)
                {
                    var defaultMorale = (data.DefaultMorale);
                    var bonusMoraleFromAffinity = (data.BonusDefaultMoraleFromAffinity);


                    // Reads the empire snapshot by ref at the index stored by Bind. Its faction
                    // definition name selects the gameplay orientation, whose mapper supplies the
                    // picto and title.
                    ref var snapshotEmpire = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.myEmpireIndex];

                    var orientation = Utils.GameUtils.GetGameplayOrientation(snapshotEmpire.CurrentFactionDefinitionName);
                    var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(orientation);
                    if (uiMapper != null)
                    {
                        this.gameplayAffinityPicto.Texture = uiMapper.GetImage(DataUtils.ImageSize.Picto);
                        this.gameplayAffinityTitle.Text = uiMapper.Title;
                    }
                    else
                    {
                        // Without a mapper, the picto is cleared and the title shows error text
                        // naming the orientation.
                        this.gameplayAffinityPicto.Texture = UITexture.None;
                        this.gameplayAffinityTitle.Text = Utils.TextUtils.ErrorText("Missing UIMapper \'" + orientation.ToString() + "\'");
                    }

                    string defaultMoraleValue = Utils.FormatUtils.FormatAmount(defaultMorale - bonusMoraleFromAffinity, addsSignForPositiveValues: false);
                    string bonusMoraleFromAffinityValue = Utils.FormatUtils.FormatAmount(bonusMoraleFromAffinity, addsSignForPositiveValues: false);

                    // Both values are passed as variables. The literal string given to Translate
                    // spells out the same two values.
                    this.gameplayAffinityHint.Text = Utils.TextUtils.StartLocalize("%DiplomaticMoraleDetailsTooltipBrickGameplayAffinityBonus")
                                                                .AddParam(defaultMoraleValue, addsToFormatStack: false)
                                                                .AddParam(bonusMoraleFromAffinityValue, addsToFormatStack: false)
                                                                .FormatAllParamsAsVariables()
                                                                .Translate("Default [Morale] War Support: " + defaultMoraleValue + "\nBonus from Affinity: " + bonusMoraleFromAffinityValue);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the section total into the title and makes sure at least count rows exist. It
        /// then fills the first count rows with a value and a line of text, and hides the rest.
        /// allItems is passed by ref so the caller's cache is replaced when the table grows.
        /// Example: with a cache of 2 and a count of 5, it reserves 5 children, re-reads the cache,
        /// fills rows 0 to 4 and hides any rows beyond.
        /// </summary>
        static void RefreshLines(UILabel title, UITransform table, DiplomaticMoraleDetailsTooltipBrick_LineItem sample, ref DiplomaticMoraleDetailsTooltipBrick_LineItem[] allItems, FixedPoint total, FixedPoint[] values, string[] lines, int count)
        {
            title.Text = Utils.GameUtils.Diplomacy.FormatMoraleGain(total);

            int itemIndex = 0;
            int itemCountMax = allItems?.Length ?? 0;
            // The table is touched only when the cache is too small. A larger cache is reused, and
            // its extra rows are hidden below.
            if (itemCountMax < count)
            {
                table.ReserveChildren(count, sample.transform, "Item");
                allItems = table.GetComponentsInChildren<DiplomaticMoraleDetailsTooltipBrick_LineItem>();
                itemCountMax = allItems.Length;
            }

            // Refresh all lines
            while (itemIndex < count)
            {
                var item = allItems[itemIndex];
                item.Value.Text = Utils.GameUtils.Diplomacy.FormatMoraleGain(values[itemIndex]);
                item.Line.Text = lines[itemIndex];
                // Row height follows the label's text height with margins, so multi-line text gets
                // room.
                item.UITransform.Height = item.Line.TextHeightWithMargins;
                item.UITransform.VisibleSelf = true;
                itemIndex++;
            }

            // Reset remaining items
            for (; itemIndex < itemCountMax; itemIndex++)
                allItems[itemIndex].UITransform.VisibleSelf = false;
        }
    }

    /// <summary>
    /// Row with a formatted morale change value and its description text.
    /// </summary>
    public class DiplomaticMoraleDetailsTooltipBrick_LineItem : UIComponent
    {
        public UILabel Value;
        public UILabel Line;
    }
}
