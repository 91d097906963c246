/*
 * Writes the asset's human binding and empire-ready order policy into the global Preferences, then
 * yields one frame. The values remain in Preferences for the steps that follow.
 */
namespace Cyrotor.Mercury.Automation
{
    using Cyrotor.Mercury.AI;
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestAIControl", menuName="Mercury/Production/AutomationTest/AIControl")]
    public class AutomationAssetTestSetAIControl : AutomationAssetTest
    {
        public ControlledByHumanBinding AIControlledByHumanBinding;
        public EmpireReadyOrderPolicy AIEmpireReadyOrderPolicy;

        public override IEnumerator DoTest()
        {
            Preferences.ControlledByHumanBindingAfterStartup = this.AIControlledByHumanBinding;
            Preferences.EmpireReadyOrderPolicy = this.AIEmpireReadyOrderPolicy;
            yield return null;
        }
    }
}
