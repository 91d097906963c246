/*
 * Requests an influence breakdown for a culture at one of three scopes: a territory, a settlement,
 * or neither. The single request is built in the constructor. Each Start overload sets all three
 * inputs, filling the unused ones with -1 or SimulationEntityGUID.Zero, so no input from an
 * earlier call stays on the reused request. Results are read through InfluenceBreakdownRequest.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class InfluenceBreakdownAsyncOperation : RequestAsyncOperation
   {
      public InfluenceBreakdownAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
      {
         this.influenceBreakdownRequest = new RequestInfluenceBreakdown();
      }

      public RequestInfluenceBreakdown InfluenceBreakdownRequest
      {
         get
         {
            return this.influenceBreakdownRequest;
         }
      }

      /// <summary>
      /// Territory scope: the settlement is set to Zero so that a GUID left behind by the
      /// settlement overload is not sent.
      /// </summary>
      public void Start(int cultureIndex, int territoryIndex)
      {
         base.Start();
         this.influenceBreakdownRequest.CultureIndex = cultureIndex;
         this.influenceBreakdownRequest.TerritoryIndex = territoryIndex;
         this.influenceBreakdownRequest.SettlementGuid = SimulationEntityGUID.Zero;
         base.SendRequestToSandbox(this.influenceBreakdownRequest);
      }

      /// <summary>
      /// Settlement scope: TerritoryIndex is set to -1 so that an index left behind by the
      /// territory overload is not sent.
      /// </summary>
      public void Start(int cultureIndex, SimulationEntityGUID settlementGuid)
      {
         base.Start();
         this.influenceBreakdownRequest.CultureIndex = cultureIndex;
         this.influenceBreakdownRequest.SettlementGuid = settlementGuid;
         this.influenceBreakdownRequest.TerritoryIndex = -1;
         base.SendRequestToSandbox(this.influenceBreakdownRequest);
      }

      /// <summary>
      /// Culture-only scope: both the territory index and the settlement GUID are given their
      /// unused values.
      /// </summary>
      public void Start(int cultureIndex)
      {
         base.Start();
         this.influenceBreakdownRequest.CultureIndex = cultureIndex;
         this.influenceBreakdownRequest.TerritoryIndex = -1;
         this.influenceBreakdownRequest.SettlementGuid = SimulationEntityGUID.Zero;
         base.SendRequestToSandbox(this.influenceBreakdownRequest);
      }

      /// <summary>
      /// The output is cleared when the operation is dismissed, so it stays readable after the
      /// close.
      /// </summary>
      protected override void Reset()
      {
         base.Reset();
         this.influenceBreakdownRequest.PropertyBreakdownOutput.Clear();
      }

      private RequestInfluenceBreakdown influenceBreakdownRequest;
   }
}
