// Stand-in for the game's data AffinityUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class AffinityUIMapper : Cyrotor.UI.UIMapper
	{
		public string ActiveAbilityDescription;
		public string ActiveAbilityName;
		public string ActiveAbilityTitle;
		public string PassiveAbilityName;
		public string FameRewardDescription;
		public string AffinityTooltipTitle;
	}
}
