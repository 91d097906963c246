// Stand-in for the game's data DiplomaticAgreementCategoryUIMapper.
namespace Cyrotor.Mercury.Data.AI
{
	public class DiplomaticAgreementCategoryUIMapper : Cyrotor.UI.UIMapper
	{
	}
}
