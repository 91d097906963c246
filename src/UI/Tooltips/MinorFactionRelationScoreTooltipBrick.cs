/*
 * Describes the relation between one major empire and one minor faction. It shows the current
 * patronage level title, the cultural proximity, the major's score against the maximum, its rank
 * among patrons, and an asynchronously fetched breakdown of the relation score. Bind fills the
 * synchronous labels from the target's providers and the game snapshot, then starts the evaluation
 * through the effect mapper service. BindRequestedData writes the breakdown lines once the
 * operation finishes.
 */
using System;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using static Cyrotor.Mercury.Data.Simulation.MinorPatronageGaugeLevel;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class MinorFactionRelationScoreTooltipBrick : AsyncTooltipBrick<MinorFactionRelationEvaluationAsyncOperation>
    {
        private const string KeyRanking = "%PatronageGaugeTooltipPositionDescription";

        [SerializeField]
        private UILabel levelLabel = null;

        [SerializeField]
        private UILabel proximityLabel = null;

        [SerializeField]
        private UILabel relationScoreLabel = null;

        [SerializeField]
        private UILabel positionLabel = null;

        [SerializeField]
        private UILabel breakdownLines = null;

        protected override bool Bind(string message, object target, object context)
        {
            if (!base.Bind(message, target, context))
            {
                return false;
            }

            var minorRelationProvider = target as IMinorRelationProvider;
            var patronageScoresProvider = target as IMinorPatronageScoresProvider;
            var patronageLevelProvider = target as IMinorPatronageLevelProvider;

            // The target must implement all three provider interfaces; if any is missing, the bind
            // fails without a warning.
            if (minorRelationProvider == null ||  patronageScoresProvider == null || patronageLevelProvider == null)
            {
                return false;
            }

            // Both indices are validated before they are used to index the snapshot and score
            // arrays below.
            var major = minorRelationProvider.MajorEmpireIndex;
            if (!Utils.GameUtils.IsMajorEmpire(major))
            {
                Diagnostics.LogWarning($"Expected MajorEmpire index, got {major}");
                return false;
            }

            var minor = minorRelationProvider.MinorEmpireIndex;
            if (!Utils.GameUtils.IsMinorEmpire(minor))
            {
                Diagnostics.LogWarning($"Expected MinorEmpire index, got {minor}");
                return false;
            }

            var minorName = Utils.GameUtils.GetEmpireName(minor, EmpireColor.Dark, false, false);
            var majorName = Utils.GameUtils.GetEmpireName(major, EmpireColor.Dark, false, false);

            // Level mapper
            var patronageLevelUIMapper = Utils.DataUtils.GetUIMapper(patronageLevelProvider.MinorPatronageGaugeLevel.Descriptor.ElementName);
            // Without a UI mapper, the label falls back to an error text built from the level
            // descriptor name.
            this.levelLabel.Text = patronageLevelUIMapper?.Title ?? Utils.TextUtils.ErrorText(patronageLevelProvider.MinorPatronageGaugeLevel.Descriptor.ElementName.ToString());

            // Proximity
            ref CulturalProximityInfo cultureSimilarity = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[minor].IdeologyInfo.CulturalProximityPerEmpire.Data[major];
            string culturalProximityName = Utils.DataUtils.GetUIMapper<CulturalProximityUIMapper>(cultureSimilarity.CulturalProximityDefinitionName)?.MinorFactionAttitude ?? Utils.TextUtils.ErrorText(cultureSimilarity.CulturalProximityDefinitionName.ToString());
            this.proximityLabel.Text = Utils.TextUtils.Localize(culturalProximityName, minorName, majorName, true, true);

            // Relation
            FixedPoint score = patronageScoresProvider.PatronageRelationWithMajors[major].PatronageStock;
            FixedPoint targetScore = minorRelationProvider.MaximumRelationScore;

            // Turns the position in the ranking into a rank counted from the end. With 4 patrons,
            // index 3 becomes rank 1 and index 0 becomes rank 4. A major absent from the ranking
            // gets -1 from IndexOf, which gives Length + 1.
            int rankOfMajor = Array.IndexOf(patronageScoresProvider.RankedMajorEmpirePatrons, major);
            rankOfMajor = patronageScoresProvider.RankedMajorEmpirePatrons.Length - rankOfMajor;
            string rank = Utils.FormatUtils.FormatRank(rankOfMajor);

            // Position
            positionLabel.Text = Utils.TextUtils.Localize(KeyRanking, rank, true);

            relationScoreLabel.Text = Utils.TextUtils.ColorizeText(Utils.FormatUtils.FormatRatio(score, targetScore, Rounding.Zero), TextUtils.VariableColorHexa);

            var effectMapperService = Services.GetService<IEffectMapperService>();

            this.TrackAsyncOperation(effectMapperService
                    .GetMinorFactionRelationEvaluationAsyncOperation(minor, major)
                    .UponCompletion(this.OnAsyncOperationCompleted)
                    .UponException(this.OnAsyncOperationFailed));

            return true;
        }

        /// <inheritdoc/>
        protected override bool BindRequestedData(MinorFactionRelationEvaluationAsyncOperation request)
        {
            // Shared static builder, cleared before use.
            Utils.GameUtils.StringBuilder.Clear();
            int lineCount = request.PropertyBreakdownOutput.Lines.Count;
            for (int i = 0; i < lineCount; i++)
            {
                PropertyBreakdownOutput.LineData lineData = request.PropertyBreakdownOutput.Lines[i];
                Utils.GameUtils.StringBuilder.AppendInNewLine(lineData.Line, "\n");
            }
            this.breakdownLines.Text = Utils.GameUtils.StringBuilder.ToString();
            // An empty breakdown only hides this label; the method returns true either way.
            this.breakdownLines.UITransform.VisibleSelf = Utils.GameUtils.StringBuilder.Length > 0;

            return true;
        }
    }
}
