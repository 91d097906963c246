using System.Runtime.CompilerServices;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// The personas and avatars of the slots, which the client hands to the sandbox with its start settings.
	/// </summary>
	public static class SandboxStartSettingsExtensions
	{
		private static readonly ConditionalWeakTable<SandboxStartSettings, Persona.PersonaContent[]> personaContents = new ConditionalWeakTable<SandboxStartSettings, Persona.PersonaContent[]>();

		private static readonly ConditionalWeakTable<SandboxStartSettings, Avatar.AvatarSummary[]> avatarSummaries = new ConditionalWeakTable<SandboxStartSettings, Avatar.AvatarSummary[]>();

		extension(SandboxStartSettings settings)
		{
			/// <summary>
			/// Gets or sets the persona of each slot; one per major empire until set.
			/// </summary>
			public Persona.PersonaContent[] PersonaContents
			{
				get => SandboxStartSettingsExtensions.personaContents.GetValue(settings, key => new Persona.PersonaContent[key.NumberOfMajorEmpires]);
				set => SandboxStartSettingsExtensions.personaContents.AddOrUpdate(settings, value);
			}

			/// <summary>
			/// Gets or sets the avatar of each slot; one per major empire until set.
			/// </summary>
			public Avatar.AvatarSummary[] AvatarSummaries
			{
				get => SandboxStartSettingsExtensions.avatarSummaries.GetValue(settings, key => new Avatar.AvatarSummary[key.NumberOfMajorEmpires]);
				set => SandboxStartSettingsExtensions.avatarSummaries.AddOrUpdate(settings, value);
			}
		}
	}
}
