// Stand-in for the game's data DiplomaticMoralInfluenceTypeUIMapper.
namespace Cyrotor.Mercury.Data.AI
{
	public class DiplomaticMoralInfluenceTypeUIMapper : Cyrotor.UI.UIMapper
	{
	}
}
