using System.Linq;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using PresentationRoot = Cyrotor.Mercury.Presentation.Presentation;
using Screens = Mercury.Tests.InGameUI.Screens;

namespace Mercury.Tests.Presentation
{
	/// <summary>
	/// In game, the camera on the keys and the wheel, a click on the map, and a camera sequence.
	/// </summary>
	[Collection("Game")]
	public class CameraAndCursorTests : System.IDisposable
	{
		private readonly GameFixture game;

		public CameraAndCursorTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Leaves the game for the main menu.
		/// </summary>
		public void Dispose()
		{
			InGame.Leave();
		}

		/// <summary>
		/// In a started game, the camera mover pans the camera east while the key of the camera map's right axis is held, and
		/// zooms out on the wheel turned back. A click on the focus button of a culture conversion notification takes the
		/// society cursor, whose camera modifier limits the zoom: the zoom key held down does not take the zoom past its limits.
		/// </summary>
		[Fact]
		public void TheCameraPansOnTheKeysAndZoomsOnTheWheel()
		{
			InGame.Start(this.game, InGame.NewGame());
			Transform camera = RenderContextAccess.GetInstance<CameraGraphicService>(0).Camera.transform;
			UnityEngine.Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
			GameFixture.RunFrames(30);
			Vector3 start = camera.position;

			UnityEngine.Input.SetKey(KeyCode.D, true);
			GameFixture.RunFrames(30);
			UnityEngine.Input.SetKey(KeyCode.D, false);
			GameFixture.RunFrames(30);
			Assert.True(camera.position.x > start.x + 1f);
			Assert.Equal(start.z, camera.position.z, 2);

			float zoomRatio = PresentationRoot.PresentationCameraController.ZoomRatio;
			float altitude = camera.position.y;
			UnityEngine.Input.Scroll(new Vector2(0f, -1f));
			GameFixture.RunFrames(30);
			Assert.True(PresentationRoot.PresentationCameraController.ZoomRatio > zoomRatio);
			Assert.True(camera.position.y > altitude);

			NotificationBannerSnapshot.Data banner = Snapshots.NotificationBannerSnapshot.PresentationData;
			banner.Notifications.Add(new Notification<CultureConversionStartedNotificationData> { NotificationId = 1, NotificationDataType = typeof(CultureConversionStartedNotificationData), NotificationStatus = NotificationStatus.Active });
			Snapshots.NotificationBannerSnapshot.SetPresentationData(banner);
			var items = Screens.Field<System.Collections.Generic.List<Cyrotor.Mercury.UI.NotificationBanner_Item>>(Screens.Window<Cyrotor.Mercury.UI.NotificationBanner>(), "currentItems");
			Assert.True(GameFixture.RunUntil(() => items.Count == 1, 5));
			Screens.Field<Cyrotor.UI.Interactables.UIButton>(items[0], "focusButton").Click();
			GameFixture.RunFrames(30);
			Assert.IsType<SocietyCursor>(PresentationRoot.PresentationCursorController.CurrentCursor);
			UnityEngine.Input.SetKey(KeyCode.PageUp, true);
			GameFixture.RunFrames(60);
			UnityEngine.Input.SetKey(KeyCode.PageUp, false);
			PresentationCameraController.CameraModifier modifier = PresentationRoot.PresentationCameraController.CameraLayerModifier;
			Assert.InRange(PresentationRoot.PresentationCameraController.ZoomRatio, modifier.MinZoomRatio - 0.001f, modifier.MaxZoomRatio);
		}

		/// <summary>
		/// A left click on the screen point of an army selects it: the cursor controller takes the army cursor for it.
		/// </summary>
		[Fact]
		public void AClickOnAnArmySelectsIt()
		{
			GameSnapshot.Data data = InGame.NewGame();
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(21, (5 * InGame.Width) + 5) }, 1);
			InGame.Enter(this.game, data);
			PresentationArmy army = PresentationRoot.PresentationEntityFactoryController.PresentationArmyEntities[0];
			Camera camera = RenderContextAccess.GetInstance<CameraGraphicService>(0).Camera;
			UnityEngine.Input.SetMousePosition(camera.WorldToScreenPoint(army.transform.position));
			GameFixture.RunFrames(2);

			UnityEngine.Input.SetMouseButton(0, true);
			GameFixture.RunFrames(2);
			UnityEngine.Input.SetMouseButton(0, false);
			GameFixture.RunFrames(2);

			Assert.Equal(new WorldPosition(5, 5), PresentationRoot.PresentationCursorController.CurrentHighlightedPosition);
			ArmyCursor cursor = Assert.IsType<ArmyCursor>(PresentationRoot.PresentationCursorController.CurrentCursor);
			Assert.Same(army, typeof(BaseArmyCursor).GetProperty("SelectedPresentationArmy", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(cursor));
		}

