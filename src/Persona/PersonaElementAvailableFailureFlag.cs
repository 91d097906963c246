using System;

namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// Why a persona element (archetype side, bias, strength) or a listed persona cannot be picked.
	/// None means it is available.
	/// </summary>
	[Flags]
	public enum PersonaElementAvailableFailureFlag
	{
		None = 0,

		/// <summary>
		/// The element needs downloadable content that is not installed.
		/// </summary>
		MissingDownload = 1 << 0,

		/// <summary>
		/// An element of the same family is already in the persona.
		/// </summary>
		SameFamily = 1 << 1,

		/// <summary>
		/// The bias's archetype prerequisite does not hold for the persona's archetypes.
		/// </summary>
		ArchetypeNotMatching = 1 << 2,

		/// <summary>
		/// The persona already uses every slot of this kind.
		/// </summary>
		InPersonaIsFull = 1 << 3,

		/// <summary>
		/// The element is not unlocked by the player's trophies yet.
		/// </summary>
		Locked = 1 << 4,

		/// <summary>
		/// The persona needs a connection to the profile server, which is not there.
		/// </summary>
		Connection = 1 << 5,

		/// <summary>
		/// The persona needs statistics that the player does not have yet.
		/// </summary>
		Statistics = 1 << 6,

		/// <summary>
		/// The persona is offered only to players who have not bought the game.
		/// </summary>
		OnlyForFreeUsers = 1 << 7
	}
}
