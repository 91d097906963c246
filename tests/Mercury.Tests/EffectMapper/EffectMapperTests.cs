using System.Linq;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Mercury.Tests.InGameUI;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.EffectMapper
{
	/// <summary>
	/// The effect mapper's property breakdowns, as the simulation answers them.
	/// </summary>
	[Collection("Game")]
	public class EffectMapperTests
	{
		private readonly GameFixture game;

		public EffectMapperTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// In game, the pointer over the technology popup's research net asks the simulation for the empire's research net
		/// breakdown; the simulation answers one line, and the breakdown tooltip shows it.
		/// </summary>
		[Fact]
		public void ABreakdownTooltipShowsTheSimulationsLines()
		{
			GameSnapshot.Data data = Screens.NewGame();
			Screens.Enter(this.game, data);
			Screens.Field<ControlBannerToggle>(Screens.Window<ControlBanner>(), "technologyButton").Toggle.Click();
			ControlBannerTechnologyPopup popup = Screens.Window<ControlBannerTechnologyPopup>();
			Assert.True(GameFixture.RunUntil(() => popup.Shown, 5));
			UITooltip tooltip = Screens.Field<UITooltip>(popup, "empireScienceNetTooltip");

			Mercury.Tests.Session.PlayedSimulation.Stop();
			SandboxManager.PostedRequests.Clear();
			UITooltipManager.Instance.Hover(tooltip);
			RequestPropertyBreakdownEvaluation request = null;
			Assert.True(GameFixture.RunUntil(() => (request = SandboxManager.PostedRequests.OfType<RequestPropertyBreakdownEvaluation>().LastOrDefault()) != null, 5));
			Assert.Equal("ResearchNet", request.PropertyName);
			Assert.Equal(data.EmpireInfo[0].SimulationEntityGuid, request.SimulationEntityGuid);
			request.PropertyBreakdownOutput.Lines.Add(new PropertyBreakdownOutput.LineData { Line = "Base +7" });
			SandboxManager.RequestTickets.Single(ticket => ticket.Billet == request).Complete();

			MercuryTooltipWindow tooltipWindow = Screens.Window<MercuryTooltipWindow>();
			Assert.True(GameFixture.RunUntil(() => tooltipWindow.Shown, 5));
			PropertyBreakdownTooltipBrick brick = tooltipWindow.GetComponentsInChildren<PropertyBreakdownTooltipBrick>(true).Single(candidate => candidate.UITransform.VisibleSelf);
			Assert.Equal("Base +7", Screens.Field<UILabel>(brick, "propertyBreakdownLines").Text);
			UITooltipManager.Instance.Out(tooltip);

			// An operation back in the pool after an evaluation with a faction evaluates next without one.
			EffectMapperManager effectMapper = UnityEngine.Object.FindObjectOfType<EffectMapperManager>();
			ConstructibleEffectAsyncOperation effects = effectMapper.GetConstructibleEffects(new ConstructibleDefinition(), data.EmpireInfo[0].SimulationEntityGuid, new FactionDefinition());
			SandboxManager.RequestTickets.Last().Complete();
			effects.Dismiss();
			Assert.Same(effects, effectMapper.GetConstructibleEffects(new ConstructibleDefinition(), data.EmpireInfo[0].SimulationEntityGuid));
			Assert.Null(SandboxManager.PostedRequests.OfType<RequestConstructibleEffectEvaluation>().Last().FactionDefinition);
			SandboxManager.RequestTickets.Last().Complete();
			effects.Dismiss();

			// A breakdown read once it has completed still holds the simulation's lines.
			PropertyBreakdownAsyncOperation breakdown = effectMapper.GetPropertyBreakdownEvaluation(data.EmpireInfo[0].SimulationEntityGuid, "ResearchNet", Cyrotor.Mercury.Simulation.BreakdownOptions.None);
			breakdown.PropertyBreakdownOutput.Lines.Add(new PropertyBreakdownOutput.LineData { Line = "Base +7" });
			SandboxManager.RequestTickets.Last().Complete();
			int lineCount = 0;
			breakdown.UponCompletion(operation => lineCount = breakdown.PropertyBreakdownOutput.Lines.Count).Dismiss();
			Assert.Equal(1, lineCount);
		}
	}
}
