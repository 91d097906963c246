/*
 * Waits for the main menu, passing a limit of 30.0, then runs the system settings window UI test
 * operation.
 */
namespace Cyrotor.Mercury.Automation
{
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="SystemSettingsWindow", menuName="Mercury/Production/AutomationTest/UI/SystemSettingsWindow")]
    public class AutomationAssetTestUISystemSettingsWindow : AutomationAssetTest
    {
        public override IEnumerator DoTest()
        {
            yield return Operations.UIOutGame.DoWaitForMainMenu(30.0);
            yield return Operations.UIOutGame.DoTestSystemSettingsWindow();
        }
    }
}
