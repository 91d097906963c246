using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Xunit;

namespace Mercury.Tests.InGameUI
{
	/// <summary>
	/// Diplomacy: the diplomatic banner shows the other empires as the simulation presents the local empire's relations,
	/// and a portrait opens the diplomatic screen on that relation.
	/// </summary>
	[Collection("Game")]
	public class DiplomacyTests
	{
		private readonly GameFixture game;

		public DiplomacyTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// In a game of three major empires, the banner holds a portrait for each other empire (none for the local one) in the
		/// relation's state, the one not met marked unknown; a click on the portrait of the one at war takes the diplomatic
		/// cursor, which shows the diplomatic screen with their relation's state and its relations panel's actions: a click on
		/// one posts that action's order on that empire.
		/// </summary>
		[Fact]
		public void TheDiplomaticBannerOpensTheDiplomaticScreenOnTheOtherEmpiresRelation()
		{
			GameSnapshot.Data data = Screens.NewGame(3);
			DiplomaticSnapshot.Data diplomacy = Screens.Diplomacy(data);
			DiplomaticRelationSummaryInfo relation = diplomacy.LocalEmpireDiplomaticSummary.RelationSummaries[1];
			relation.OwnerKnowsOther = true;
			relation.CurrentState = DiplomaticStateType.War;
			relation.FeedbackedStateType = DiplomaticStateType.War;
			diplomacy.LocalEmpireDiplomaticSummary.RelationSummaries[1] = relation;
			Screens.Enter(this.game, data, diplomacy);

			DiplomaticPortrait[] portraits = Screens.Field<DiplomaticPortrait[]>(Screens.Window<DiplomaticBanner>(), "itemsPerEmpireIndex");
			Assert.True(GameFixture.RunUntil(() => Screens.Window<DiplomaticBanner>().Shown && portraits[1].StateType == DiplomaticStateType.War, 5));
			Assert.Null(portraits[0]);
			Assert.Equal(1, portraits[1].EmpireIndex);
			Assert.True(Screens.Field<Cyrotor.UI.Interactables.UIReactivityState>(Screens.Field<StyleAdditionalTagListeners>(portraits[2], "styleTagsListeners"), "currentReactivityState").Contains(new Cyrotor.StaticString("Unknown")));

			DiplomaticCursorSnapshot.Data cursor = Snapshots.DiplomaticCursorSnapshot.PresentationData;
			cursor.MyEmpireIndex = 0;
			cursor.OtherEmpireIndex = 1;
			cursor.RelationDetails.CurrentState = DiplomaticStateType.War;
			cursor.RelationDetails.LocalEmpireMoral.MaxMoral = 100;
			cursor.RelationDetails.OtherEmpireMoral.MaxMoral = 100;
			cursor.RelationDetails.SurrenderProposition.PoolAllocationIndex = -1;
			cursor.GrievanceEmpireIndex = cursor.GrievanceIndex = cursor.DemandEmpireIndex = cursor.DemandIndex = -1;
			cursor.RelationDetails.ActionInfo = new DiplomaticActionInfo[(int)System.Linq.Enumerable.Max((DiplomaticAction[])System.Enum.GetValues(typeof(DiplomaticAction))) + 1];
			for (int action = 0; action < cursor.RelationDetails.ActionInfo.Length; action++)
			{
				cursor.RelationDetails.ActionInfo[action] = new DiplomaticActionInfo { Action = (DiplomaticAction)action };
				cursor.RelationDetails.ActionInfo[action].Badges = new int[diplomacy.LocalEmpireDiplomaticSummary.Badges.Length];
			}

			cursor.OtherEmpireDiplomaticSummary = Screens.Diplomacy(data).LocalEmpireDiplomaticSummary;
			relation.OwnerEmpireIndex = 1;
			relation.OtherEmpireIndex = 0;
			cursor.OtherEmpireDiplomaticSummary.RelationSummaries[0] = relation;
			Snapshots.DiplomaticCursorSnapshot.SetPresentationData(cursor);
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(portraits[1], "button").Click();
			DiplomaticScreen screen = Screens.Window<DiplomaticScreen>();
			Assert.True(GameFixture.RunUntil(() => screen.Shown, 10));
			Assert.Equal("War", Screens.Text(Screens.Field<object>(screen, "negociationGroup"), "stateLabel"));

			DiplomaticScreen_ActionItem surpriseWar = System.Linq.Enumerable.Single(screen.GetComponentsInChildren<DiplomaticScreen_ActionItem>(), item => item.DiplomaticAction == DiplomaticAction.SurpriseWar);
			Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders.Clear();
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(surpriseWar, "button").Click();
			OrderDiplomaticAction order = Assert.IsType<OrderDiplomaticAction>(Assert.Single(Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders));
			Assert.Equal(1, order.OtherEmpireIndex);
			Assert.Equal(DiplomaticAction.SurpriseWar, order.DiplomaticAction);
		}
	}
}
