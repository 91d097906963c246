/*
 * One archetype category with its current value plus a left and a right Archetype value, each with
 * its own failure flags.
 */
using Cyrotor.Mercury.Data.AI;

namespace Cyrotor.Mercury.Persona
{
	public struct AvailableArchetype
	{
		public PersonaArchetypeCategories Category;

		public PersonaArchetypeValue CurrentValue;

		public PersonaElementAvailableFailureFlag LeftFailureFlags;

		public Archetype LeftValue;

		public PersonaElementAvailableFailureFlag RightFailureFlags;

		public Archetype RightValue;
	}
}
