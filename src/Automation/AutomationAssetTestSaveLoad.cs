/*
 * Quick-saves or loads the quick save, depending on two flags. QuickSave requires the in-game
 * state and saves. QuickLoad requires the out-of-game state and loads the quick save. Each flag's
 * state assertion runs before its operation.
 */
namespace Cyrotor.Mercury.Automation
{
    using Cyrotor.Mercury.Runtime;
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestSaveLoad", menuName="Mercury/Production/AutomationTest/SaveLoad")]
    public class AutomationAssetTestSaveLoad : AutomationAssetTest
    {
        public bool QuickSave;
        public bool QuickLoad;

        public override IEnumerator DoTest()
        {
            // quick save -------
            if (this.QuickSave)
            {
                Assert.CheckRuntimeState<RuntimeState_InGame>();
                yield return Operations.InGame.DoQuickSave();
            }
            if (this.QuickLoad)
            {
                Assert.CheckRuntimeState<RuntimeState_OutGame>();
                yield return Operations.OutGame.DoLoadQuickSave();
            }
        }
    }
}
