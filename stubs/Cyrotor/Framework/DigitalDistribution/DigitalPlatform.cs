// Stand-in for the framework's digital distribution platform list.
namespace Cyrotor.Framework.DigitalDistribution
{
	public enum DigitalPlatform
	{
		None,
		Steam,
		STEAM = Steam,
		Epic,
		EGS,
		EpicGames,
		GOG,
		GOG3 = GOG,
		Heroic,
		Stadia
	}
}
