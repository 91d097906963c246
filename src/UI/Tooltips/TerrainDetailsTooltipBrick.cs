/*
 * Fills the terrain details tooltip for the tile under the cursor from an asynchronous
 * world-position evaluation. Bind checks that the cursor controller exists and has started and
 * that the highlighted tile is explored, then requests the evaluation from the effect mapper
 * service and hands it to the base class to track, with completion and exception callbacks.
 * BindRequestedData takes the evaluation result and, together with the game and zone-of-control
 * snapshots, sets district health and fortification bars, special effects, ruin or
 * inactive-district tips, the movement cost text, the visible army on the tile and zone-of-control
 * movement warnings.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
    public class TerrainDetailsTooltipBrick : AsyncTooltipBrick<EffectMapper.WorldPositionAsyncOperation>
    {
        protected override bool Bind(string message, object target, object context)
        {
            base.Bind(message, target, context);

            // Is presentationCursorController initialized?
            if (Presentation.Presentation.PresentationCursorController == null || Presentation.Presentation.PresentationCursorController.HasBeenStarted == false)
            {
                return false;
            }

            // Are we in un-explored fog?
            if (Presentation.Presentation.PresentationVisibilityController.IsTileExplored(Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition) == false)
            {
                return false;
            }

            // Enqueue the operation
            EffectMapper.IEffectMapperService effectMapperService = Services.GetService<EffectMapper.IEffectMapperService>();
            // Bind returns true once the request is tracked; none of the labels are filled here,
            // only in BindRequestedData from the result.
            base.TrackAsyncOperation(effectMapperService.GetWorldPositionEvaluation(Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));

            return true;
        }

        protected override bool BindRequestedData(EffectMapper.WorldPositionAsyncOperation request)
        {
            // The district sections depend only on the request and the current cursor, not on the
            // tile index or army lookup computed below.
            this.BindConstructible(request);
            this.BindRuinAndInactiveDistrict(request);

            var highlightedPosition = Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
            int highlightedTileIndex = highlightedPosition.ToTileIndex();

            // The movement cost is formatted once and reused by the road, rail and plain texts;
            // the river text adds the follow-river cost as a second parameter.
            var str = FormatUtils.FormatAmount(request.MovementCost, true, Rounding.None, false, 0, false);

            // The first matching case wins, in the order road, rail, river, then plain terrain, so
            // a request flagged both as road and river gets the road text.
            this.movementCost.Text = (
                request.MovingOnRoad ? TextUtils.StartLocalize("%RoadMovementPointCostFormatTitle", 1).AddParam(str, true).Translate() :
                request.MovingOnRail ? TextUtils.StartLocalize("%RailMovementPointCostFormatTitle", 1).AddParam(str, true).Translate("Movement Points:" + str + ". Rails ignore Terrain and River penalties.") :
                request.MovingOnRiver ? TextUtils.StartLocalize("%RiverMovementPointCostFormatTitle", 2).AddParam(str, false).AddParam(FormatUtils.FormatAmount(request.FollowRiverCost, true, Rounding.None, false, 0, false), false).FormatAllParamsAsVariables().Translate() :
                TextUtils.StartLocalize("%MovementPointCostFormatTitle", 1).AddParam(str, true).Translate()
            );

            // The local empire index lets the player's own armies be shown regardless of
            // invisibility.
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            int armyIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForArmyAt(Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex());
            bool armyVisible = false;
            if (armyIndex >= 0)
            {
                ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyIndex];
                var presentationVisibilityController = Presentation.Presentation.PresentationVisibilityController;
                // An army is shown only when its tile is visible and it belongs to the local
                // empire, lacks empowered invisibility, or stands on a detected tile; e.g. an
                // enemy army with empowered invisibility on a visible but undetected tile stays
                // hidden.
                armyVisible = presentationVisibilityController.IsTileVisible(highlightedTileIndex)
                    && (armyInfo.EmpireIndex == localEmpireIndex
                        || armyInfo.InvisibilityAvailability != UnitTagAvailability.Empowered
                        || presentationVisibilityController.IsTileDetected(highlightedTileIndex));
                if (armyVisible == true)
                {
                    UIMapper armyFlagMapper = GameUtils.GetEmpireDiplomaticAttitude(armyInfo.EmpireIndex, armyInfo.ArmyFlags);
                    this.armyLabel.Text = TextUtils.Localize("%UIDiplomaticAttitudeArmyFormat", armyFlagMapper.Title, TextUtils.FormatTextVariable(armyInfo.EntityName.ToString()));
                }
            }
            // When no army is visible the label is hidden but keeps whatever text it last had.
            this.armyLabel.UITransform.VisibleSelf = armyVisible;

            Simulation.FailureFlags failureFlags = Simulation.FailureFlags.None;
            ref ZoneOfControlTileInfo zoneOfControlTileInfo = ref Snapshots.ZoneOfControlSnapshot.PresentationData.WorldMap[highlightedTileIndex];
            // The enemy zone-of-control flag is set only for a tile with no army, when either
            // empire bits are set on it or it is influenced from some direction; in every other
            // case, including tiles with an army, a request that cannot go through is reported as
            // blocked.
            if (armyIndex < 0 && zoneOfControlTileInfo.OnTileEmpireBits != 0)
            {
                failureFlags |= Simulation.FailureFlags.OccupiedByEnemyZoneOfControl;
            }
            else if (armyIndex < 0 && zoneOfControlTileInfo.IsInfluencedByDirection != 0)
            {
                failureFlags |= Simulation.FailureFlags.OccupiedByEnemyZoneOfControl;
            }
            else if (request.CanGoThrough == false)
            {
                failureFlags |= Simulation.FailureFlags.BlockedByZoneOfControl;
            }

            // The cannot-stop flag is added on its own, so it can combine with either of the flags
            // chosen above.
            if (request.IsStoppable == false)
            {
                failureFlags |= Simulation.FailureFlags.CannotStopMovementByZoneOfControl;
            }

            // The failure label is shown only when at least one flag was set, and its text is only
            // rebuilt in that case.
            this.tileMovementFailureFlags.UITransform.VisibleSelf = failureFlags != Simulation.FailureFlags.None;
            if (this.tileMovementFailureFlags.UITransform.VisibleSelf)
            {
                // The zone-of-control cost is attached as the parameter of the occupied-by-enemy
                // failure text.
                this.tileMovementFailureFlags.Text = ((IFailureWorker)FailureUtils.GenerateFailures(failureFlags)
                    .AppendParam(Simulation.FailureFlags.OccupiedByEnemyZoneOfControl, FormatUtils.FormatAmount(request.ZoneOfControlCost, true, Rounding.None, false, 0, false)))
                    .Translate(false);
            }

            return true;
        }

        /// <summary>
        /// Shows special effects only when the request names a constructible that is a
        /// DistrictDefinition with a cached district evaluation and that evaluation's text is
        /// non-empty; a missing name, definition or evaluation leaves the label hidden.
        /// </summary>
        private void BindConstructible(EffectMapper.WorldPositionAsyncOperation request)
        {
            string specialEffects = string.Empty;
            bool specialEffectsVisible = false;

            // get the districtdefinition
            if (StaticString.IsNullOrEmpty(request.DistrictConstructibleDefinitionName) == false)
            {
                ConstructibleDefinition constructibleDefinition = Databases.GetDatabase<ConstructibleDefinition>().GetValue(request.DistrictConstructibleDefinitionName);
                if (constructibleDefinition != null && constructibleDefinition is DistrictDefinition districtDefinition)
                {
                    DistrictEvaluation districtEvaluation = null;
                    if (GameUtils.TryGetDistrictEvaluation(districtDefinition.Name, ref districtEvaluation))
                    {
                        this.districtSpecialEffectsLabel.Text = (specialEffects = districtEvaluation.SpecialEffectsTranslationCache);
                        specialEffectsVisible = string.IsNullOrEmpty(specialEffects) == false;
                    }
                }
            }

            this.entityHealthBar.UITransform.VisibleSelf = request.HasHealthRatio;
            if (request.HasHealthRatio)
            {
                this.entityHealthBar.Refresh(request.EntityHealthRatio, request.EntityHealthRegen);
            }

            // The fortification bar is hidden for ruined districts even when the request reports
            // the tile as fortified.
            this.fortificationHealthBar.UITransform.VisibleSelf = request.IsFortified && request.DistrictStatus != DistrictStatus.Ruin;
            if (request.IsFortified)
            {
                this.fortificationHealthBar.Refresh(request.FortificationHealthRatio, request.FortificationHealthRegen);
            }

            this.districtSpecialEffectsLabel.UITransform.VisibleSelf = specialEffectsVisible;
        }

        /// <summary>
        /// Picks at most one tip: an inactive district shows its translated inactivity failures,
        /// and a ruin shows a key chosen by whether the current cursor is a district or settlement
        /// placement cursor, with no tip for any other cursor or no cursor.
        /// </summary>
        private void BindRuinAndInactiveDistrict(EffectMapper.WorldPositionAsyncOperation request)
        {
            string ruinOrInactiveDistrictTip = string.Empty;
            if (request.DistrictStatus == DistrictStatus.Inactive)
            {
                ruinOrInactiveDistrictTip = ((IFailureWorker)FailureUtils.GenerateFailures(request.DistrictInactiveFlags)).Translate(false);
            }
            else if (request.DistrictStatus == DistrictStatus.Ruin && Presentation.Presentation.PresentationCursorController.CurrentCursor != null)
            {
                if (Presentation.Presentation.PresentationCursorController.CurrentCursor is DistrictPlacementCursor)
                {
                    ruinOrInactiveDistrictTip = "%TerrainDetailsRuinDistrictPlacementCursorTipTitle";
                }
                else if (Presentation.Presentation.PresentationCursorController.CurrentCursor is SettlementPlacementCursor)
                {
                    ruinOrInactiveDistrictTip = "%TerrainDetailsRuinSettlementPlacementCursorTipTitle";
                }
            }

            this.ruinOrInactiveDistrictTipLabel.UITransform.VisibleSelf = string.IsNullOrEmpty(ruinOrInactiveDistrictTip) == false;
            if (this.ruinOrInactiveDistrictTipLabel.UITransform.VisibleSelf)
            {
                this.ruinOrInactiveDistrictTipLabel.Text = ruinOrInactiveDistrictTip;
            }

            // The decay countdown label is shown only for inactive districts.
            this.timeBeforeDistrictDecayLabel.UITransform.VisibleSelf = request.DistrictStatus == DistrictStatus.Inactive;
            if (this.timeBeforeDistrictDecayLabel.UITransform.VisibleSelf)
            {
                // Turns left is the maximum minus the current count; e.g. 10 and 7 give 3.
                int numberOfTurnBeforePlunder = request.MaximumNumberOfTurnBeforeRuin - request.CurrentNumberOfTurnBeforeRuin;
                // The format variant is used only when turns remain and the request's empire index
                // is negative; with zero or fewer turns, or a non-negative empire index, the title
                // variant is used with the same duration.
                if (request.DistrictStatus == DistrictStatus.Inactive && numberOfTurnBeforePlunder > 0 && request.EmpireIndex < 0)
                {
                    this.timeBeforeDistrictDecayLabel.Text = TextUtils.Localize("%TerrainDetailsInactiveDistrictFormat", FormatUtils.FormatDuration(numberOfTurnBeforePlunder), true);
                }
                else
                {
                    this.timeBeforeDistrictDecayLabel.Text = TextUtils.Localize("%TerrainDetailsInactiveDistrictTitle", FormatUtils.FormatDuration(numberOfTurnBeforePlunder), true);
                }
            }
        }

        [SerializeField]
        private HealthBar entityHealthBar;

        [SerializeField]
        private HealthBar fortificationHealthBar;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel districtSpecialEffectsLabel;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel timeBeforeDistrictDecayLabel;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel ruinOrInactiveDistrictTipLabel;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel movementCost;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel tileMovementFailureFlags;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel armyLabel;
    }
}
