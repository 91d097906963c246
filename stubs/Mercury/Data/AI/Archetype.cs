// Stand-in for the game's data Archetype.
namespace Cyrotor.Mercury.Data.AI
{
	public class Archetype
	{
		public static Cyrotor.Mercury.Data.AI.Archetype None;

		public Cyrotor.UI.UIMapper GetEnumUIMapper()
		{
			return default;
		}
	}
}
