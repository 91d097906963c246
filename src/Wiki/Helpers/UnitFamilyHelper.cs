/*
 * Walks unit family definitions to find related units: the next or previous upgrade, units sharing
 * a level group, and replacement links between Upgrade and Obsolete levels. A family is a list of
 * levels indexed from 0 to LevelCount - 1, each with a level type, a group id and its unit
 * elements, and a level's representative unit is Elements[0]. The in-family searches do the work.
 * GetNextUnit and GetPreviousUnit extend them across families linked by NextFamilyName, recursing
 * with level -1 so the search starts at the edge of the linked family. All lookups share one
 * lazily fetched family database.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using System.Collections.Generic;
using System.Linq;

namespace Cyrotor.Mercury.Wiki.Helpers
{
    public static class UnitFamilyHelper
    {
        /// <summary>
        /// Filled on first use by any public lookup that reads the database, then reused.
        /// </summary>
        static IDatabase<UnitFamilyDefinition> familyDatabase;
        /// <summary>
        /// Finds the first Upgrade level after the given level that sits in a different group; the
        /// first element of that level is the result. A level of -1 searches from the first level
        /// with no group to leave; any other out-of-range level gives false.
        /// </summary>
        public static bool TryGetNextUnitInFamily(UnitFamilyDefinition familyDefinition, int level, out UnitDefinition nextUnit)
        {
            nextUnit = null;
            if (level >= familyDefinition.LevelCount || level < -1)
            {
                return false;
            }
            // At level -1 the current level is a default value that is never compared, because the
            // group test below is skipped when level < 0.
            ConstructibleFamilyLevel<UnitDefinition> currentUnitLevel = level >= 0 ? familyDefinition.ConstructiblesByLevel[level] : default(ConstructibleFamilyLevel<UnitDefinition>);
            for (int i = level + 1; i < familyDefinition.LevelCount; i++)
            {
                ConstructibleFamilyLevel<UnitDefinition> check = familyDefinition.ConstructiblesByLevel[i];
                // Take levels 0 Upgrade group A, 1 Obsolete group A and 2 Upgrade group B. From
                // level 0 the search skips level 1 as not Upgrade and stops at level 2, because B
                // differs from A. From -1 it stops at level 0.
                if (check.LevelType == LevelTypes.Upgrade && (level < 0 || check.LevelGroupId != currentUnitLevel.LevelGroupId))
                {
                    nextUnit = check.Elements[0];
                    break;
                }
            }

            return nextUnit != null;
        }

        /// <summary>
        /// Mirrors TryGetNextUnitInFamily but searches downward. A negative level becomes
        /// LevelCount, which means starting from the last level and accepting the first Upgrade
        /// level met, whatever its group.
        /// </summary>
        public static bool TryGetPreviousUnitInFamily(UnitFamilyDefinition familyDefinition, int level, out UnitDefinition previousUnit)
        {
            previousUnit = null;
            if (level < 0)
            {
                level = familyDefinition.LevelCount;
            }
            ConstructibleFamilyLevel<UnitDefinition> currentUnitLevel = level < familyDefinition.LevelCount ? familyDefinition.ConstructiblesByLevel[level] : default(ConstructibleFamilyLevel<UnitDefinition>);
            for (int i = level - 1; i >= 0; i--)
            {
                ConstructibleFamilyLevel<UnitDefinition> check = familyDefinition.ConstructiblesByLevel[i];
                // With the levels above, from level 2 (group B) the search skips Obsolete level 1
                // and returns level 0's first unit, because A differs from B. From LevelCount it
                // returns level 2's first unit.
                if (check.LevelType == LevelTypes.Upgrade && (level == familyDefinition.LevelCount || check.LevelGroupId != currentUnitLevel.LevelGroupId))
                {
                    previousUnit = check.Elements[0];
                    break;
                }
            }

            return previousUnit != null;
        }

        /// <summary>
        /// Searches the named family first, then follows NextFamilyName from before its first level,
        /// so that its level 0 counts. A family name missing from the database makes firstFamily null.
        /// </summary>
        public static UnitDefinition GetNextUnit(string family, int currentLevel)
        {
            if(familyDatabase == null)
            {
                familyDatabase = Databases.GetDatabase<UnitFamilyDefinition>();
            }
            UnitFamilyDefinition firstFamily = familyDatabase.GetValue(new StaticString(family));
            if (TryGetNextUnitInFamily(firstFamily, currentLevel, out UnitDefinition nextUnit))
            {
                return nextUnit;
            }
            // Each step follows one NextFamilyName link, so the search walks the chain until a
            // family has a matching level or a family has no successor, which gives null.
            if (firstFamily.NextFamilyName != StaticString.Empty)
            {
                return GetNextUnit(firstFamily.NextFamilyName.ToString(), -1);
            }
            return null;
        }

        public static UnitDefinition GetPreviousUnit(string family, int currentLevel)
        {
            if (familyDatabase == null)
            {
                familyDatabase = Databases.GetDatabase<UnitFamilyDefinition>();
            }
            if (TryGetPreviousUnitInFamily(familyDatabase.GetValue(new StaticString(family)), currentLevel, out UnitDefinition previousUnit))
            {
                return previousUnit;
            }
            // Finds the family whose NextFamilyName points to this family, then continues in it
            // from its last level. The result is null when no family chains into this one.
            var firstFamily = familyDatabase.GetValues().FirstOrDefault(f => f.NextFamilyName.ToString() == family);
            if (firstFamily == null)
            {
                return null;
            }
            // TryGetPreviousUnitInFamily turns level -1 into LevelCount, so the search starts at
            // that family's last level.
            return GetPreviousUnit(firstFamily.Name.ToString(), -1);
        }

        /// <summary>
        /// Collects the units of every level in the family whose group id equals that of the unit's
        /// own level, including that level itself, then drops every entry whose Name equals the
        /// unit's. unit.Level is used directly as the index into ConstructiblesByLevel.
        /// </summary>
        public static List<UnitDefinition> GetSiblingsUnit(UnitDefinition unit)
        {
            if (familyDatabase == null)
            {
                familyDatabase = Databases.GetDatabase<UnitFamilyDefinition>();
            }
            UnitFamilyDefinition unitFamilyDefinition = familyDatabase.GetValue(unit.Family);
            ConstructibleFamilyLevel<UnitDefinition> constructible = unitFamilyDefinition.ConstructiblesByLevel[unit.Level];
            var siblings = new List<UnitDefinition>();
            foreach (ConstructibleFamilyLevel<UnitDefinition> unitLevel in unitFamilyDefinition.ConstructiblesByLevel)
            {
                if (unitLevel.LevelGroupId == constructible.LevelGroupId)
                {
                    siblings.AddRange(unitLevel.Elements);
                }
            }
            return siblings.Where(s => s.Name != unit.Name).ToList();
        }
        /// <summary>
        /// Only a unit on an Obsolete level has a replacement. Walking down from its own level
        /// while the group id stays the same, the first Upgrade level met gives its first unit.
        /// Reaching another group or passing level 0 without one gives null. For example, with
        /// Upgrade A at level 0 and Obsolete A at level 1, the unit at level 1 is replaced by level
        /// 0's first unit.
        /// </summary>
        public static UnitDefinition GetReplacingUnit(UnitDefinition unit)
        {
            if (familyDatabase == null)
            {
                familyDatabase = Databases.GetDatabase<UnitFamilyDefinition>();
            }

            UnitFamilyDefinition unitFamilyDefinition = familyDatabase.GetValue(unit.Family);

            ConstructibleFamilyLevel<UnitDefinition> constructible = unitFamilyDefinition.ConstructiblesByLevel[unit.Level];
            if (constructible.LevelType != LevelTypes.Obsolete)
            {
                return null;
            }
            for (int i = unit.Level; i >= 0; i--)
            {
                ConstructibleFamilyLevel<UnitDefinition> replacingUnit = unitFamilyDefinition.ConstructiblesByLevel[i];
                if (replacingUnit.LevelGroupId != constructible.LevelGroupId)
                {
                    break;
                }
                if (replacingUnit.LevelType == LevelTypes.Upgrade)
                {
                    return replacingUnit.Elements[0];
                }
            }

            return null;
        }

        /// <summary>
        /// The inverse of GetReplacingUnit. For a unit on an Upgrade level, it walks up from that
        /// level through the same group and collects all units of each Obsolete level. A unit on
        /// any other level type gets an empty list. With the levels above, the unit at level 0 gets
        /// level 1's units.
        /// </summary>
        public static List<UnitDefinition> GetReplacedByUnit(UnitDefinition unit)
        {
            var buildings = new List<UnitDefinition>();
            if (familyDatabase == null)
            {
                familyDatabase = Databases.GetDatabase<UnitFamilyDefinition>();
            }
            UnitFamilyDefinition unitFamilyDefinition = familyDatabase.GetValue(unit.Family);
            ConstructibleFamilyLevel<UnitDefinition> replacingUnit = unitFamilyDefinition.ConstructiblesByLevel[unit.Level];
            if (replacingUnit.LevelType != LevelTypes.Upgrade)
            {
                return buildings;
            }
            for (int i = unit.Level; i < unitFamilyDefinition.LevelCount; i++)
            {
                ConstructibleFamilyLevel<UnitDefinition> upgradeBuilding = unitFamilyDefinition.ConstructiblesByLevel[i];
                if (upgradeBuilding.LevelGroupId != replacingUnit.LevelGroupId)
                {
                    break;
                }
                if (upgradeBuilding.LevelType == LevelTypes.Obsolete)
                {
                    buildings.AddRange(upgradeBuilding.Elements);
                }
            }

            return buildings;
        }
    }
}