		/// <summary>
		/// An army selected by a click shows the path of its go-to action once the simulation serves the game snapshot and has
		/// filled the army cursor's snapshot: the path renderer holds the army's tile and each step of the path, walkable, with the
		/// turn that reaches it (numbered on the last step of each turn).
		/// </summary>
		[Fact]
		public void ASelectedArmyShowsItsPath()
		{
			int[] path = { (5 * InGame.Width) + 5, (5 * InGame.Width) + 6, (5 * InGame.Width) + 7, (6 * InGame.Width) + 8 };
			int[] turns = { 0, 1, 1, 2 };
			GameSnapshot.Data data = InGame.NewGame();
			ArmyInfo armyInfo = InGame.Army(21, path[0]);
			armyInfo.GoToActionIndex = 0;
			armyInfo.ArmyPathNodeCurrentIndex = 0;
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { armyInfo }, 1);
			data.ArmyGoToActionInfo = new ArrayWithFrame<ArmyGoToActionInfo>(new[] { new ArmyGoToActionInfo { ActionArmy = new SimulationEntityGUID(21), ActionType = (ArmyGoToActionType)1 } }, 1);
			data.ArmyPathNode = new ArrayWithFrame<ArmyPathNode>(path.Select((tile, index) => new ArmyPathNode { TileIndex = tile, PreviousPathNodeIndex = index - 1, NextPathNodeIndex = index + 1 < path.Length ? index + 1 : -1, TurnToReach = turns[index], LastComputedDestinationFlags = DestinationFlags.Passable | DestinationFlags.Stoppable }).ToArray(), 1);
			InGame.Enter(this.game, data);
			PresentationArmy army = PresentationRoot.PresentationEntityFactoryController.PresentationArmyEntities[0];
			Camera camera = RenderContextAccess.GetInstance<CameraGraphicService>(0).Camera;
			UnityEngine.Input.SetMousePosition(camera.WorldToScreenPoint(army.transform.position));
			GameFixture.RunFrames(2);
			UnityEngine.Input.SetMouseButton(0, true);
			GameFixture.RunFrames(2);
			UnityEngine.Input.SetMouseButton(0, false);
			GameFixture.RunFrames(2);
			Assert.IsType<ArmyCursor>(PresentationRoot.PresentationCursorController.CurrentCursor);

			Snapshots.GameSnapshot.Enabled = true;
			var cursor = new ArmyCursorSnapshot.Data { EntityGUID = new SimulationEntityGUID(21), ArmyInfoIndex = 0, GoToActionInfoIndex = 0 };
			Snapshots.ArmyCursorSnapshot.SetPresentationData(cursor);
			GameFixture.RunFrames(2);

			PresentationPathfindRenderingController pathRenderer = PresentationRoot.PresentationPathfindRenderingController;
			Assert.Equal(path.Length, pathRenderer.VisualInfoCount);
			Assert.Equal(path.Select(tile => new WorldPosition(tile).ToHexagonOffsetCoords()), pathRenderer.PathFindVisualInfos.Take(path.Length).Select(info => info.OffsetCoords));
			Assert.Equal(turns, pathRenderer.PathFindVisualInfos.Take(path.Length).Select(info => info.TurnToReach));
			Assert.Equal(new[] { false, false, true, true }, pathRenderer.PathFindVisualInfos.Take(path.Length).Select(info => info.ShowTurnIndex));
			Assert.DoesNotContain(pathRenderer.PathFindVisualInfos.Take(path.Length), info => info.IconType == PresentationPathfindRenderingController.IconType.ForbiddenMove);
		}

		/// <summary>
		/// A camera sequence that the simulation starts plays (its zoom runs for its duration) until Escape skips it; the key's
		/// release then reaches the windows, where no window is open: it opens the pause menu, which Escape closes.
		/// </summary>
		[Fact]
		public void ACameraSequencePlaysUntilEscape()
		{
			InGame.Enter(this.game, InGame.NewGame());
			PresentationCameraSequenceController sequences = PresentationRoot.PresentationCameraSequenceController;
			var sequence = new CameraSequenceInfo
			{
				CameraSequence = CameraSequenceType.EndTurn,
				CameraSequenceName = new StaticString("CameraSequence_EndTurn"),
				EmpireIndex = -1,
				CameraSequenceAdditionalDatas = new ListOfStruct<CameraSequenceAdditionalData>(),
				NarratorData = new Cyrotor.Mercury.Data.Simulation.CameraSequenceNarratorData { Name = StaticString.Empty },
			};
			Snapshots.CameraSequenceSnapshot.SetPresentationData(new CameraSequenceSnapshot.Data { CameraSequences = new ListOfStruct<CameraSequenceInfo> { Data = new[] { sequence }, Length = 1 } });
			Assert.True(GameFixture.RunUntil(() => sequences.IsSequenceInProgress(), 5));
			GameFixture.RunFrames(120);
			Assert.True(sequences.IsSequenceInProgress());

			UnityEngine.Input.SetKey(KeyCode.Escape, true);
			GameFixture.RunFrames(2);
			UnityEngine.Input.SetKey(KeyCode.Escape, false);
			GameFixture.RunFrames(2);

			Assert.False(sequences.IsSequenceInProgress());
			Assert.IsType<OrderChangeCameraSequenceState>(System.Linq.Enumerable.Last(Cyrotor.Mercury.Sandbox.SandboxManager.PostedOrders));

			Cyrotor.Mercury.UI.PauseMenuModalWindow pauseMenu = Cyrotor.Mercury.UI.Helpers.WindowsUtils.GetWindow<Cyrotor.Mercury.UI.PauseMenuModalWindow>();
			Assert.True(pauseMenu.Shown);
			GameFixture.PressKey(KeyCode.Escape);
			Assert.True(GameFixture.RunUntil(() => !pauseMenu.Shown, 5));
		}
	}
}
