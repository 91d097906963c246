/*
 * Narrows the shared administrative center pins down to roundhouses in territories that have no
 * settlement. It reads the roundhouse buffer of the administrative center snapshot, marks itself
 * dirty on that snapshot's changes, and stays activated regardless of other conditions.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Binding;
using Cyrotor.UI.Event;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    [System.Serializable]
    public class RoundhousePinsSubset : AbstractAdministrativeCenterPinsSubset
    {
        public override bool AlwaysActivated => true;

        public override bool IsReadyForActivation()
        {
            return Mercury.Interop.Snapshots.AdministrativeCenterSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void RegisterSnapshot()
        {
            Mercury.Interop.Snapshots.AdministrativeCenterSnapshot.PresentationDataChanged += this.Dirtyfy;
        }

        protected override void UnregisterSnapshot()
        {
            Mercury.Interop.Snapshots.AdministrativeCenterSnapshot.PresentationDataChanged -= this.Dirtyfy;
        }

        protected override bool SpecificPinMustBeShown(ref AdministrativeCenterInfo administrativeCenterInfo)
        {
            // Entries of any other center type are rejected.
            if (administrativeCenterInfo.Type != AdministrativeCenterType.RoundHouse)
            {
                return false;
            }

            // Looks up the territory record directly by the center's TerritoryIndex in the game
            // snapshot's territory array.
            ref var territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[administrativeCenterInfo.TerritoryIndex];

            // Do not show roundhouse pins when the settlement exists.
            if (territoryInfo.SettlementIndex >= 0)
            {
                return false;
            }

            return true;
        }

        protected override void RefreshInfos(bool force = false)
        {
            var data = Mercury.Interop.Snapshots.AdministrativeCenterSnapshot.PresentationData;
            // Passes the buffer with its explicit length and the snapshot frame, so entries past
            // Length are not presented.
            SetPresentationInfo(data.Roundhouses.Data, data.Roundhouses.Length, data.Frame);
        }
    }
}
