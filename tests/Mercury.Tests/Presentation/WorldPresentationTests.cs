using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.GPUType;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using PresentationRoot = Cyrotor.Mercury.Presentation.Presentation;

namespace Mercury.Tests.Presentation
{
	/// <summary>
	/// In game, the world as the game snapshot holds it: the entities of an empire and its territories.
	/// </summary>
	[Collection("Game")]
	public class WorldPresentationTests : System.IDisposable
	{
		private readonly GameFixture game;

		private readonly List<string> audioScaleFaults = new List<string>();

		public WorldPresentationTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Leaves the game for the main menu.
		/// </summary>
		public void Dispose()
		{
			UnityEngine.Application.logMessageReceived -= this.OnEngineLog;
			Diagnostics.MessageLogged -= this.OnFrameworkLog;
			InGame.Leave();
		}

		/// <summary>
		/// The empire's city (its settlement and its center district) and its army get their entities on their tiles; the
		/// west territory that the city owns is the empire's and the city's region, the east one neutral until the empire
		/// claims it; the army's pawn is built, and walks along its path to the tile that the simulation moves the army to,
		/// where the move ends; meanwhile the effect event of its animator's state reaches the effects through the mecanim
		/// event manager; and the pawn's audio scale slave joins its army's audio scale group with no fault logged. Sent back
		/// to its dummy, the pawn's completion may send it back again, and that second move's completion runs too. Leaving
		/// the game unloads the territories' influence lines.
		/// </summary>
		[Fact]
		public void TheEntitiesAndTerritoriesFollowTheGameSnapshot()
		{
			UnityEngine.Application.logMessageReceived += this.OnEngineLog;
			Diagnostics.MessageLogged += this.OnFrameworkLog;
			int cityTile = (5 * InGame.Width) + 3;
			GameSnapshot.Data data = InGame.NewGame();
			data.SettlementInfo = new ArrayWithFrame<SettlementInfo>(new[] { new SettlementInfo { SimulationEntityGUID = new SimulationEntityGUID(11), TileIndex = cityTile, EmpireIndex = 0, SiegeInfoIndex = -1 } }, 1);
			data.LocalEmpireInfo.DistrictInfo = new ArrayWithFrame<DistrictInfo>(new[] { new DistrictInfo { SimulationEntityGUID = new SimulationEntityGUID(12), SettlementSimulationEntityGUID = 11, TileIndex = cityTile, EmpireIndex = 0, DistrictDefinitionName = new StaticString("Extension_Base_CityCenter"), IsAllocated = true, IsMainBorough = true, HealthRatio = 1f } }, 1);
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(21, (5 * InGame.Width) + 5) }, 1);
			data.TerritoryInfo.Data[0].Claimed = true;
			data.TerritoryInfo.Data[0].IsOwnedByCity = true;
			data.TerritoryInfo.Data[0].SettlementIndex = 0;
			data.TerritoryInfo.Data[0].SettlementGUID = new SimulationEntityGUID(11);

			InGame.Enter(this.game, data);

			PresentationEntityFactoryController factory = PresentationRoot.PresentationEntityFactoryController;
			PresentationDistrict district = factory.DistrictPresentationEntities.Select(access => access.Entity).Single(entity => entity != null);
			Assert.NotNull(factory.GetPresentationSettlement(11));
			Assert.Equal(new SimulationEntityGUID(11), district.SettlementGUID);
			Assert.Equal(PresentationRoot.PresentationWorldController.GetWorldPositionInUnityWorld(new WorldPosition(cityTile), true), district.transform.position);
			PresentationArmy army = Assert.Single(factory.PresentationArmyEntities.Where(entity => entity != null));
			Assert.Equal(21UL, army.SimulationEntityGuid);
			Assert.Equal(PresentationRoot.PresentationWorldController.GetWorldPositionInUnityWorld(new WorldPosition(5, 5), true), army.transform.position);

			MercuryTerritoryDataProvider territories = Object.FindObjectOfType<MercuryTerritoryDataProvider>();
			Assert.Equal(0, territories.GetTerritoryEmpireIndex(0));
			Assert.Equal(0, territories.GetTerritoryRegionIndex(0));
			Assert.Equal(-1, territories.GetTerritoryEmpireIndex(1));
			data.TerritoryInfo = new ArrayWithFrame<TerritoryInfo>(data.TerritoryInfo.Data, 2);
			data.TerritoryInfo.Data[1].Claimed = true;
			Snapshots.GameSnapshot.SetPresentationData(data);
			GameFixture.RunFrames(2);

			Assert.Equal(0, territories.GetTerritoryEmpireIndex(1));
			var influenceLines = Mercury.Tests.InGameUI.Screens.Field<WorldSpaceLinesWithSteps>(PresentationRoot.PresentationTerritoryController, "worldSpaceLinesWithSteps");
			Assert.True(influenceLines.Loaded);

			Assert.True(GameFixture.RunUntil(() => army.IsReady, 5));
			PresentationPawn pawn = Assert.Single(army.PresentationUnit.Pawns);
			Assert.True(pawn.MainSubPawn.MecanimEventInterpreter.IsValid);
			var particles = Cyrotor.Graphics.RenderContextAccess.GetInstance<Cyrotor.Graphics.Fx.IFxManager>().GetFxComponent<Cyrotor.Mercury.Fx.FxComponentShurikenNewParticleAdder>();
			int particleCount = particles.AddedParticleCount;

