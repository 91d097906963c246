// Stand-in for the game's data CulturalProximityUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CulturalProximityUIMapper : Cyrotor.UI.UIMapper
	{
		public string MinorFactionDescription;
		public string MinorFactionAttitude;
	}
}
