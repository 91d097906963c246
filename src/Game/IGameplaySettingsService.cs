/*
 * Service contract of readable and writable gameplay settings, with one event that passes a
 * StaticString.
 */
using System;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Game
{
	public interface IGameplaySettingsService : IService
	{
		event Action<StaticString> CalendarDefinitionNameChanged;

		bool ActivateAutoSave { get; set; }

		bool ActivateNarrator { get; set; }

		bool ActivateUnitVoices { get; set; }

		bool LinkEpicAccount { get; set; }

		int NumberOfAutoSavesToKeep { get; set; }

		float ChoreographyTimescale { get; set; }

		bool MonoPawnMode { get; set; }

		bool ActivateNextArmyFocus { get; set; }

		int AutoSaveFrequency { get; set; }

		StaticString CalendarDefinitionName { get; set; }

		float EdgePanningRate { get; set; }

		bool ActivateGrid { get; set; }

		bool ActivateFims { get; set; }

		float CameraHorizontalSpeed { get; set; }

		float CameraVerticalSpeed { get; set; }

		/// <summary>
		/// Takes the array by ref, so an implementation may replace it, and returns a separate
		/// count through out.
		/// </summary>
		void FetchAllCalendarNames(ref string[] result, out int count);
	}
}
