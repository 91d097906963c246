/*
 * Runs a consistency check over five avatar definition databases: costumes, beard morphs, bodies,
 * fragments and personalities. It gathers the log lines each check returns and puts a summary line
 * in front of them. One invalid-reference counter is passed by ref through all five checks, so the
 * summary reports a single total. A frame is yielded after each check. The text goes to the normal
 * log when nothing was counted and to the error log otherwise.
 */
namespace Cyrotor.Mercury.Automation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Cyrotor;
    using Cyrotor.Framework;
    using Cyrotor.Mercury.Avatar;
    using UnityEngine;

    [CreateAssetMenu(fileName = "TestAvatarReference", menuName = "Mercury/Production/AutomationTest/AutomationAssetTestAvatarReference")]
    public class AutomationAssetTestAvatarReference : AutomationAssetTest
    {
        public override IEnumerator DoTest()
        {
            int defsCount = 0;
            int invalidGuidRefCount = 0;
            int missingUIMapperCount = 0;
            IDatabase<AvatarCostumDefinition> databaseCostumes = Databases.GetDatabase<AvatarCostumDefinition>(false);
            IDatabase<AvatarBeardMorphDefinition> databaseBeards = Databases.GetDatabase<AvatarBeardMorphDefinition>(false);
            IDatabase<AvatarBodyDefinition> databaseBodies = Databases.GetDatabase<AvatarBodyDefinition>(false);
            IDatabase<AvatarFragmentDefinition> databaseFragments = Databases.GetDatabase<AvatarFragmentDefinition>(false);
            IDatabase<AvatarPersonalityDefinition> databasePersonalities = Databases.GetDatabase<AvatarPersonalityDefinition>(false);
            // GetValues gives arrays, and their lengths are summed later for the definition count
            // in the summary.
            AvatarCostumDefinition[] costumes = databaseCostumes.GetValues();
            AvatarBeardMorphDefinition[] beards = databaseBeards.GetValues();
            AvatarBodyDefinition[] bodies = databaseBodies.GetValues();
            AvatarFragmentDefinition[] fragments = databaseFragments.GetValues();
            AvatarPersonalityDefinition[] personalities = databasePersonalities.GetValues();
            List<string> logs = new List<string>();
            // The same invalidGuidRefCount variable is handed to every check by ref, so whatever
            // each check adds ends up in one running total.
            logs.AddRange(AvatarDataController.CheckCostumeDataConsistency(costumes, ref invalidGuidRefCount));
            // Yielding null between checks lets the coroutine resume on a later frame instead of
            // running all five checks at once.
            yield return null;
            logs.AddRange(AvatarDataController.CheckBeardMorphDataConsistency(beards, ref invalidGuidRefCount));
            yield return null;
            logs.AddRange(AvatarDataController.CheckBodyDataConsistency(bodies, ref invalidGuidRefCount));
            yield return null;
            logs.AddRange(AvatarDataController.CheckFragmentDataConsistency(fragments, ref invalidGuidRefCount));
            yield return null;
            logs.AddRange(AvatarDataController.CheckPersonalityDataConsistency(personalities, ref invalidGuidRefCount));
            yield return null;
            // For example, 3 costumes, 2 beards, 4 bodies, 10 fragments and 1 personality give 20
            // definitions checked.
            defsCount = costumes.Length + beards.Length + bodies.Length + fragments.Length + personalities.Length;
            string allLogs = string.Join("\n", logs.ToArray());
            // The summary is inserted at index 0 so it heads the text. If no check returned lines,
            // Join yields an empty string and the summary alone is logged.
            allLogs = allLogs.Insert(0, string.Format("[AutomationTest] {0} definitions checked, {1} invalid Guid references in avatar presentation definitions.\n", defsCount, invalidGuidRefCount));
            if ((invalidGuidRefCount == 0) && (missingUIMapperCount == 0))
            {
                Diagnostics.Log(allLogs);
            }
            else
            {
                Diagnostics.LogError(allLogs);
            }
        }
    }
}
