/*
 * Unity asset step that only sets the static preference for recording the pawn animation timeline
 * to Value. It then finishes immediately, without yielding a step.
 */
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Automation
{
    [CreateAssetMenu(menuName = "Mercury/Production/AutomationTest/SetRecordAnimationTimeline", fileName = "TestWait")]
    internal class AutomationAssetSetRecordAnimationTimeline : AutomationAssetTest
    {
        public bool Value = false;

        public override IEnumerator DoTest()
        {
            MercuryPreferences.AutoTestRecordPawnAnimationTimeline = this.Value;
            yield break;
        }
    }
}
