/*
 * Service that holds user interface settings as read-write properties: language, video, narrator
 * and avatar subtitles, clock visibility and format, interface scale, tooltip delay, battle view,
 * stylesheet, background animation and contrast, drag-drop movement by click, notification
 * auto-focus, mandatories, deployed unit selection, and the constructible viewing mode. Separate
 * events signal changes to drag-drop by click, to mandatories, and to clock settings.
 */
using System;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.UI
{
	public interface IUISettingsService : IService
	{
		event Action ActivateDragDropMovementByClickValueChange;

		event Action ActivateMandatoriesValueChange;

		event Action ClockSettingsChange;

		string Language { get; set; }

		bool DisplayVideoSubtitles { get; set; }

		bool DisplayNarratorSubtitles { get; set; }

		bool DisplayAvatarSubtitles { get; set; }

		bool ShowClock { get; set; }

		UIManager.HourClockFormat ClockFormat { get; set; }

		float InterfaceScale { get; set; }

		float TooltipDelay { get; set; }

		bool ShowBattleView { get; set; }

		string Stylesheet { get; set; }

		bool AnimateBackgrounds { get; set; }

		float BackgroundContrast { get; set; }

		bool ActivateDragDropMovementByClick { get; set; }

		bool ActivateNotificationAutoFocus { get; set; }

		bool ActivateMandatories { get; set; }

		bool SelectDeployedUnit { get; set; }

		SettlementScreen_AvailableConstructionsPanel.ViewingMode ConstructibleViewingMode { get; set; }
	}
}
