namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// The ten archetype categories of a persona. Category c maps its positive value to AI archetype
	/// bit 2c and its negative value to bit 2c+1, so the order must not change. Count is the number
	/// of categories, and also marks "no category" in an archetype prerequisite.
	/// </summary>
	public enum PersonaArchetypeCategories
	{
		Category0 = 0,
		Category1 = 1,
		Category2 = 2,
		Category3 = 3,
		Category4 = 4,
		Category5 = 5,
		Category6 = 6,
		Category7 = 7,
		Category8 = 8,
		Category9 = 9,
		Count = 10
	}
}
