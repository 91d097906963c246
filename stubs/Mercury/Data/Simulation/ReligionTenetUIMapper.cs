// Stand-in for the game's data ReligionTenetUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class ReligionTenetUIMapper : Cyrotor.UI.UIMapper
	{
	}
}
