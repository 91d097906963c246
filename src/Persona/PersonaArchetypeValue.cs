namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// Position of a persona on one archetype category: left, centre or right. The values follow
	/// the order of the archetype card's toggles (0 left, 1 centre, 2 right) and are stored as one
	/// byte per category in <see cref="PersonaContent.ArchetypeValues"/>.
	/// </summary>
	public enum PersonaArchetypeValue : byte
	{
		/// <summary>
		/// The left side of the category; it maps to the category's positive AI archetype.
		/// </summary>
		Left = 0,

		/// <summary>
		/// The centre of the category: no archetype is taken.
		/// </summary>
		Center = 1,

		/// <summary>
		/// The right side of the category; it maps to the category's negative AI archetype.
		/// </summary>
		Right = 2,

		/// <summary>
		/// Same as <see cref="Left"/>, as the AI archetype mapping names it.
		/// </summary>
		Positive = Left,

		/// <summary>
		/// Same as <see cref="Right"/>, as the AI archetype mapping names it.
		/// </summary>
		Negative = Right,

		/// <summary>
		/// Same as <see cref="Center"/>, the value every category starts with.
		/// </summary>
		Neutral = Center,

		/// <summary>
		/// Same as <see cref="Center"/>, as the archetype card names it.
		/// </summary>
		Balanced = Center
	}
}
