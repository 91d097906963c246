/*
 * Leaves the current game. It asserts the in-game runtime state, then yields the leave-game
 * operation, with no state check afterwards.
 */
namespace Cyrotor.Mercury.Automation
{
    using Cyrotor.Mercury.Runtime;
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestLeaveGame", menuName="Mercury/Production/AutomationTest/LeaveGame")]
    public class AutomationAssetTestLeaveGame : AutomationAssetTest
    {
        public override IEnumerator DoTest()
        {
            Assert.CheckRuntimeState<RuntimeState_InGame>();
            yield return Operations.InGame.DoLeaveGame();
        }
    }
}