			int[] path = { (5 * InGame.Width) + 5, (5 * InGame.Width) + 6, (5 * InGame.Width) + 7 };
			Vector3 target = PresentationRoot.PresentationWorldController.GetWorldPositionInUnityWorld(new WorldPosition(path[2]), true);
			float distance = Vector3.Distance(pawn.Transform.position, target);
			data.ArmyPathNode = new ArrayWithFrame<ArmyPathNode>(path.Select((tile, index) => new ArmyPathNode { TileIndex = tile, PreviousPathNodeIndex = index - 1, NextPathNodeIndex = index + 1 < path.Length ? index + 1 : -1 }).ToArray(), 2);
			data.ArmyInfo.Data[0].TileIndex = path[2];
			data.ArmyInfo.Data[0].ArmyPathNodeCurrentIndex = 2;
			data.ArmyInfo.Data[0].MoveFrame = 1;
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(data.ArmyInfo.Data, 3);
			Snapshots.GameSnapshot.SetPresentationData(data);

			Assert.True(GameFixture.RunUntil(() => Vector3.Distance(pawn.Transform.position, target) < distance - 0.5f, 10));
			Assert.True(GameFixture.RunUntil(() => !army.IsMoving(), 20));
			Assert.True(Vector3.Distance(pawn.Transform.position, target) < 0.01f);
			Assert.True(particles.AddedParticleCount > particleCount);
			Assert.Empty(this.audioScaleFaults);

			bool secondMoveEnded = false;
			var back = new PresentationPawn.MoveTowardDummy(false);
			pawn.Transform.position += Vector3.right;
			pawn.DoMoveTowardDummy(ref back, moved =>
			{
				moved.Transform.position += Vector3.right;
				moved.DoMoveTowardDummy(ref back, again => secondMoveEnded = true);
			});
			Assert.True(GameFixture.RunUntil(() => secondMoveEnded));

			InGame.Leave();
			Assert.False(influenceLines.Loaded);
		}

		/// <summary>
		/// Once the game has started, the fog of war follows the local empire's bits in the visibility data: a tile it sees
		/// is visible, one it explored is explored but hidden (the fog's mask between a seen and an unknown tile's), and a new
		/// frame of the data moves what it sees; a foreign army shows on a tile that the empire sees, not on another.
		/// </summary>
		[Fact]
		public void TheFogFollowsTheVisibilityData()
		{
			GameSnapshot.Data data = InGame.NewGame(2);
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(23, 20), InGame.Army(24, 22) }, 1);
			data.ArmyInfo.Data[0].EmpireIndex = 1;
			data.ArmyInfo.Data[1].EmpireIndex = 1;
			data.IsPresentationFogOfWarEnabled = true;
			data.EmpireInfo[0].VisibilityBits = 1;
			data.EmpireInfo[0].ExplorationBits = 2;
			data.VisibilityInfo.Frame = 1;
			data.VisibilityInfo.VisibilityMap[20] = 1;
			data.VisibilityInfo.ExplorationMap[20] = 2;
			data.VisibilityInfo.ExplorationMap[21] = 2;
			data.VisibilityInfo.VisibilityMap[22] = 4;

			InGame.Start(this.game, data);

			PresentationVisibilityController visibility = PresentationRoot.PresentationVisibilityController;
			Assert.True(visibility.IsTileVisible(20));
			Assert.False(visibility.IsTileVisible(21));
			Assert.True(visibility.IsTileExplored(21));
			Assert.False(visibility.IsTileVisible(22));
			Assert.False(visibility.IsTileExplored(22));
			VisibilityEntry[] fog = Cyrotor.Graphics.RenderContextAccess.GetInstance<ConstHexBufferProvider>().VisibilityBuffer.WriteContent;
			Assert.True(fog[20].VisibilityMask > fog[21].VisibilityMask && fog[21].VisibilityMask > fog[22].VisibilityMask);
			PresentationArmy[] armies = PresentationRoot.PresentationEntityFactoryController.PresentationArmyEntities.Where(army => army != null).OrderBy(army => (ulong)army.SimulationEntityGuid).ToArray();
			Assert.True(GameFixture.RunUntil(() => armies.All(army => army.IsReady), 5));
			Assert.True(armies[0].PresentationUnit.IsVisible);
			Assert.False(armies[1].PresentationUnit.IsVisible);

			data.VisibilityInfo.Frame = 2;
			data.VisibilityInfo.VisibilityMap = new int[InGame.Width * InGame.Height];
			data.VisibilityInfo.VisibilityMap[21] = 1;
			Snapshots.GameSnapshot.SetPresentationData(data);
			GameFixture.RunFrames(2);

			Assert.False(visibility.IsTileVisible(20));
			Assert.True(visibility.IsTileExplored(20));
			Assert.True(visibility.IsTileVisible(21));
		}

		private void OnEngineLog(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Exception && stackTrace != null && stackTrace.Contains("AudioScale"))
			{
				this.audioScaleFaults.Add(condition);
			}
		}

		private void OnFrameworkLog(LogMessage message)
		{
			if (message.LogLevel >= LogLevel.Error && message.Message.Contains("audio scale"))
			{
				this.audioScaleFaults.Add(message.Message);
			}
		}
	}
}
