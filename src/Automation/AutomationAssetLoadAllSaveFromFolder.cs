/*
 * Unity asset test that loads each save the game container service lists as an automation save, in
 * turn. For each one it plays a configured number of turns and then leaves to the main menu.
 * Before the loop it turns on several automation preferences, and any listed save whose container
 * does not exist fails the assertion. SaveFolderPath separately builds a folder location under the
 * framework's full path.
 */
using System.Collections;
using System.IO;
using Cyrotor.Framework;
using Cyrotor.Framework.Automation;
using Cyrotor.Mercury.Game;
using UnityEngine;

using AssertionApi = Cyrotor.Framework.Automation.Assert;

namespace Cyrotor.Mercury.Automation
{
    using Session = Cyrotor.Framework.Automation.Session;
    [CreateAssetMenu(menuName = "Mercury/Production/AutomationTest/LoadAllSaveFromFolders", fileName = "LoadAllSaveFromFolders")]
    public class AutomationAssetLoadAllSaveFromFolder : AutomationAssetTest
    {
        public static string SaveFolderPath
        {
            get
            {
                // Computed on the first read and cached in the static field. For example, a full
                // path X becomes X/Public/AutomationSaves, joined with the platform's separator.
                if (string.IsNullOrEmpty(AutomationAssetLoadAllSaveFromFolder.saveFolderPath))
                {
                    AutomationAssetLoadAllSaveFromFolder.saveFolderPath = Cyrotor.Framework.Path.FullPath;
                    AutomationAssetLoadAllSaveFromFolder.saveFolderPath = System.IO.Path.Combine(AutomationAssetLoadAllSaveFromFolder.saveFolderPath, "Public", "AutomationSaves");
                }

                return AutomationAssetLoadAllSaveFromFolder.saveFolderPath;
            }
        }

        /// <summary>
        /// Turns played in each save. The initializer's value of 1 is what new instances start
        /// with.
        /// </summary>
        public int NumberOfTurnsToPass = 1;
        private static string saveFolderPath;

        public override IEnumerator DoTest()
        {
            var gameContainerService = Services.GetService<IGameContainerService>();
            AssertionApi.IsNotNull(gameContainerService);
            
            // These are static preferences set once for the whole run; nothing in this test resets
            // them when it ends.
            MercuryPreferences.AutoTestVerboseChoreographyLogs = true;
            MercuryPreferences.AutoTestEndActionOnFailSafeLifeTime = true;
            MercuryPreferences.AutoTestActivateBattleStateTimeout = true;
            MercuryPreferences.AutoTestUseAIEmpireReady = true;
            
            foreach (var saveInfo in gameContainerService.EnumerateAutomationStorageContainerInfo())
            {
                AssertionApi.IsTrue(saveInfo.ContainerExists());

                // Labels the current step with the save's name before the load starts.
                Session.SetLastMessage("Loading save " + saveInfo.Name);
                yield return Operations.OutGame.DoLoadSave(saveInfo);
                //Do some turns on this savegame
                yield return Operations.InGame.DoPassNumberOfTurns(NumberOfTurnsToPass);
                yield return new WaitForSeconds(1f);

                //Leaving game to go back to main menu
                yield return Operations.InGame.DoLeaveGame();
                // Realtime wait, unlike the scaled WaitForSeconds above, so this pause lasts five
                // real seconds whatever Time.timeScale is.
                yield return new WaitForSecondsRealtime(5f);
            }
        }
    }
}
