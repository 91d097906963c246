using Cyrotor.UI;

namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// A persona offered for selection, either a preset or a custom one.
	/// </summary>
	public struct AvailablePersona
	{
		public bool IsPreset;

		public StaticString Name;

		public string Portrait;

		public PersonaPresetDefinition.PersonaFlags Flags;

		public PersonaElementAvailableFailureFlag FailureFlags;

		public PersonaSummary PersonaSummary;

		public UITexture PortraitTexture;

		/// <summary>
		/// The availability failures of a persona, under the names the competitor slots use.
		/// </summary>
		public static class PersonaAvailabilityFlags
		{
			/// <summary>
			/// The persona is offered only to players who have not bought the game.
			/// </summary>
			public const PersonaElementAvailableFailureFlag OnlyForFreeUsers = PersonaElementAvailableFailureFlag.OnlyForFreeUsers;
		}

		/// <summary>
		/// Portrait and FailureFlags are not copied, so the target keeps its own values for those
		/// fields.
		/// </summary>
		public void CopyTo(ref AvailablePersona other)
		{
			other.IsPreset = IsPreset;
			other.Name = Name;
			other.Flags = Flags;
			PersonaSummary.CopyTo(ref other.PersonaSummary);
			other.PortraitTexture = PortraitTexture;
		}
	}
}
