/*
 * Connects game snapshot data to the terrain renderer. A startup coroutine waits frame by frame
 * for the tile-info hex buffer provider, its world-map feedback provider and the UI settings
 * service. It then publishes them on Presentation and subscribes to snapshot presentation changes.
 * Each change pushes the local empire's tile and transit info to the provider only when cached
 * frames, empire index or fog flag differ. Shutdown clears the published references, unsubscribes
 * and drops the provider.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using System;
using System.Collections;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationTerrainController : PresentationController
	{
		/// <summary>
		/// Together with the fields below, this caches the last transferred snapshot state.
		/// Starting at -1 makes the first notification transfer unless the snapshot also reports
		/// -1.
		/// </summary>
		[NonSerialized]
		private int tileInfoFrame = -1;

		[NonSerialized]
		private int tileTransitFrame = -1;

		[NonSerialized]
		private int empireIndex = -1;

		public bool UseWorldSnapshotTileInfo;

		[NonSerialized]
		private TileInfoToConstHexBufferProvider tileInfoToConstHexBufferProvider;

		[NonSerialized]
		private bool isFogOfWarEnabled;

		public override IEnumerator DoStart()
		{
			OnPresentationControllerStarting();
			IWorldMapFeedbackProvider worldMapFeedbackProvider = null;
			while (tileInfoToConstHexBufferProvider == null)
			{
				// Inactive children are searched too. Otherwise the render context instance is
				// tried, and the as-cast gives null if it is another provider type, so the loop
				// keeps waiting.
				tileInfoToConstHexBufferProvider = GetComponentInChildren<TileInfoToConstHexBufferProvider>(true);
				if (tileInfoToConstHexBufferProvider == null)
				{
					tileInfoToConstHexBufferProvider = (Graphics.RenderContextAccess.GetInstance<ConstHexBufferProvider>() as TileInfoToConstHexBufferProvider);
				}
				if (tileInfoToConstHexBufferProvider == null)
				{
					Diagnostics.Log("{0} is waiting for {1}", GetType(), typeof(TileInfoToConstHexBufferProvider));
					yield return null;
				}
			}
			while (worldMapFeedbackProvider == null)
			{
				// This waits until the provider exposes a feedback provider.
				worldMapFeedbackProvider = ((IWorldMapProvider)tileInfoToConstHexBufferProvider).WorldMapFeedbackProvider;
				if (worldMapFeedbackProvider == null)
				{
					Diagnostics.Log("{0} is waiting for {1}", GetType(), typeof(IWorldMapProvider));
					yield return null;
				}
			}
			IUISettingsService uISettingsService = null;
			while (uISettingsService == null)
			{
				uISettingsService = Framework.Services.GetService<IUISettingsService>();
				if (uISettingsService == null)
				{
					Diagnostics.Log("{0} is waiting for {1}", GetType(), typeof(IUISettingsService));
					yield return null;
				}
			}
			worldMapFeedbackProvider.ShowBattles(uISettingsService.ShowBattleView);
			// The handler is subscribed only after the provider is found, so it never sees a null
			// provider during startup.
			Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
			Presentation.PresentationTerrainController = this;
			Presentation.WorldMapFeedbackProvider = worldMapFeedbackProvider;
			Presentation.WorldMapProvider = tileInfoToConstHexBufferProvider;
			OnPresentationControllerStarted();
		}

		public override IEnumerator DoShutdown()
		{
			Presentation.WorldMapProvider = null;
			Presentation.WorldMapFeedbackProvider = null;
			Presentation.PresentationTerrainController = null;
			OnPresentationControllerShutdown();
			// Unsubscribing before the provider is cleared stops a later notification from
			// dereferencing null.
			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
			tileInfoToConstHexBufferProvider = null;
			yield break;
		}

		public void TransferTileInfo(TileInfo[] tileInfo)
		{
			tileInfoToConstHexBufferProvider.TransferTileInfo(tileInfo);
		}

		/// <summary>
		/// This clears only the published references; the snapshot subscription and provider stay
		/// in place.
		/// </summary>
		protected void OnDisable()
		{
			Presentation.WorldMapProvider = null;
			Presentation.WorldMapFeedbackProvider = null;
			Presentation.PresentationTerrainController = null;
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			// While a camera sequence ignores fog of war, updates are skipped and the caches stay
			// stale. The first change afterwards then compares against the pre-sequence values.
			if ((Snapshots.GameSnapshot.PresentationData.CameraSequenceScope & GameSnapshot.CameraSequenceScope.IgnoreFogOfWar) != 0)
			{
				return;
			}
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			// For example, if only the transit frame moves from 4 to 5, both tile and transit info
			// are re-sent.
			if (tileInfoFrame != presentationData.LocalEmpireInfo.TileInfo.Frame || empireIndex != presentationData.LocalEmpireInfo.EmpireIndex || isFogOfWarEnabled != presentationData.IsPresentationFogOfWarEnabled || tileTransitFrame != presentationData.LocalEmpireInfo.TransitTileInfo.Frame)
			{
				tileInfoFrame = presentationData.LocalEmpireInfo.TileInfo.Frame;
				tileTransitFrame = presentationData.LocalEmpireInfo.TransitTileInfo.Frame;
				empireIndex = presentationData.LocalEmpireInfo.EmpireIndex;
				isFogOfWarEnabled = presentationData.IsPresentationFogOfWarEnabled;
				tileInfoToConstHexBufferProvider.TransferTileInfo(presentationData.LocalEmpireInfo.TileInfo);
				tileInfoToConstHexBufferProvider.TransferTileTransit(presentationData.LocalEmpireInfo.TransitTileInfo);
			}
		}
	}
}
