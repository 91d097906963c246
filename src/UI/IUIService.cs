using System;
using System.Collections;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Central UI service: state, visibility, fades and camera sequences.
	/// </summary>
	public interface IUIService : IService
	{
		/// <summary>
		/// Gets the new UIState each time the state changes.
		/// </summary>
		event Action<UIState> UIStateChange;

		event Action<float> ZoomRatioChange;

		UIState UIState { get; }

		bool IsUiVisible { get; set; }

		bool AreTooltipsVisible { get; set; }

		bool IsCameraSequenceRunning { get; set; }

		TimemapEventsCollector TimemapEventsCollector { get; }

		void AfterDatabasesLoaded();

		/// <summary>
		/// Yields until the in-game windows are loaded.
		/// </summary>
		IEnumerator DoWaitForInGameWindowsToBeLoaded();

		void OnCameraSequenceStarted();

		void OnCameraSequenceStopped();

		/// <summary>
		/// fadeDuration is the length of the fade, given as a float.
		/// </summary>
		void RequestFadeToBlack(float fadeDuration);

		void RequestFadeFromBlack(float fadeDuration);

		/// <summary>
		/// The army evolving sequence sends three notices in turn: start, animation launched, stop.
		/// </summary>
		void OnArmyEvolvingSequence_Start();

		void OnArmyEvolvingSequence_AnimLaunched();

		void OnArmyEvolvingSequence_Stop();

		/// <summary>
		/// The UI stages by the names the runtime states compare <see cref="UIState"/> against.
		/// </summary>
		public static class State
		{
			/// <summary>
			/// The UI has taken in the loaded databases and started loading its windows.
			/// </summary>
			public const UIState DatabaseLoaded = UIState.DatabaseLoaded;
		}
	}
}
