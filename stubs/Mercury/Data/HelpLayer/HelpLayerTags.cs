// Stand-in for the game's data HelpLayerTags.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public static class HelpLayerTags
	{
		public static Cyrotor.StaticString BlockerTag;
		public static dynamic BuyoutModeTag;
		public static Cyrotor.StaticString CanChooseATenetTag;
		public static Cyrotor.StaticString CivicsChoiceEnactedTag;
		public static Cyrotor.StaticString CivicsItemAvailableTag;
		public static Cyrotor.StaticString CivicsItemEnactedTag;
		public static Cyrotor.StaticString CivicsItemLockedTag;
		public static Cyrotor.StaticString ConfirmationTag;
		public static dynamic ConstructionModeTag;
		public static Cyrotor.StaticString CultureFreeTag;
		public static Cyrotor.StaticString CultureNotFreeTag;
		public static Cyrotor.StaticString CurrentlyResearchedTag;
		public static Cyrotor.StaticString DefaultTag;
		public static dynamic DemandTag;
		public static Cyrotor.StaticString DeploymentTag;
		public static Cyrotor.StaticString EmpireWideTag;
		public static Cyrotor.StaticString EnabledTag;
		public static dynamic EraBelowFiveTag;
		public static dynamic EraEqualOrAboveFiveTag;
		public static Cyrotor.StaticString EraSixTag;
		public static Cyrotor.StaticString EraZeroTag;
		public static Cyrotor.StaticString ExpandedFactionCardTag;
		public static Cyrotor.StaticString ExpandedTag;
		public static dynamic GrievanceTag;
		public static Cyrotor.StaticString InQueueTag;
		public static Cyrotor.StaticString MultiTag;
		public static dynamic NoOngoingConstructionTag;
		public static dynamic NoOngoingResearchTag;
		public static Cyrotor.StaticString NoRevolutionTag;
		public static Cyrotor.StaticString NomadicTag;
		public static Cyrotor.StaticString NotResearchedTag;
		public static dynamic NotZeroTag;
		public static dynamic OngoingConstructionTag;
		public static dynamic OngoingResearchTag;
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
		public static dynamic ZeroTag;
	}
}
