using System.Linq;

namespace Cyrotor.Mercury.Avatar
{
    /// <summary>
    /// Holds two parallel arrays sorted by the same key, so index i in PersonalityNames and
    /// PersonalityDefinitionNames refers to the same definition.
    /// </summary>
    public static class AvatarPersonalityHelper
    {
        /// <summary>List of avatar personality names (prefix removed) sorted by name in ascending order</summary>
        public static StaticString[] PersonalityNames;
        /// <summary>List of avatar definition names sorted by name in ascending order</summary>
        public static StaticString[] PersonalityDefinitionNames;

        /// <summary>
        /// Both arrays are assigned together in InitializePersonalities, so this is false only
        /// before the first call.
        /// </summary>
        public static bool IsInitialized => PersonalityNames != null && PersonalityDefinitionNames != null;

        private static string prefix = "AvatarPersonality_";

        /// <summary>Sorts avatar personality names and definition names in ascending order</summary>
        public static void InitializePersonalities(AvatarPersonalityDefinition[] personalityDefinitions)
        {
            var amount = personalityDefinitions.Length;
            PersonalityNames = new StaticString[amount];
            PersonalityDefinitionNames = new StaticString[amount];

            // Sorting uses the lowercase name member, while the stored definition name reads Name;
            // both arrays follow this one ordering.
            var orderedDefinitions = personalityDefinitions.OrderBy(x => x.name).ToArray();
            for (int i = 0; i < amount; i++)
            {
                // definition name = full definition name (exact copy of OdinDatatableElement.Name)
                PersonalityDefinitionNames[i] = orderedDefinitions[i].Name;
                // personality name = definition name without prefix
                var personalityName = orderedDefinitions[i].name;
                // Replace removes every occurrence of the prefix, not only a leading one, so two
                // definitions could end up with equal personality names.
                personalityName = personalityName.Replace(prefix, string.Empty);
                PersonalityNames[i] = new StaticString(personalityName);
            }
        }

        /// <summary>Tries to get personality name's index from orderedPersonalityNames array</summary>
        public static bool TryGetPersonalityNameSortedIndex(StaticString personalityName, out int index)
        {
            // Throws if called before InitializePersonalities, since IndexOf rejects a null array;
            // a missing name gives -1 and false.
            index = System.Array.IndexOf(PersonalityNames, personalityName);
            return index >= 0;
        }
        
        /// <summary>Tries to get personality definition name's index from orderedPersonalityNames array</summary>
        public static bool TryGetPersonalityDefinitionSortedIndex(StaticString personalityDefinitionName, out int index)
        {
            index = System.Array.IndexOf(PersonalityDefinitionNames, personalityDefinitionName);
            return index >= 0;
        }
    }
}
