// Stand-in for the game's data MinorGaugePermission.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum MinorGaugePermission
	{
		None = 0,
	}
}
