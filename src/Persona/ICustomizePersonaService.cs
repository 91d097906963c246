/*
 * Service contract for a persona customization session. The Start calls return a PersonaId.
 * Strength, bias and archetype calls add, remove or change entries by name or by index. Three
 * events signal changes to the available lists.
 */
using System;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Persona
{
	public interface ICustomizePersonaService : IService
	{
		event Action AvailableBiasesChanged;

		event Action AvailableStrengthChanged;

		event Action AvailableArchetypeChanged;

		/// <summary>
		/// A ref return, so callers reach the stored struct without copying it.
		/// </summary>
		ref CurrentCustomizableInfo CurrentCustomizableInfo { get; }

		PersonaId StartLocalPersonaCustomization(int customPersonaIndex);

		PersonaId StartPersonaCustomization(PersonaId originalPersonaId);

		void StopPersonaCustomization();

		void SaveCurrentCustomization();

		void RevertPersonaChanges();

		void ApplyCurrentPlayerAvatarToCustomizePersona();

		void AddStrength(StaticString elementName);

		void RemoveStrengthAt(int index);

		void ChangeStrength(int index, StaticString elementName);

		void AddBias(StaticString elementName);

		void RemoveBiasAt(int index);

		void ChangeBias(int index, StaticString elementName);

		void ChangeArchetype(PersonaArchetypeCategories archetype, PersonaArchetypeValue value);

		/// <summary>
		/// The array and its count both pass by ref, letting the implementation replace the array
		/// and set the count.
		/// </summary>
		void FillInvalidBiasForNewArchetype(PersonaArchetypeCategories archetype, PersonaArchetypeValue newValue, ref StaticString[] invalidElement, ref int invalidElementCount);
	}
}
