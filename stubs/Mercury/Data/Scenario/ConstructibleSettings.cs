// Stand-in for the game's scenario settings of constructibles.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class ConstructibleSettings
	{
		public bool EnableArtificialWonders = true;

		public bool IsConstructibleValid(StaticString constructibleName)
		{
			return true;
		}
	}
}
