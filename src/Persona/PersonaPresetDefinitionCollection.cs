/*
 * Typed byte-keyed collection of persona preset definitions with no members of its own.
 */
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Persona
{
	public class PersonaPresetDefinitionCollection : DatatableElementWithByteKeyCollection<PersonaPresetDefinition>
	{
	}
}
