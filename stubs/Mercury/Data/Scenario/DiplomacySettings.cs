// Stand-in for the game's scenario settings of diplomacy.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class DiplomacySettings
	{
		public bool EnableDiplomacyActions = true;
	}
}
