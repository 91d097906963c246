/*
 * One strength entry: its index in the persona, element and family names, failure flags and a
 * quality int.
 */
namespace Cyrotor.Mercury.Persona
{
	public struct AvailableStrength
	{
		public int IndexInPersona;

		public StaticString ElementName;

		public PersonaElementAvailableFailureFlag FailureFlags;

		public int StrengthQuality;

		public StaticString FamilyName;
	}
}
