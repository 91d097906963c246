/*
 * Persona description holding archetype values and the used prefix of its bias and strength
 * arrays.
 */
using System;

namespace Cyrotor.Mercury.Persona
{
	public struct PersonaInfo
	{
		public string Name;

		public PersonaArchetypeValue[] ArchetypeValuePerCategory;

		public int UsedBiasesCount;

		public PersonaBiasDefinition[] Biases;

		public int UsedStrengthCount;

		public PersonaStrengthDefinition[] Strengths;

		/// <summary>
		/// Copies into the target's existing arrays, which must already be large enough; Name is
		/// not copied, and only the used bias and strength entries are.
		/// </summary>
		public void CopyTo(ref PersonaInfo other)
		{
			Array.Copy(ArchetypeValuePerCategory, other.ArchetypeValuePerCategory, ArchetypeValuePerCategory.Length);
			other.UsedBiasesCount = UsedBiasesCount;
			Array.Copy(Biases, other.Biases, UsedBiasesCount);
			other.UsedStrengthCount = UsedStrengthCount;
			Array.Copy(Strengths, other.Strengths, UsedStrengthCount);
		}
	}
}
