/*
 * Builds one army action request, fills it and sends it to the sandbox. The request object is
 * created once in the constructor and kept for the life of the operation. Start writes the army,
 * the selected units, the target tile, the forced path action and the penultimate tile into it and
 * then sends it. Reset puts the same object back to -1 indices, a zero GUID, None flags and an
 * empty path, so it can be filled again without being replaced.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.Presentation
{
    public class ArmyActionAtAsyncOperation : RequestAsyncOperation
    {
        #region Public Variables

        /// <summary>
        /// Start writes into this single instance and Reset clears it, so callers holding a
        /// reference always see the one reused object.
        /// </summary>
        public RequestArmyActionAt ArmyActionAtRequest;

        #endregion

        #region Constructors

        public ArmyActionAtAsyncOperation(System.Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
            ArmyActionAtRequest = new RequestArmyActionAt();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only the first selectedUnitCount entries of selectedUnits are read, so the array must
        /// hold at least that many.
        /// </summary>
        public void Start(SimulationEntityGUID armyGUID, SimulationEntityGUID[] selectedUnits, int selectedUnitCount, int targetTileIndex, PathArmyAction forcedPathArmyAction, int penultimateTileIndex)
        {
            base.Start();
            this.ArmyActionAtRequest.EntityGUID = armyGUID;
            this.ArmyActionAtRequest.SelectedUnitsCount = selectedUnitCount;
            // The SelectedUnits array only ever grows. For example, length 4 with a count of 6 is
            // resized to 6, while a count of 2 keeps length 4, and the entries past the count are
            // left over from earlier use. SelectedUnitsCount, not the array length, marks how many
            // entries are valid.
            if (ArmyActionAtRequest.SelectedUnits.Length < selectedUnitCount)
            {
                System.Array.Resize(ref ArmyActionAtRequest.SelectedUnits, selectedUnitCount);
            }
            // A zero or negative count skips both the resize and the copy, leaving SelectedUnits
            // untouched.
            if (selectedUnitCount > 0) System.Array.Copy(selectedUnits, ArmyActionAtRequest.SelectedUnits, selectedUnitCount);
            this.ArmyActionAtRequest.TargetTileIndex = targetTileIndex;
            this.ArmyActionAtRequest.ForcedPathArmyActionAtPosition = forcedPathArmyAction;
            this.ArmyActionAtRequest.PenultimateTileIndex = penultimateTileIndex;
            // Every field is written before this call, so the request leaves with its full
            // contents.
            this.SendRequestToSandbox(this.ArmyActionAtRequest);
        }

        #endregion

        #region Protected Methods

        protected override void Reset()
        {
            base.Reset();
            // Reset does not empty the SelectedUnits array; setting SelectedUnitsCount to 0 is
            // what makes its leftover entries unused.
            this.ArmyActionAtRequest.EntityGUID = SimulationEntityGUID.Zero;
            this.ArmyActionAtRequest.PathToTarget.Clear();
            this.ArmyActionAtRequest.SelectedUnitsCount = 0;
            // The empire and tile indices reset to -1, the same value Start overwrites for
            // TargetTileIndex.
            this.ArmyActionAtRequest.TargetEmpireIndex = -1;
            this.ArmyActionAtRequest.DestinationEmpireIndex = -1;
            this.ArmyActionAtRequest.TargetTileIndex = -1;
            this.ArmyActionAtRequest.RansackNumberOfTargetedEmpire = 0;
            this.ArmyActionAtRequest.PathArmyActionAtPosition = PathArmyAction.None;
            this.ArmyActionAtRequest.PathActionFailureFlags = PathArmyActionFailureFlags.None;
            this.ArmyActionAtRequest.PathActionConditionFlags = PathArmyActionConditionFlags.None;
            this.ArmyActionAtRequest.ArmyActionFailureFlags = ArmyActionFailureFlags.None;
            this.ArmyActionAtRequest.AvailableAirportFailureFlags = AvailableAirportFailureFlags.None;
            this.ArmyActionAtRequest.BattleReinforcementFailureFlags = BattleReinforcementFailureFlags.None;
        }

        #endregion
    }
}
