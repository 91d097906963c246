/*
 * One bias entry: its index in the persona, element and family names, failure flags and a quality
 * int.
 */
namespace Cyrotor.Mercury.Persona
{
	public struct AvailableBias
	{
		public int IndexInPersona;

		public StaticString ElementName;

		public PersonaElementAvailableFailureFlag FailureFlags;

		public int BiasQuality;

		public StaticString FamilyName;
	}
}
