/*
 * Builds a wiki page title for a datatable element by putting a tag chosen from its runtime type
 * in front of its Name. For example, a UnitClass named Ranged gives "UnitClass_Ranged". The type
 * tests run in a fixed order and the first match returns, so that order decides the tag for an
 * element that passes several tests. Two generic overloads first get an element from its database
 * by name or from a DatatableElementReference, then pass it to the type-based overload. Every
 * failure path returns an empty string, and an error is logged for an unsupported type or for a
 * name missing from the database.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Wiki.Helpers
{
    internal static class TitleHelper
    {
        public static string GetTitle(IDatatableElement element)
        {
            // A null element gives an empty title and logs nothing, unlike the unsupported-type
            // case at the end.
            if (element == null)
            {
                return string.Empty;
            }
            if (element is UnitClass)
            {
                // string.Format calls ToString on element.Name, so the title is the tag, an
                // underscore and the name text.
                return string.Format("UnitClass_{0}", element.Name);
            }
            if (element is UnitSpecialty)
            {
                return string.Format("UnitSpecialty_{0}", element.Name);
            }
            if (element is BattleAbilityDefinition)
            {
                return string.Format("BattleAbility_{0}", element.Name);
            }
            if (element is TechnologyDefinition)
            {
                return string.Format("Technology_{0}", element.Name);
            }
            else if (element is EraDefinition)
            {
                return string.Format("Era_{0}", element.Name);
            }
            else if (element is ArtificialWonderDefinition)
            {
                return string.Format("ArtificialWonder_{0}", element.Name);
            }
            else if (element is NationalProjectDefinition)
            {
                return string.Format("NationalProject_{0}", element.Name);
            }
            else if (element is RepeatableDefinition)
            {
                return string.Format("Repeatable_{0}", element.Name);
            }
            else if (element is ExtensionDistrictDefinition)
            {
                return string.Format("District_{0}", element.Name);
            }
            else if (element is UnitDefinition)
            {
                return string.Format("Unit_{0}", element.Name);
            }
            else if (element is SettlementImprovementFamilyDefinition)
            {
                // This test runs before the SettlementImprovementDefinition and
                // ConstructibleDefinition tests, and each branch returns at once, so an element
                // matching more than one of these types takes the tag of the first test it passes.
                return string.Format("InfrastructureFamily_{0}", element.Name);
            }
            else if (element is SettlementImprovementDefinition)
            {
                return string.Format("Infrastructure_{0}", element.Name);
            }
            else if (element is ConstructibleDefinition)
            {
                // ConstructibleDefinition elements get the same Infrastructure_ tag as
                // SettlementImprovementDefinition elements, so two such elements with the same
                // Name get the same title.
                return string.Format("Infrastructure_{0}", element.Name);
            }
            else if (element is DeedDefinition)
            {
                // DeedDefinition elements share the District_ tag with ExtensionDistrictDefinition
                // elements.
                return string.Format("District_{0}", element.Name);
            }
            else if (element is Cyrotor.Mercury.Data.World.ResourceDepositDefinition)
            {
                return string.Format("Resource_{0}", element.Name);
            }
            else if (element is FactionDefinition)
            {
                return string.Format("Faction_{0}", element.Name);
            }
            else if (element is FactionTrait)
            {
                return string.Format("FactionTrait_{0}", element.Name);
            }
            else if (element is Cyrotor.Mercury.Data.World.BiomeDefinition)
            {
                return string.Format("Biome_{0}", element.Name);
            }
            else if (element is Cyrotor.Mercury.Data.World.PointOfInterestDefinition)
            {
                return string.Format("POI_{0}", element.Name);
            }
            else if (element is Cyrotor.Mercury.Data.World.TileDefinition)
            {
                return string.Format("Tile_{0}", element.Name);
            }
            else if (element is Cyrotor.Mercury.Data.World.NaturalWonderDefinition)
            {
                return string.Format("NaturalWonder_{0}", element.Name);
            }
            else if (element is CivicDefinition)
            {
                return string.Format("Civic_{0}", element.Name);
            }
            else if (element is TenetDefinition)
            {
                return string.Format("Tenet_{0}", element.Name);
            }
            else if (element is EraStarDefinition)
            {
                // EraStarDefinition elements share the Civic_ tag with CivicDefinition elements.
                return string.Format("Civic_{0}", element.Name);
            }
            else if (element is CompetitiveDeedDefinition)
            {
                // An element reaches this branch only if it failed every earlier test, including
                // the DeedDefinition test.
                return string.Format("Deed_{0}", element.Name);
            }
            else if (element is NarrativeEventDefinition)
            {
                return string.Format("NarrativeEvent_{0}", element.Name);
            }
            else if (element is FactionAffinityDefinition)
            {
                return string.Format("FactionAffinity_{0}", element.Name);
            }
            else if (element is Cyrotor.Mercury.Data.World.LandmarkDefinition)
            {
                return string.Format("Landmark_{0}", element.Name);
            }
            else if (element is PersonaBiasDefinition)
            {
                return string.Format("PersonaBias_{0}", element.Name);
            }
            else if (element is PersonaStrengthDefinition)
            {
                return string.Format("PersonaStrength_{0}", element.Name);
            }
            else if (element is AvatarMorphDefinition)
            {
                return string.Format("AvatarMorph_{0}", element.Name);
            }
            else if (element is AvatarFragmentDefinition)
            {
                return string.Format("AvatarFragment_{0}", element.Name);
            }
            else if (element is AvatarBeardMorphDefinition)
            {
                return string.Format("AvatarBeardMorph_{0}", element.Name);
            }
            else if (element is AvatarBodyDefinition)
            {
                return string.Format("AvatarBody_{0}", element.Name);
            }
            else if (element is AvatarPersonalityDefinition)
            {
                return string.Format("AvatarPersonality_{0}", element.Name);
            }
            else if (element is AvatarCostumeAffinityDefinition)
            {
                // Unlike the other avatar tags, this tag keeps the Definition suffix.
                return string.Format("AvatarCostumeAffinityDefinition_{0}", element.Name);
            }
            // Reached only when none of the tested types match. The log names the runtime type,
            // and the caller gets an empty string, as for null input.
            Diagnostics.LogError("{0} not supported for title inference", element.GetType().Name);
            return string.Empty;
        }
        /// <summary>
        /// Looks the element up by name in the database for T. A null or empty name returns an
        /// empty title before the database is touched.
        /// </summary>
        public static string GetTitle<T>(StaticString elementName) where T : class, IDatatableElement
        {
            if (StaticString.IsNullOrEmpty(elementName))
            {
                return string.Empty;
            }
            T elem = Databases.GetDatabase<T>().GetValue(elementName);
            if (elem != null)
            {
                return GetTitle(elem);
            }
            // A name missing from the database is logged with the type name of T, and the title is
            // empty.
            Diagnostics.LogError("Couldn't find value {0} in database of {1}", elementName, typeof(T).Name);
            return string.Empty;
        }
        /// <summary>
        /// Resolves the reference as a T and formats the result. If the reference resolves to null,
        /// the first overload returns an empty string without logging.
        /// </summary>
        public static string GetTitle<T>(DatatableElementReference elementReference) where T : class, IDatatableElement
        {
            return GetTitle(elementReference.GetDatatableElement<T>());
        }
    }
}
