/*
 * Pauses a test sequence, first for Seconds and then for FrameCount end-of-frame waits. Both waits
 * can apply one after the other, and a value of zero or less skips that part.
 */
namespace Cyrotor.Mercury.Automation
{
    using Cyrotor;
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestWait", menuName="Mercury/Production/AutomationTest/Wait")]
    public class AutomationAssetTestWait : AutomationAssetTest
    {
        public float Seconds = 1f;
        public int FrameCount;

        public override IEnumerator DoTest()
        {
            if (this.Seconds > 0f)
            {
                yield return Cyrotor.Coroutine.DoWaitForSeconds(this.Seconds);
            }
            if (this.FrameCount > 0)
            {
                // For example, FrameCount 3 yields three WaitForEndOfFrame waits after any seconds
                // wait.
                for (int i = 0; i < this.FrameCount; i++)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }
}
