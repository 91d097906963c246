/*
 * Shows or hides the large hexagonal grid layer and keeps that choice in the gameplay settings.
 * DoStart fetches the settings service, which DisplayGrid needs, and applies the saved setting
 * before registering the controller.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Terrain;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation
{
	public class PresentationGridController : PresentationController
	{
		[SerializeField]
		[Cyrotor.Graphics.RenderContext.RenderContext]
		private int renderContext;

		private bool gridDisplayed;

		private IGameplaySettingsService gameplaySettingsService;

		public bool GridDisplayed => gridDisplayed;

		public override IEnumerator DoStart()
		{
			OnPresentationControllerStarting();
			gameplaySettingsService = Services.GetService<IGameplaySettingsService>();
			DisplayGrid(gameplaySettingsService.ActivateGrid);
			Presentation.PresentationGridController = this;
			OnPresentationControllerStarted();
			yield break;
		}

		public override IEnumerator DoShutdown()
		{
			Presentation.PresentationGridController = null;
			OnPresentationControllerShutdown();
			yield break;
		}

		public void DisplayGrid(bool show)
		{
			// Shown means 0.4 opacity on the large grid layer; hidden means 0.
			float opacity = (show ? 0.4f : 0f);
			HexagonalGrid instance = RenderContextAccess.GetInstance<HexagonalGrid>(renderContext);
			// If the render context has no grid, the flag and setting are still updated, so the
			// choice is kept.
			if (instance != null)
			{
				instance.SetGridLayerOpacity(HexagonalGrid.GridLayers.LargeGrid, opacity);
			}
			gridDisplayed = show;
			gameplaySettingsService.ActivateGrid = show;
		}
	}
}
