using System;

namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// An archetype that a persona must have (or, when inverted, must not have) for an element to
	/// be picked. An <see cref="ArchetypeCategory"/> of <see cref="PersonaArchetypeCategories.Count"/>
	/// means there is no prerequisite.
	/// </summary>
	[Serializable]
	public struct PersonaArchetypePrerequisite
	{
		public PersonaArchetypeCategories ArchetypeCategory;

		public PersonaArchetypeValue ArchetypeValue;

		public bool IsInverted;

		/// <summary>
		/// A prerequisite that always holds.
		/// </summary>
		public static PersonaArchetypePrerequisite None = new PersonaArchetypePrerequisite
		{
			ArchetypeCategory = PersonaArchetypeCategories.Count,
			ArchetypeValue = PersonaArchetypeValue.Center,
			IsInverted = false
		};
	}
}
