/*
 * Raises a mandatory action when the current empire leads its religion, that religion can take a
 * new tenet with at least one available, and the empire has not yet chosen its favored tenet.
 * Activation opens the religion tenets screen, and game snapshot changes re-evaluate the
 * condition.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury;
using Cyrotor.Mercury.UI.Helpers;
using System;

namespace Cyrotor.Mercury.UI
{
    public class MandatoryReligionTenetsChoice : Mandatory
    {
        public override int Priority => 15;

        public override void Activate()
        {
            WindowsUtils.ShowWindow<ReligionTenetsScreen>(false);
        }

        protected override void RegisterSnapshot()
        {
            Snapshots.GameSnapshot.PresentationDataChanged += Refresh;
        }

        protected override void UnregisterSnapshot()
        {
            Snapshots.GameSnapshot.PresentationDataChanged -= Refresh;
        }

        protected sealed override bool RefreshData()
        {
            ref var empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
            // Once the favored tenet is chosen, the prompt never shows, whatever the religion
            // state.
            if ((empireInfo.MiscFlags & EmpireInfo.Flags.HasChosenFavoredTenet) != 0)
            {
                return false;
            }
            // A negative ReligionIndex means no religion, and returning here keeps the array
            // access below in range.
            if (empireInfo.ReligionIndex < 0)
            {
                return false;
            }
            ref var religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[empireInfo.ReligionIndex];
            if (!religionInfo.CanChooseNewTenet)
            {
                return false;
            }
            if (religionInfo.AvailableTenetsCount <= 0)
            {
                return false;
            }
            // Only the empire recorded as the religion's leader gets the prompt.
            if (religionInfo.LeaderEmpireIndex != empireInfo.EmpireIndex) // Not leader
            {
                return false;
            }
            return true;
        }
    }
}
