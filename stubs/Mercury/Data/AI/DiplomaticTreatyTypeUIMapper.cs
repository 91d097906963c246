// Stand-in for the game's data DiplomaticTreatyTypeUIMapper.
namespace Cyrotor.Mercury.Data.AI
{
	public class DiplomaticTreatyTypeUIMapper : Cyrotor.UI.UIMapper
	{
	}
}
