/*
 * Closes the map editor in an automated run. It requires the map editor runtime state, waits ten
 * seconds, runs the close operation and then requires the out-of-game state.
 */
namespace Cyrotor.Mercury.Automation
{
    using Cyrotor;
    using Cyrotor.Mercury.Runtime;
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestCloseMapEditor", menuName="Mercury/Production/AutomationTest/CloseMapEditor")]
    public class AutomationAssetTestCloseMapEditor : AutomationAssetTest
    {
        public override IEnumerator DoTest()
        {
            Assert.CheckRuntimeState<RuntimeState_MapEditor>();
            yield return Cyrotor.Coroutine.DoWaitForSeconds(10f);
            yield return Operations.OutGame.DoCloseMapEditor();
            Assert.CheckRuntimeState<RuntimeState_OutGame>();
        }
    }
}
