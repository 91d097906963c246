/*
 * Writes one log line made of the asset's name and its LogMessage, then yields a single frame.
 */
namespace Cyrotor.Mercury.Automation
{
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestLog", menuName="Mercury/Production/AutomationTest/TestLog")]
    public class AutomationAssetTestLog : AutomationAssetTest
    {
        public string LogMessage = string.Empty;

        public override IEnumerator DoTest()
        {
            Cyrotor.Diagnostics.Log("{0} : {1}", new object[] { base.name, this.LogMessage });
            yield return null;
        }
    }
}
