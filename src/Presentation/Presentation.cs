/*
 * Brings up the presentation layer by collecting every PresentationController beneath this object,
 * starting each as its own coroutine and waiting until all report started while the loading screen
 * shows their combined progress. After start-up, Update and LateUpdate pass each frame to the
 * controllers in array order, but only while IsPresentationRunning holds. The static flags
 * HasBeenStarted, Starting and HasBeenShutdown, plus the static PresentationChange event, announce
 * the Starting, Started, ShuttingDown and Shutdown stages to other code. DoShutdown relies on the
 * controller array that DoStart builds, so DoStart must run first.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class Presentation : Cyrotor.Framework.Behaviour
	{
		/// <summary>
		/// These static references are read in this class but never assigned here. DoShutdown calls
		/// PresentationCursorController directly, while DoStart reaches
		/// PresentationStartupController through a null-conditional call.
		/// </summary>
		public static PresentationCameraController PresentationCameraController;

		public static PresentationCameraSequenceController PresentationCameraSequenceController;

		public static PresentationCheatsController PresentationCheatsController;

		public static PresentationCursorController PresentationCursorController;

		public static PresentationEntityFactoryController PresentationEntityFactoryController;

		public static PresentationEntityMeshController PresentationEntityMeshController;

		public static PresentationGameObjectPoolController PresentationGameObjectPoolController;

		public static PresentationFimsController PresentationFimsController;

		public static PresentationFrontiersController PresentationFrontiersController;

		public static PresentationGridController PresentationGridController;

		public static PresentationPathfindRenderingController PresentationPathfindRenderingController;

		public static PresentationTerrainController PresentationTerrainController;

		public static IWorldMapProvider WorldMapProvider;

		public static IWorldMapFeedbackProvider WorldMapFeedbackProvider;

		public static PresentationTradeRoadController PresentationTradeRoadController;

		public static PresentationUIController PresentationUIController;

		public static PresentationChoreographyController PresentationChoreographyController;

		public static PresentationVisibilityController PresentationVisibilityController;

		public static PresentationWorldController PresentationWorldController;

		public static PresentationPathfindingController PresentationPathfindingController;

		public static PresentationCoroutineController PresentationCoroutineController;

		public static PresentationBattleController PresentationBattleReportController;

		public static PresentationBattlePreviewController PresentationBattlePreviewController;

		public static PresentationArtilleryStrikeController PresentationArtilleryStrikeController;

		public static PresentationAirStrikeController PresentationAirStrikeReportController;

		public static PresentationAirPatrolController PresentationAirPatrolController;

		public static PresentationAIController PresentationAIController;

		public static PresentationAvatarController PresentationAvatarController;

		public static PresentationLandmarkController PresentationLandmarkController;

		public static PresentationGameShortcutController PresentationGameShortcutController;

		public static PresentationTerritoryController PresentationTerritoryController;

		public static PresentationTerritoryHighlightController PresentationTerritoryHighlightController;

		public static PresentationNuclearFocusController PresentationNuclearFocusController;

		public static PresentationTutorialController PresentationTutorialController;

		public static PresentationPawnColorController PresentationPawnColorController;

		public static PresentationNarratorController PresentationNarratorController;

		public static PresentationTileFeedbackController PresentationTileFeedbackController;

		public static PresentationStartupController PresentationStartupController;

		public static PresentationAnimationController PresentationAnimationController;

		/// <summary>
		/// Filled again by each DoStart. Its order sets the order in which controllers are started,
		/// shut down, updated and late-updated.
		/// </summary>
		private PresentationController[] presentationControllers;

		/// <summary>
		/// Holds each controller's type name at the same index as presentationControllers.
		/// </summary>
		private string[] presentationControllersUpdateProfileName;

		/// <summary>
		/// Both conditions must hold, so per-frame forwarding stops when the sandbox stops, even
		/// after a successful start.
		/// </summary>
		public static bool IsPresentationRunning => HasBeenStarted && SandboxManager.IsStarted;

		public static bool HasBeenStarted { get; private set; }

		public static bool HasBeenShutdown { get; private set; }

		/// <summary>
		/// True only from the Starting event until every controller has reported started.
		/// </summary>
		public static bool Starting { get; private set; }

		/// <summary>
		/// Set only by the default ExceptionHandler, so it stays null when the caller passes its
		/// own handler. DoStart clears it.
		/// </summary>
		public Exception LastError { get; private set; }

		public static event Action<PresentationChangeEventArgs> PresentationChange;

		/// <summary>
		/// The flags are reset before the Starting event, so listeners see Starting true and both
		/// HasBeenStarted and HasBeenShutdown false.
		/// </summary>
		public IEnumerator DoStart(EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			LastError = null;
			HasBeenStarted = false;
			HasBeenShutdown = false;
			Starting = true;
			OnPresentationChange(new PresentationChangeEventArgs(PresentationChangeAction.Starting, this));
			// includeInactive means controllers on disabled objects are started and updated too.
			presentationControllers = GetComponentsInChildren<PresentationController>(includeInactive: true);
			presentationControllersUpdateProfileName = new string[presentationControllers.Length];
			for (int i = 0; i < presentationControllers.Length; i++)
			{
				presentationControllersUpdateProfileName[i] = presentationControllers[i].GetType().ToString();
			}
			// The rest of this method continues only after every controller reports
			// HasBeenStarted.
			yield return DoStartAllPresentationController(exceptionHandler);
			// In builds at Public accessibility or above, the quality-settings and cheat-code
			// components are destroyed after the controllers have started.
			if (Framework.Application.Version.Accessibility >= Framework.Accessibility.Public)
			{
				System.Collections.Generic.List<UnityEngine.Object> objectsToDestroy = new System.Collections.Generic.List<UnityEngine.Object>();
				objectsToDestroy.AddRange(GetComponentsInChildren<KeyboardQualitySettingsChanger>(includeInactive: true));
				objectsToDestroy.AddRange(GetComponentsInChildren<CheatCodeListener>(includeInactive: true));
				if (objectsToDestroy.Count > 0)
				{
					foreach (UnityEngine.Object listener in objectsToDestroy)
					{
						UnityEngine.Object.Destroy(listener);
					}
				}
			}
			// Forces the bar to full, whatever the part counts reached.
			LoadingScreen.SetProgress("Presentation.DoPreloadAssets", 1f);
			HasBeenStarted = true;
			Starting = false;
			PresentationStartupController?.SetPresentationStartupFlag(PresentationStartupController.PresentationStartupFlags.Presentation);
			OnPresentationChange(new PresentationChangeEventArgs(PresentationChangeAction.Started, this));
			Diagnostics.Log("Presentation has been started.");
			Interop.Snapshots.Present();
			Diagnostics.Log("Presentation has been presented.");
		}

		/// <summary>
		/// Starts every started controller's shutdown at the same time, then waits frame by frame
		/// until each one reports HasBeenShutdown.
		/// </summary>
		public IEnumerator DoShutdown(EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			OnPresentationChange(new PresentationChangeEventArgs(PresentationChangeAction.ShuttingDown, this));
			// Clearing HasBeenStarted before controllers shut down makes IsPresentationRunning
			// false. That stops Update and LateUpdate from calling into controllers that are being
			// torn down.
			HasBeenStarted = false;
			Starting = false;
			PresentationCursorController.ChangeToDefaultCursor(true);
			int length = presentationControllers.Length;
			for (int i = 0; i < length; i++)
			{
				PresentationController presentationController = presentationControllers[i];
				// Controllers that never reached HasBeenStarted get no shutdown coroutine.
				if (presentationController.HasBeenStarted)
				{
					Framework.UnityCoroutine.StartCoroutine(this, presentationController.DoShutdown, exceptionHandler ?? ExceptionHandler);
				}
			}
			for (int j = 0; j < length; j++)
			{
				// Checks the controllers one at a time, yielding a frame whenever the current one
				// has not finished.
				while (!presentationControllers[j].HasBeenShutdown)
				{
					yield return null;
				}
			}
			HasBeenShutdown = true;
			OnPresentationChange(new PresentationChangeEventArgs(PresentationChangeAction.Shutdown, this));
			Diagnostics.Log("Presentation has been shutdown.");
		}

		/// <summary>
		/// The event is static, so subscribers receive changes from any instance without holding a
		/// reference to it.
		/// </summary>
		protected virtual void OnPresentationChange(PresentationChangeEventArgs e)
		{
			PresentationChange?.Invoke(e);
		}

		private void ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			LastError = e.Exception;
			Diagnostics.LogException(e.Exception);
		}

		/// <summary>
		/// Starts all controllers without waiting on each one, then polls once per frame until all
		/// have started.
		/// </summary>
		private IEnumerator DoStartAllPresentationController(EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			Cyrotor.Stopwatch stopwatch = default(Cyrotor.Stopwatch);
			stopwatch.Start();
			double lastMessageDate = 0.0;
			string progressBarTitle = "Presentation.DoStart";
			int numberOfPresentationControllers = presentationControllers.Length;
			int partCount = 0;
			// The total is summed once, before any controller starts. For example, controllers
			// reporting 2, 3 and 1 parts give partCount 6.
			for (int i = 0; i < numberOfPresentationControllers; i++)
			{
				partCount += presentationControllers[i].LoadingPartCount();
			}
			int loadedPartCount = 0;
			for (int j = 0; j < numberOfPresentationControllers; j++)
			{
				PresentationController presentationController = presentationControllers[j];
				// The controller's start coroutine is launched but not awaited. The PartLoaded
				// value read right after it shows only what that controller has loaded so far.
				Framework.UnityCoroutine.StartCoroutine(this, presentationController.DoStart, exceptionHandler ?? ExceptionHandler);
				loadedPartCount += presentationController.PartLoaded();
				LoadingScreen.SetProgress(progressBarTitle, loadedPartCount, partCount);
			}
			bool allHasBeenStarted = false;
			while (!allHasBeenStarted)
			{
				// Loaded parts and started controllers are recounted from scratch each frame
				// rather than added up, so the bar reflects the controllers' current reports.
				int currentLoadedPartCount = 0;
				int startedCount = 0;
				for (int k = 0; k < numberOfPresentationControllers; k++)
				{
					currentLoadedPartCount += presentationControllers[k].PartLoaded();
					if (presentationControllers[k].HasBeenStarted)
					{
						startedCount++;
					}
				}
				LoadingScreen.SetProgress(progressBarTitle, currentLoadedPartCount, partCount);
				if (startedCount < numberOfPresentationControllers)
				{
					// Limits progress logs to one every 2000 ms or so. For example, after a log at
					// 2100 ms, the next one can only come once elapsed time passes 4100 ms. Each
					// log names every controller that has not yet started.
					if (lastMessageDate + 2000.0 < stopwatch.ElapsedMilliseconds)
					{
						lastMessageDate = stopwatch.ElapsedMilliseconds;
						Diagnostics.Log($"{GetType()} still waiting all presentation controller to start");
						for (int l = 0; l < numberOfPresentationControllers; l++)
						{
							if (!presentationControllers[l].HasBeenStarted)
							{
								Diagnostics.Log($"{presentationControllers[l].GetType()} is not yet started");
							}
						}
					}
					yield return null;
				}
				else
				{
					allHasBeenStarted = true;
				}
			}
			stopwatch.Stop();
			Diagnostics.Log($"{GetType()}.DoStartAllPresentationController tooks {stopwatch.ElapsedMilliseconds:0} ms");
		}

		/// <summary>
		/// Passes control to the controllers first, then presents snapshots, then raises sandbox
		/// tickets on this thread.
		/// </summary>
		private void Update()
		{
			if (!IsPresentationRunning)
			{
				return;
			}
			int count = presentationControllers.Length;
			for (int i = 0; i < count; i++)
			{
				presentationControllers[i].OnUpdate();
			}
			Interop.Snapshots.Present();
			SandboxManager.RaiseTicketsFromCallingThread(true);
		}

		/// <summary>
		/// Runs the controllers' late-frame work under the same running check as Update.
		/// </summary>
		private void LateUpdate()
		{
			if (!IsPresentationRunning)
			{
				return;
			}
			int count = presentationControllers.Length;
			for (int i = 0; i < count; i++)
			{
				presentationControllers[i].OnLateUpdate();
			}
		}
	}
}
