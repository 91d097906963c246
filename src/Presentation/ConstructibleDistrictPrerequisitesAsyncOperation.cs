/*
 * Asks the sandbox for a settlement's district prerequisites. Start writes the settlement GUID and
 * definition name into one reused request, Output, and sends it, and AnyMissingDistricts on that
 * object carries the result.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using System;

#pragma warning disable 0618 // Suppress Obsoleted warning
namespace Cyrotor.Mercury.Presentation
{
    public class ConstructibleDistrictPrerequisitesAsyncOperation : RequestAsyncOperation
    {
        //Result
        public RequestConstructibleDistrictPrerequisites Output;

        public ConstructibleDistrictPrerequisitesAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
            Output = new RequestConstructibleDistrictPrerequisites();
        }

        public void Start(SimulationEntityGUID settlementGUID, StaticString definitionName)
        {
            Start();

            Output.SettlementGUID = settlementGUID;
            Output.DefinitionName = definitionName;

            this.SendRequestToSandbox(this.Output);
        }

        protected override void Reset()
        {
            base.Reset();

            // Returns the reused request to its empty state (zero GUID, empty name, no missing
            // districts) so that a later Start begins clean.
            this.Output.SettlementGUID = SimulationEntityGUID.Zero;
            this.Output.DefinitionName = StaticString.Empty;
            this.Output.AnyMissingDistricts = false;
        }
    }
}
