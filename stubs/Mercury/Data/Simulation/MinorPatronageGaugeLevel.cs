// Stand-in for the game's data MinorPatronageGaugeLevel.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct MinorPatronageGaugeLevel
	{
	}
}
