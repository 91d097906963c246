/*
 * Groups other test assets into one step. It runs the sub-tests in array order, repeats the whole
 * sequence Repeat times, and logs start and end lines unless Mute is set.
 */
namespace Cyrotor.Mercury.Automation
{
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestCollection", menuName="Mercury/Production/AutomationTest/TestCollection")]
    public class AutomationAssetTestCollection : AutomationAssetTest
    {
        public bool Mute;
        public int Repeat = 1;
        public AutomationAssetTest[] SubTests = new AutomationAssetTest[0];
        public string LogMessage = string.Empty;

        public override IEnumerator DoTest()
        {
            if (!this.Mute)
            {
                // The label falls back to the asset's name when LogMessage is null or empty, and
                // the end line uses the same rule.
                Diagnostics.Log("Test Start : ({0})", new object[] { string.IsNullOrEmpty(this.LogMessage) ? base.name : this.LogMessage });
            }
            // A Repeat of zero or less is treated as 1, so the sequence runs at least once.
            int repetititionCount = (this.Repeat > 0) ? this.Repeat : 1;
            // A null SubTests array runs nothing, but the start and end lines are still logged.
            int subTestCount = (this.SubTests != null) ? this.SubTests.Length : 0;
            for (int i = 0; i < repetititionCount; i++)
            {
                for (int j = 0; j < subTestCount; j++)
                {
                    // Each sub-test's enumerator is yielded in turn, inside the repeat loop, so
                    // for Repeat 2 with tests A and B the order is A, B, A, B.
                    yield return this.SubTests[j].DoTest();
                }
            }
            if (!this.Mute)
            {
                Diagnostics.Log("Test End : ({0})", new object[] { string.IsNullOrEmpty(this.LogMessage) ? base.name : this.LogMessage });
            }
        }
    }
}
