// Stand-in for the game's data DiplomaticStateTypeUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class DiplomaticStateTypeUIMapper : Cyrotor.UI.UIMapper
	{
	}
}
