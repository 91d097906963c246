/*
 * Limits for biases, strengths and archetypes, with an array of available entries of each kind.
 */
namespace Cyrotor.Mercury.Persona
{
	public struct CurrentCustomizableInfo
	{
		public int BiasLimit;

		public int StrengthLimit;

		public int ArchetypeLimit;

		public AvailableBias[] AvailableBiases;

		public AvailableStrength[] AvailableStrengths;

		public AvailableArchetype[] AvailableArchetypes;
	}
}
