/*
 * Unity asset test that loads one named automation save, plays NumberOfTurns turns and leaves the
 * game. It fails early if the container service is missing or the save container does not exist.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Automation;
using Cyrotor.Mercury.Game;
using UnityEngine;

using AssertionApi = Cyrotor.Framework.Automation.Assert;

namespace Cyrotor.Mercury.Automation
{
    using Session = Cyrotor.Framework.Automation.Session;
    [CreateAssetMenu(menuName = "Mercury/Production/AutomationTest/LoadSaveAndPlayTurns", fileName = "LoadSaveAndPlayTurns")]
    public class AutomationAssetLoadSaveAndPlayTurns : AutomationAssetTest
    {
        public string SaveName;
        public SaveFormat Extension;
        public int NumberOfTurns;

        public override IEnumerator DoTest()
        {
            var gameContainerService = Services.GetService<IGameContainerService>();
            AssertionApi.IsNotNull(gameContainerService);
            // The save is looked up by SaveName, and its existence is asserted before any
            // preference changes. A missing save therefore fails with the preferences untouched.
            var container = gameContainerService.GetAutomationStorageContainerInfo(SaveName);
            AssertionApi.IsTrue(container.ContainerExists());

            // Same preference flags as the folder-wide test.
            MercuryPreferences.AutoTestVerboseChoreographyLogs = true;
            MercuryPreferences.AutoTestEndActionOnFailSafeLifeTime = true;
            MercuryPreferences.AutoTestActivateBattleStateTimeout = true;
            MercuryPreferences.AutoTestUseAIEmpireReady = true;

            Session.SetLastMessage("Loading save " + container.Name);
            yield return Operations.OutGame.DoLoadSave(container);
            //Do some turns on this savegame
            yield return Operations.InGame.DoPassNumberOfTurns(NumberOfTurns);
            yield return new WaitForSeconds(1f);

            //Leaving game to go back to main menu
            yield return Operations.InGame.DoLeaveGame();
            // Scaled wait, unlike the realtime wait used by the folder-wide test after leaving.
            yield return new WaitForSeconds(5f);
        }

        /// <summary>
        /// Unity stores enum fields as integers. The explicit values 0 and 1 keep serialized
        /// choices pointing at the same member even if the members are reordered.
        /// </summary>
        public enum SaveFormat
        {
            Xml = 0,
            Binary = 1,
        }
    }
}
