// Stand-in for the framework's digital distribution platform list.
namespace Cyrotor.Framework.DigitalDistribution
{
	public enum DigitalPlatform
	{
		None,
		Steam,
		Epic,
		EGS,
		EpicGames,
		GOG,
		Heroic,
		Stadia
	}
}
