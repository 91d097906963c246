/*
 * Raises a mandatory action when the local empire can research, has technologies available and has
 * no current technology. Activation asks the control banner to show the technology state, and
 * every game snapshot change re-evaluates the condition.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class MandatoryIdleResearch : Mandatory
    {
        public override int Priority => 80;

        public override void Activate()
        {
            // The null-conditional makes activation a no-op if the control banner window is not
            // found.
            WindowsUtils.GetWindow<ControlBanner>()?.RequestTechnologyState();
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
            byte empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            ref var empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
            bool isInFirstEra = Utils.GameUtils.IsLocalEmpireInFirstEra();
            // In the first era, research is only expected once the last-tech-produced-science flag
            // is set; in later eras, net research has to reach at least Epsilon.
            if (isInFirstEra && (empireInfo.MiscFlags & EmpireInfo.Flags.IsLastTechProducedScience) == 0)
            {
                return false;
            }
            else if (!isInFirstEra && empireInfo.ResearchNet < Cyrotor.FixedPoint.Epsilon)
            {
                return false;
            }
            else if (empireInfo.AvailableTechnologiesCount == 0)
            {
                return false;
            }
            else if (Cyrotor.StaticString.IsNullOrEmpty(empireInfo.CurrentTechnologyInfo.TechnologyDefinitionName))
            {
                return true;
            }
            return false;
        }
    }
}
