using Cyrotor.Mercury;
using Xunit;
using Assert = Xunit.Assert;
using PresentationRoot = Cyrotor.Mercury.Presentation.Presentation;

namespace Mercury.Tests.Presentation
{
	/// <summary>
	/// The terrain viewer, started as the example starts it.
	/// </summary>
	[Collection("Game")]
	public class TerrainViewerTests
	{
		/// <summary>
		/// Given a map size, the viewer gets the terrain renderer's map of that size, sizes the world to it and starts its
		/// presentation, whose world and camera present it.
		/// </summary>
		[Fact]
		public void TheViewerStartsToThePresentationOfItsMap()
		{
			GameFixture.Shutdown();
			Cyrotor.Framework.Application.Registry.SetValue("Terrain/MapSize", "20x10");
			try
			{
				Mercury.Player.Program.LoadScene("terrain");
				Assert.True(GameFixture.RunUntil(() => WorldPosition.WorldWidth == 20 && PresentationRoot.HasBeenStarted, 60));
				Assert.Equal(10, WorldPosition.WorldHeight);
				Assert.Equal(20, PresentationRoot.WorldMapProvider.MapWidth);
				Assert.NotNull(PresentationRoot.PresentationWorldController);
				Assert.NotNull(PresentationRoot.PresentationCameraController);
			}
			finally
			{
				Cyrotor.Framework.Application.Registry.RemoveValue("Terrain/MapSize");
				GameFixture.Shutdown();
			}
		}
	}
}
