/*
 * Exercises hexagon offset-coordinate cycling by calling GetCycled with arguments 2 through 15 on
 * row-0 coordinates. The results are not inspected, so the step only surfaces errors that
 * GetCycled raises.
 */
namespace Cyrotor.Mercury.Automation
{
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestDev3dMath", menuName="Mercury/Production/AutomationTest/TestDev3dMath")]
    public class AutomationAssetTestDev3dMath : AutomationAssetTest
    {
        public override IEnumerator DoTest()
        {
            for (int i = 2; i < 0x10; i++)
            {
                // The column range grows with i. For example, i = 2 covers columns -6 to 6.
                for (int j = -3 * i; j <= (3 * i); j++)
                {
                    Cyrotor.Hexagon.OffsetCoords coords;
                    coords.Column = j;
                    coords.Row = 0;
                    coords.GetCycled(i);
                }
            }
            yield return null;
        }
    }
}
