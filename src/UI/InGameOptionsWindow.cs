/*
 * Shows the in-game options as a window of option group rows. Options can be edited only by the
 * session host, and only those whose definition allows in-game edits. PostLoad waits for the
 * options service, then fills one row per entry of OptionGroups and hides any spare rows. While
 * the window is shown the option snapshot runs. A snapshot data change reloads the service from
 * the snapshot metadata, and each option change the service raises is posted to the sandbox as an
 * order. The hasPendingOrder and isLoadingMetadata flags hold back row refreshes until the order
 * finishes or the load ends.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using static Cyrotor.Framework.Services;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using Session = Cyrotor.Framework.Session.Session;

	public class InGameOptionsWindow : GameWindow, GameOptionsGroup.IClient, IGameOptionClient
	{
		/// <summary>
		/// The session is read afresh on each call. With no session service or no session the
		/// result is false, so every option stays read-only.
		/// </summary>
		bool GameOptionsGroup.IClient.CanEditOptions
		{
			get
			{
				ISessionService sessionService = Services.GetService<ISessionService>();
				Session session = sessionService?.Session;
				return session?.IsHosting ?? false;
			}
		}

		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (base.CatchInputEvent(ref inputEvent))
			{
				return true;
			}
			// Exit input that the base window did not consume closes this window and counts as
			// handled.
			if (inputEvent.IsExitEvent())
			{
				WindowsUtils.HideWindow(this);
				return true;
			}
			return false;
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();

			// Subscribes only after the base presentation coroutine has finished, and relies on
			// PostLoad having already bound gameOptionsService.
			Snapshots.InGameOptionSnapshot.PresentationDataChanged += this.InGameOptionSnapshot_PresentationDataChanged;
			this.gameOptionsService.GameOptionChange += this.GameOptionsService_GameOptionChange;
		}

		public override void OnPresentationShuttingDown()
		{
			// The check covers shutting down when PostLoad never bound the service.
			if (this.gameOptionsService != null)
			{
				this.gameOptionsService.GameOptionChange -= this.GameOptionsService_GameOptionChange;
			}
			Snapshots.InGameOptionSnapshot.PresentationDataChanged -= this.InGameOptionSnapshot_PresentationDataChanged;
			base.OnPresentationShuttingDown();
		}

		bool GameOptionsGroup.IClient.CanEditOption(IGameOption gameOption)
		{
			return gameOption.OptionDefinition.IsEditableInGame;
		}

		bool GameOptionsGroup.IClient.TryGetGameOption(StaticString name, out IGameOption gameOption, out OptionUIMapper uiMapper)
		{
			// An option is listed only when the service knows it and a UI mapper of its name exists.
			IGameOptionsService service = this.gameOptionsService ?? Services.GetService<IGameOptionsService>();
			// Falls back to a fresh lookup when PostLoad has not bound the service yet. With no
			// service at all, gameOption is null and the result is false.
			gameOption = service?.GetOption(name);
			uiMapper = Utils.DataUtils.GetUIMapper<OptionUIMapper>(name);
			return gameOption != null && uiMapper != null;
		}

		void IGameOptionClient.SetGameOption(IGameOption gameOption, string newValue)
		{
			// Only hands the new value to the service. If the service then raises
			// GameOptionChange, GameOptionsService_GameOptionChange posts the matching sandbox
			// order.
			Services.GetService<IGameOptionsService>().SetOption(gameOption.OptionDefinition.Name, newValue);
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// The end-game text is redrawn from the end-game snapshot each time showing begins.
			this.gameOptionsEndGameConditions.Refresh();
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			// Suspends loading until the options service exists, then stores it for the rows below
			// and for the later handlers.
			yield return Services.DoWaitForBindService<IGameOptionsService>((IGameOptionsService service) => gameOptionsService = service);

			int gameOptionsGroupCount = OptionGroups.Length;
			// Reserves one child per group, cloned from gameOptionsSample. If the table holds more
			// children than the three groups, for example four, rows 0 to 2 get groups and row 3
			// is hidden by the second loop.
			this.gameOptionsGroupsTable.ReserveChildren(gameOptionsGroupCount, this.gameOptionsSample.transform);
			this.allGameOptionsGroups = new InGameOptionsWindow_GameOptionsGroup[gameOptionsGroupCount];
			InGameOptionsWindow_GameOptionsGroup[] gameOptionsGroups = this.gameOptionsGroupsTable.GetComponentsInChildren<InGameOptionsWindow_GameOptionsGroup>();
			for (int gameOptionsGroupIndex = 0; gameOptionsGroupIndex < gameOptionsGroupCount; gameOptionsGroupIndex++)
			{
				InGameOptionsWindow_GameOptionsGroup gameOptionsGroup = gameOptionsGroups[gameOptionsGroupIndex];
				// Row i takes the UI mapper of OptionGroups[i]. This window is passed as the
				// client, so the host check and per-option edit check come from the members above.
				gameOptionsGroup.PostLoad(Utils.DataUtils.GetUIMapper<OptionsGroupUIMapper>(OptionGroups[gameOptionsGroupIndex]), this);
				gameOptionsGroups[gameOptionsGroupIndex].UITransform.VisibleSelf = true;
				this.allGameOptionsGroups[gameOptionsGroupIndex] = gameOptionsGroup;
			}
			int extraGameOptionsGroupCount = gameOptionsGroups.Length;
			for (int extraGameOptionsGroupIndex = gameOptionsGroupCount; extraGameOptionsGroupIndex < extraGameOptionsGroupCount; extraGameOptionsGroupIndex++)
			{
				gameOptionsGroups[extraGameOptionsGroupIndex].UITransform.VisibleSelf = false;
			}
		}

		protected override void PreUnload()
		{
			// Tolerates a null array, so a PreUnload with no built rows only calls base.
			int gameOptionsGroupCount = this.allGameOptionsGroups?.Length ?? 0;
			for (int gameOptionsGroupIndex = 0; gameOptionsGroupIndex < gameOptionsGroupCount; gameOptionsGroupIndex++)
			{
				InGameOptionsWindow_GameOptionsGroup gameOptionsGroup = this.allGameOptionsGroups[gameOptionsGroupIndex];
				gameOptionsGroup.PreUnload();
			}
			this.allGameOptionsGroups = null;
			base.PreUnload();
		}

		protected override void OnPreShow()
		{
			base.OnPreShow();

			// Starting the snapshot here lets IsReadyForShowing wait for its first refresh. It is
			// paired with Stop in OnBeginHide.
			Snapshots.InGameOptionSnapshot.Start();
		}

		protected override bool IsReadyForShowing()
		{
			// Showing waits until both snapshots have refreshed since they started, so the rows
			// and the end-game label draw from current data.
			return base.IsReadyForShowing()
				&& Snapshots.InGameOptionSnapshot.HasBeenRefreshedSinceStarted
				&& Snapshots.EndGameSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			Snapshots.InGameOptionSnapshot.Stop();
		}

		protected override void Refresh()
		{
			base.Refresh();
			// Row refreshes are skipped while an order is in flight or metadata is loading, so
			// values in between are not drawn. The completion handlers and the metadata handler
			// call Dirtyfy to redraw once the flag clears.
			if (!this.hasPendingOrder
				&& !this.isLoadingMetadata)
			{
				int gameOptionsGroupCount = this.allGameOptionsGroups?.Length ?? 0;
				for (int gameOptionsGroupIndex = 0; gameOptionsGroupIndex < gameOptionsGroupCount; gameOptionsGroupIndex++)
				{
					InGameOptionsWindow_GameOptionsGroup gameOptionsGroup = this.allGameOptionsGroups[gameOptionsGroupIndex];
					gameOptionsGroup.Refresh();
				}
			}
		}

		private void InGameOptionSnapshot_PresentationDataChanged()
		{
			// The flag brackets the synchronous load, so a Refresh reached during it skips the
			// rows.
			this.isLoadingMetadata = true;
			this.gameOptionsService.LoadFromMetadatas(Snapshots.InGameOptionSnapshot.PresentationData.Metadata);
			this.isLoadingMetadata = false;
			Dirtyfy();
		}

		private void GameOptionsService_GameOptionChange(IGameOption gameOption)
		{
			// The order carries the option name and the value the service holds after the change.
			OrderChangeGameOption orderChangeGameOption = new OrderChangeGameOption(gameOption.OptionDefinition.Name, gameOption.CurrentValue);

			// Set before posting, so any Refresh before the order settles leaves the rows
			// untouched.
			this.hasPendingOrder = true;

			SandboxManager.PostAndTrackOrder(orderChangeGameOption)
				.UponCompletion(this.OrderChangeGameOption_UponCompletion)
				.UponException(this.OrderChangeGameOption_UponException);
		}

		private void OrderChangeGameOption_UponCompletion()
		{
			this.hasPendingOrder = false;
			Dirtyfy();
		}

		private void OrderChangeGameOption_UponException(Exception exception)
		{
			// A failed order is logged, and the flag is still cleared so the rows resume
			// refreshing.
			Cyrotor.Diagnostics.LogException(exception);
			this.hasPendingOrder = false;
			Dirtyfy();
		}

		[SerializeField]
		private InGameOptionsWindow_EndGameConditions gameOptionsEndGameConditions;

		[SerializeField]
		private InGameOptionsWindow_GameOptionsGroup gameOptionsSample;

		[SerializeField]
		private UITransform gameOptionsGroupsTable;

		private InGameOptionsWindow_GameOptionsGroup[] allGameOptionsGroups;

		/// <summary>
		/// The order of this array sets the row order: entry i fills row i in PostLoad.
		/// </summary>
		private static readonly StaticString[] OptionGroups = new StaticString[]
		{
			LobbyScreen.GameDifficultyGroupName,
			LobbyScreen.PaceOptionsGroupName,
			LobbyScreen.WorldOptionsGroupName,
		};

		private IGameOptionsService gameOptionsService;

		/// <summary>
		/// True from posting an option order until it completes or throws.
		/// </summary>
		private bool hasPendingOrder;

		private bool isLoadingMetadata;
	}
}
