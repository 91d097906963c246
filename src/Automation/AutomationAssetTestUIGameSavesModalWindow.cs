/*
 * Waits for the main menu, passing a limit of 30.0, then runs the game saves modal window UI test
 * operation.
 */
namespace Cyrotor.Mercury.Automation
{
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestGameSavesModalWindow", menuName="Mercury/Production/AutomationTest/UI/TestGameSavesModalWindow")]
    public class AutomationAssetTestUIGameSavesModalWindow : AutomationAssetTest
    {
        public override IEnumerator DoTest()
        {
            yield return Operations.UIOutGame.DoWaitForMainMenu(30.0);
            yield return Operations.UIOutGame.DoTestGameSavesModalWindow();
        }
    }
}
