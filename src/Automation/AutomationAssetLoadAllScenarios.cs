/*
 * Unity asset test that goes through every scenario definition in the database. For each scenario
 * it optionally launches it in play mode, then in edition mode, waits in game, and leaves back to
 * the menu. Each mode runs only when its flag is set and the scenario reports valid data for that
 * mode.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Automation;
using UnityEngine;

namespace Cyrotor.Mercury.Automation
{
    using Session = Cyrotor.Framework.Automation.Session;
    [CreateAssetMenu(menuName = "Mercury/Production/AutomationTest/LoadAllScenarios", fileName = "LoadAllScenarios")]
    public class AutomationAssetLoadAllScenarios : AutomationAssetTest
    {
        public bool LaunchPlayMode = true;
        public bool LaunchEditionMode = true;

        public override IEnumerator DoTest()
        {
            var database = Databases.GetDatabase<Mercury.Data.Scenario.GameScenarioDefinition>();
            foreach (var scenarioDefinition in database)
            {
                // Play mode needs a valid save file and edition mode needs valid creation
                // settings. A scenario with neither is skipped entirely.
                if (LaunchPlayMode && scenarioDefinition.IsSaveFileValid)
                {
                    Session.SetLastMessage($"Launch scenario (play mode) '{scenarioDefinition.Name}'.");
                    // The launch receives the name field while the message shows Name. The boolean
                    // argument selects edition mode when true.
                    yield return Operations.OutGame.DoLaunchScenario(scenarioDefinition.name, false);
                    // Waits 20 scaled seconds in game before leaving, then 5 more once back out.
                    yield return new WaitForSeconds(20f);
                    yield return Operations.InGame.DoLeaveGame();
                    yield return new WaitForSeconds(5f);
                }

                if (LaunchEditionMode && scenarioDefinition.AreCreationSettingsValid)
                {
                    Session.SetLastMessage($"Launch scenario (edition mode) '{scenarioDefinition.Name}'.");
                    yield return Operations.OutGame.DoLaunchScenario(scenarioDefinition.name, true);
                    yield return new WaitForSeconds(20f);
                    yield return Operations.InGame.DoLeaveGame();
                    yield return new WaitForSeconds(5f);
                }
            }
        }
    }
}
