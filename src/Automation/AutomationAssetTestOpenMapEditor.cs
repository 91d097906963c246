namespace Cyrotor.Mercury.Automation
{
    using Cyrotor;
    using Cyrotor.Mercury.Runtime;
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestOpenMapEditor", menuName="Mercury/Production/AutomationTest/OpenMapEditor")]
    public class AutomationAssetTestOpenMapEditor : AutomationAssetTest
    {
        public override IEnumerator DoTest()
        {
            // Must be out of game; the waits before and after give the menu and the editor time to
            // settle.
            Assert.CheckRuntimeState<RuntimeState_OutGame>();
            yield return Cyrotor.Coroutine.DoWaitForSeconds(5f);
            yield return Operations.OutGame.DoOpenMapEditorWithDefaultMap();
            Assert.CheckRuntimeState<RuntimeState_MapEditor>();
            yield return Cyrotor.Coroutine.DoWaitForSeconds(5f);
        }
    }
}
