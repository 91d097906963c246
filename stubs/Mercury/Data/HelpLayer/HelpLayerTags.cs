// Stand-in for the game's data HelpLayerTags.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public static class HelpLayerTags
	{
		public static Cyrotor.StaticString BlockerTag;
		public static Cyrotor.StaticString BuyoutModeTag;
		public static Cyrotor.StaticString CanChooseATenetTag;
		public static Cyrotor.StaticString CivicsChoiceEnactedTag;
		public static Cyrotor.StaticString CivicsItemAvailableTag;
		public static Cyrotor.StaticString CivicsItemEnactedTag;
		public static Cyrotor.StaticString CivicsItemLockedTag;
		public static Cyrotor.StaticString ConfirmationTag;
		public static Cyrotor.StaticString ConstructionModeTag;
		public static Cyrotor.StaticString CultureFreeTag;
		public static Cyrotor.StaticString CultureNotFreeTag;
		public static Cyrotor.StaticString CurrentlyResearchedTag;
		public static Cyrotor.StaticString DefaultTag;
		public static Cyrotor.StaticString DemandTag;
		public static Cyrotor.StaticString DeploymentTag;
		public static Cyrotor.StaticString EmpireWideTag;
		public static Cyrotor.StaticString EnabledTag;
		public static Cyrotor.StaticString EraBelowFiveTag;
		public static Cyrotor.StaticString EraEqualOrAboveFiveTag;
		public static Cyrotor.StaticString EraSixTag;
		public static Cyrotor.StaticString EraZeroTag;
		public static Cyrotor.StaticString ExpandedFactionCardTag;
		public static Cyrotor.StaticString ExpandedTag;
		public static Cyrotor.StaticString GrievanceTag;
		public static Cyrotor.StaticString InQueueTag;
		public static Cyrotor.StaticString MultiTag;
		public static Cyrotor.StaticString NoOngoingConstructionTag;
		public static Cyrotor.StaticString NoOngoingResearchTag;
		public static Cyrotor.StaticString NoRevolutionTag;
		public static Cyrotor.StaticString NomadicTag;
		public static Cyrotor.StaticString NotResearchedTag;
		public static Cyrotor.StaticString NotZeroTag;
		public static Cyrotor.StaticString OngoingConstructionTag;
		public static Cyrotor.StaticString OngoingResearchTag;
		public static Cyrotor.StaticString OngoingRevolutionTag;
		public static Cyrotor.StaticString OutpostTag;
		public static Cyrotor.StaticString ResearchedTag;
		public static Cyrotor.StaticString RevolutionSoonTag;
		public static Cyrotor.StaticString SiegeTag;
		public static Cyrotor.StaticString SocietyPopupControlBannerTag;
		public static Cyrotor.StaticString TenetToConfirmTag;
		public static Cyrotor.StaticString TheirCItyTag;
		public static Cyrotor.StaticString TheirEmpireBannerTag;
		public static Cyrotor.StaticString TheirOutpostTag;
		public static Cyrotor.StaticString YourCityTag;
		public static Cyrotor.StaticString YourOutpostTag;
		public static Cyrotor.StaticString ZeroTag;
	}
}
