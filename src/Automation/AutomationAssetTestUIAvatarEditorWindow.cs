/*
 * Waits for the main menu, passing a limit of 30.0, then runs the avatar editor window UI test
 * operation.
 */
namespace Cyrotor.Mercury.Automation
{
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestAvatarEditorWindow", menuName="Mercury/Production/AutomationTest/UI/TestAvatarEditorWindow")]
    public class AutomationAssetTestUIAvatarEditorWindow : AutomationAssetTest
    {
        public override IEnumerator DoTest()
        {
            yield return Operations.UIOutGame.DoWaitForMainMenu(30.0);
            yield return Operations.UIOutGame.DoTestAvatarEditorWindow();
        }
    }
}
