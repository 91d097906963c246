/*
 * Drives the squadron panel of a military-force screen. It keeps an inherited header cache in step
 * with load, bind and refresh calls, and picks the current-order icon for each unit row. On each
 * row refresh it reads the active presentation cursor and maps it to a squadron action. The row
 * shows that action when the unit can take part in it and is picked out by the cursor or by the
 * selection. Otherwise it falls back to an action derived from the unit's squadron state and
 * abilities.
 */
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using System;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.UI;

    /// <summary>
    /// Declares no fields of its own and works through militaryForceCache and militaryForceScreen,
    /// which are not declared here.
    /// </summary>
    public class SquadronScreen_SquadronManagementPanel : MilitaryForceManagementPanel<SquadronCursorSnapshot.Data>
    {
        public override void PostLoad(IMilitaryForceScreen militaryForceScreen)
        {
            base.PostLoad(militaryForceScreen);

            // The cache receives the header title and format keys only after the base PostLoad has
            // run.
            this.militaryForceCache.PostLoad("%SquadronScreenSquadronPanelHeaderTitle", "%SquadronScreenSquadronPanelHeaderFormat");
        }

        public override void PreUnload()
        {
            // Teardown mirrors PostLoad: the cache is released before the base unloads.
            this.militaryForceCache.PreUnload();

            base.PreUnload();
        }

        public override void Bind(SquadronCursorSnapshot.Data squadronData)
        {
            this.militaryForceCache.Bind(squadronData);
        }

        public override void Unbind(bool instant = false)
        {
            // The instant flag is ignored, so the cache is unbound the same way in both cases.
            this.militaryForceCache.Unbind();
        }

        protected override bool IsRefreshFrozen(SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> unitInfos)
        {
            // Returning false means this panel never reports its refresh as frozen.
            return false;
        }

        protected override void RefreshCacheBeforeFreeze(SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> unitInfos)
        {
            // The header cache is refreshed from the snapshot and unit list on each refresh; the
            // two hooks below do nothing.
            this.militaryForceCache.Refresh(squadronData, unitInfos);
        }

        protected override void RefreshBeforeFreeze(SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> unitInfos)
        { }

        protected override void RefreshEnded(SquadronCursorSnapshot.Data squadronData, ListOfStruct<UnitInfo> unitInfos)
        { }

        protected override void SpecificRefreshUnitItem(UnitItem_Toggle sourceUnitItem, ref UnitInfo unitInfo)
        {
            UnitItemAppendix_CurrentOrder unitItemAppendix_CurrentOrder = sourceUnitItem.Appendix<UnitItemAppendix_CurrentOrder>();
            // Rows without a current-order appendix have nothing to show, so they return before
            // any snapshot lookup.
            if (unitItemAppendix_CurrentOrder == null)
            {
                return;
            }

            UIMapper uiMapper = null;
            // Squadron data comes from the global presentation snapshot rather than a parameter;
            // the unit's index in it selects its squadron state.
            SquadronCursorSnapshot.Data squadronData = Snapshots.SquadronCursorSnapshot.PresentationData;
            int unitIndex = squadronData.IndexOfUnitInfo(unitInfo.SimulationEntityGUID);
            SquadronState unitState = squadronData.UnitState[unitIndex];
            bool displayCurrentOrder = false;
            // Example: with an air-strike cursor and no units selected, a healthy bomber on
            // standby passes ShouldFeedbackUnitParticipationInCurrentAction, so the AirStrike
            // mapper is shown.
            SquadronActionType squadronActionType = this.GetSquadronActionTypeFromBaseSquadronCursor(Presentation.PresentationCursorController.CurrentCursor);
            if (this.ShouldFeedbackUnitParticipationInCurrentAction(squadronData, squadronActionType, ref unitInfo, unitState))
            {
                uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(squadronActionType);
                displayCurrentOrder = true;
            }
            else
            {
                SquadronActionType squadronActionTypeFromSquadronState = this.GetSquadronActionTypeFromSquadronUnitState(ref unitInfo, unitState);
                // Invalid from the state means no order is shown and uiMapper stays null.
                if (squadronActionTypeFromSquadronState != SquadronActionType.Invalid)
                {
                    uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(squadronActionTypeFromSquadronState);
                    displayCurrentOrder = true;
                }
            }

            // Called on every path, so a row that showed an order before is cleared with false and
            // a null mapper.
            unitItemAppendix_CurrentOrder.Refresh(displayCurrentOrder, uiMapper);
        }

        protected override bool CanSelectUnitsFromCurrentCursor(SquadronCursorSnapshot.Data squadronData)
        {
            // A non-squadron cursor blocks selection. A plain SquadronCursor always allows it. Any
            // other squadron cursor allows it only once at least one unit is selected.
            BaseSquadronCursor baseSquadronCursor = Presentation.PresentationCursorController.CurrentCursor as BaseSquadronCursor;
            if (baseSquadronCursor == null)
            {
                return false;
            }

            if (baseSquadronCursor is SquadronCursor)
            {
                return true;
            }

            return baseSquadronCursor.SelectedUnitCount > 0;
        }

        protected override bool CanUnitParticipateToCurrentAction(SquadronCursorSnapshot.Data squadronData, ref UnitInfo unitInfo)
        {
            // A non-squadron cursor excludes every unit. Squadron cursors other than the three
            // strike cursors accept any unit, because the checks below apply only to the strike
            // cursors.
            BaseSquadronCursor baseSquadronCursor = Presentation.PresentationCursorController.CurrentCursor as BaseSquadronCursor;
            if (baseSquadronCursor == null)
            {
                return false;
            }

            if (baseSquadronCursor is SquadronAirStrikeCursor
                || baseSquadronCursor is SquadronMissileStrikeCursor
                || baseSquadronCursor is SquadronNuclearStrikeCursor)
            {
                // destroyed
                if (unitInfo.HealthRatio <= FixedPoint.Zero)
                {
                    return false;
                }

                UnitDefinition unitDefinition = GameUtils.GetConstructibleDefinition<UnitDefinition>(unitInfo.UnitDefinitionName);
                // Units without CanFoundInWater need a full movement ratio; others need at least
                // half. Example: a ratio of 0.75 passes only for a unit that can found in water.
                if ((!unitDefinition.TagAsAbilities[(int)Ability.CanFoundInWater] && unitInfo.MovementRatio < FixedPoint.One)
                    || unitInfo.MovementRatio < FixedPoint.HalfOne)
                {
                    return false;
                }

                if (baseSquadronCursor is SquadronAirStrikeCursor)
                {
                    if (!unitDefinition.TagAsAbilities[(int)Ability.CanBomb]
                        && !(unitDefinition.TagAsAbilities[(int)Ability.CanAirExploration]))
                    {
                        return false;
                    }
                    // An air strike also requires the unit to be OnStandbyInSquadron, so units in
                    // any other squadron state are excluded.
                    int index = squadronData.IndexOfUnitInfo(unitInfo.SimulationEntityGUID);
                    if (squadronData.UnitState[index] != SquadronState.OnStandbyInSquadron)
                    {
                        return false;
                    }
                }

                if (baseSquadronCursor is SquadronMissileStrikeCursor
                    && !unitDefinition.TagAsAbilities[(int)Ability.MissileStrike])
                {
                    return false;
                }

                if (baseSquadronCursor is SquadronNuclearStrikeCursor)
                {
                    if (!unitDefinition.TagAsAbilities[(int)Ability.NuclearStrike])
                    {
                        return false;
                    }

                    // A unit already listed in the nuclear strike snapshot is excluded, so it
                    // cannot be chosen for another nuclear strike while it is listed.
                    NuclearStrikeSnapshot.Data nuclearStrikeData = Snapshots.NuclearStrikeSnapshot.PresentationData;
                    int numUnits = nuclearStrikeData.NuclearStrikes.Length;
                    for (int i = 0; i < numUnits; i++)
                    {
                        if ((SimulationEntityGUID)nuclearStrikeData.NuclearStrikes.Data[i].UnitGUID == unitInfo.SimulationEntityGUID)
                        {
                            return false;
                        }
                    }
                }
            }

            // Reached by units that passed every check for the current cursor type.
            return true;
        }

        private bool ShouldFeedbackUnitParticipationInCurrentAction(SquadronCursorSnapshot.Data squadronData, SquadronActionType squadronActionType, ref UnitInfo unitInfo, SquadronState unitState)
        {
            // Donated units never get participation feedback, whatever the cursor. In
            // SpecificRefreshUnitItem they fall through to the state mapping and show Donate.
            if (unitState == SquadronState.Donated)
            {
                return false;
            }

            if (!this.CanUnitParticipateToCurrentAction(squadronData, ref unitInfo))
            {
                return false;
            }

            switch (squadronActionType)
            {
                case SquadronActionType.None:
                    // None is what the transfer-units cursor maps to, so feedback follows the
                    // screen's unit selection.
                    return this.militaryForceScreen.IsUnitSelected(unitInfo.SimulationEntityGUID);
                case SquadronActionType.NuclearStrike:
                    SquadronNuclearStrikeCursor squadronNuclearStrikeCursor = Presentation.PresentationCursorController.CurrentCursor as SquadronNuclearStrikeCursor;
                    if (squadronNuclearStrikeCursor == null)
                    {
                        return false;
                    }

                    // Nuclear and missile cursors each carry a single unit GUID, and only that
                    // unit is marked.
                    return squadronNuclearStrikeCursor.UnitGUID == unitInfo.SimulationEntityGUID;
                case SquadronActionType.AirStrike:
                    SquadronAirStrikeCursor squadronAirStrikeCursor = Presentation.PresentationCursorController.CurrentCursor as SquadronAirStrikeCursor;
                    if (squadronAirStrikeCursor != null)
                    {
                        // An air-strike cursor with no selected units marks every eligible unit.
                        // Once any are selected, only the selected ones are marked.
                        if (squadronAirStrikeCursor.SelectedUnitCount <= 0)
                        {
                            return true;
                        }
                        return this.militaryForceScreen.IsUnitSelected(unitInfo.SimulationEntityGUID);
                    }
                    return false;
                case SquadronActionType.MissileStrike:
                    SquadronMissileStrikeCursor squadronMissileStrikeCursor = Presentation.PresentationCursorController.CurrentCursor as SquadronMissileStrikeCursor;
                    if (squadronMissileStrikeCursor == null)
                    {
                        return false;
                    }

                    return squadronMissileStrikeCursor.UnitGUID == unitInfo.SimulationEntityGUID;
                // These actions never mark units here. FlyTo cursors pass the participation check
                // but still get no feedback from this switch.
                case SquadronActionType.FlyTo:
                case SquadronActionType.Transfer:
                case SquadronActionType.Disband:
                case SquadronActionType.Donate:
                case SquadronActionType.Refit:
                case SquadronActionType.Rename:
                case SquadronActionType.Invalid:
                    return false;
                default:
                    // New enum values land here and log an error until they are given a case.
                    Diagnostics.LogError("Unhandled {0} value: '{1}'. Please handle it!", typeof(SquadronActionType).Name, squadronActionType.ToString());
                    return false;
            }
        }

        private SquadronActionType GetSquadronActionTypeFromBaseSquadronCursor(Cursor cursor)
        {
            BaseSquadronCursor baseSquadronCursor = cursor as BaseSquadronCursor;
            if (baseSquadronCursor == null)
            {
                return SquadronActionType.Invalid;
            }

            Type cursorType = baseSquadronCursor.GetType();
            // Exact type equality makes only these two exact types map to Invalid; other squadron
            // cursors go on to the is checks below.
            if (cursorType == typeof(BaseSquadronCursor) || cursorType == typeof(SquadronCursor))
            {
                return SquadronActionType.Invalid;
            }

            if (baseSquadronCursor is SquadronAirStrikeCursor)
            {
                return SquadronActionType.AirStrike;
            }
            if (baseSquadronCursor is SquadronFlyCursor)
            {
                return SquadronActionType.FlyTo;
            }
            if (baseSquadronCursor is SquadronMissileStrikeCursor)
            {
                return SquadronActionType.MissileStrike;
            }
            if (baseSquadronCursor is SquadronNuclearStrikeCursor)
            {
                return SquadronActionType.NuclearStrike;
            }
            if (baseSquadronCursor is SquadronTransferUnitsCursor)
            {
                // The transfer cursor maps to None, which
                // ShouldFeedbackUnitParticipationInCurrentAction treats as selection-based.
                return SquadronActionType.None;
            }

            // Any other squadron cursor type logs an error and shows no action.
            Diagnostics.LogError("Unhandled {0}. Please handle it!", cursorType.Name);
            return SquadronActionType.Invalid;
        }

        private SquadronActionType GetSquadronActionTypeFromSquadronUnitState(ref UnitInfo unitInfo, SquadronState squadronState)
        {
            switch (squadronState)
            {
                case SquadronState.Donated:
                    return SquadronActionType.Donate;
                case SquadronState.InSquadron:
                    // Abilities are tested in priority order: nuclear, then missile, then bomb or
                    // air exploration. Example: a unit with both MissileStrike and CanBomb shows
                    // MissileStrike.
                    UnitDefinition unitDefinition = GameUtils.GetConstructibleDefinition<UnitDefinition>(unitInfo.UnitDefinitionName);
                    // doing if/elseif to ensure unit can really perform the action
                    if (unitDefinition.TagAsAbilities[(int)Ability.NuclearStrike])
                    {
                        return SquadronActionType.NuclearStrike;
                    }
                    else if (unitDefinition.TagAsAbilities[(int)Ability.MissileStrike])
                    {
                        return SquadronActionType.MissileStrike;
                    }
                    else if (unitDefinition.TagAsAbilities[(int)Ability.CanBomb]
                             || unitDefinition.TagAsAbilities[(int)Ability.CanAirExploration])
                    {
                        return SquadronActionType.AirStrike;
                    }
                    else
                    {
                        return SquadronActionType.Invalid;
                    }
                case SquadronState.OnStandbyInAnySquadron:
                case SquadronState.OnStandbyInSquadron:
                    // Units on standby show no order from their state; they can only be marked
                    // through the cursor path.
                    return SquadronActionType.Invalid;
                default:
                    // New SquadronState values log an error and show no order until they are given
                    // a case.
                    Diagnostics.LogError("Unhandled {0} value : '{1}'. Please handle it!", typeof(SquadronState).Name, squadronState.ToString());
                    return SquadronActionType.Invalid;
            }
        }
    }
}
