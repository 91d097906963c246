/*
 * Shows one instruction line through static methods that fetch the window and set a Mode saying
 * how the text ends: manually, on a cursor change, after a delay, or through the save flow. While
 * saving, every static show and hide is refused with a warning; the two save-message methods reset
 * the mode to None first so their own Hide and Show go through. Cursor messages built from a
 * localization key keep the key and parameters so the text can be rebuilt when the input device
 * changes. Timed hiding runs in a coroutine that a later Show or Hide stops.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class UserInstructionWindow : GameWindow, IUIInputDeviceDependent
	{
		// internal
		[SerializeField]
		private UILabel userInstructionLabel;
		/// <summary>
		/// Kept so OnInputDeviceChanged can localize the same message again.
		/// </summary>
		private string[] stringParameters;
		private SymbolGetter[] symbolGetterParameters;

		// private
		private UnityCoroutine hidingCoroutine = null;

		// state
		private Mode currentMode = Mode.None;

		// public
		public bool ShownWhileGamePaused { get { return currentMode == Mode.GameSaving || currentMode == Mode.GameSaved; } }
		/// <summary>
		/// True only while saving; each static show and hide checks it first.
		/// </summary>
		public bool PreventsAnyMessage { get { return currentMode == Mode.GameSaving; } }

		/// <summary>
		/// Called at each localization, so the symbol text is fetched again when the input device
		/// changes.
		/// </summary>
		public delegate string SymbolGetter();
		public static void ShowSavingMessage()
		{
			UserInstructionWindow window = WindowsUtils.GetWindow<UserInstructionWindow>();
			if (window != null)
			{
				// None lets the following Hide pass; Show sets Manual, which is then replaced by
				// GameSaving.
				window.currentMode = Mode.None;
				Hide();
				Show("%InstructionRequestSaveRequest");
				window.currentMode = Mode.GameSaving;
			}
		}

		public static void ShowSavedMessage(float hideDelay)
		{
			UserInstructionWindow window = WindowsUtils.GetWindow<UserInstructionWindow>();
			if (window != null)
			{
				window.currentMode = Mode.None;
				Hide();
				// ShowForSeconds sets ForSeconds, replaced by GameSaved, which AutoHide also
				// accepts.
				ShowForSeconds("%InstructionRequestSaveCompletion", hideDelay);
				window.currentMode = Mode.GameSaved;
			}
		}

		public static void Show(string message)
		{
			UserInstructionWindow window = WindowsUtils.GetWindow<UserInstructionWindow>();
			if (window != null)
			{
				if (window.PreventsAnyMessage)
				{
					Diagnostics.LogWarning(string.Format("Message {0} cannot be shown in {1} mode.", message, window.currentMode));
					return;
				}

				window.userInstructionLabel.Text = message;
				WindowsUtils.ShowWindow(window, false);
				// Stops a pending auto-hide so an earlier timer cannot hide the new text.
				if (window.hidingCoroutine != null && !window.hidingCoroutine.IsFinished)
				{
					window.StopCoroutine(window.hidingCoroutine.Coroutine);
					window.hidingCoroutine = null;
				}
				window.currentMode = Mode.Manual;
			}
		}
		public static void ShowForCursor(string message)
		{
			UserInstructionWindow window = WindowsUtils.GetWindow<UserInstructionWindow>();
			if (window != null)
			{
				if (window.PreventsAnyMessage)
				{
					Diagnostics.LogWarning(string.Format("Message {0} cannot be shown in {1} mode.", message, window.currentMode));
					return;
				}

				// Dropping stored parameters keeps OnInputDeviceChanged from replacing this plain
				// message.
				window.ClearParameters();
				Show(message);
				window.currentMode = Mode.ForCursor;
			}
		}
		public static void ShowForCursor(string localizationKey, string[] stringParameters, params SymbolGetter[] symbolGetterParameters)
		{
			UserInstructionWindow window = WindowsUtils.GetWindow<UserInstructionWindow>();
			if (window != null)
			{
				if (window.PreventsAnyMessage)
				{
					Diagnostics.LogWarning(string.Format("Message {0} cannot be shown in {1} mode.", localizationKey, window.currentMode));
					return;
				}

				window.localizationKey = localizationKey;
				if (stringParameters != null && stringParameters.Length != 0)
				{
					// Copies keep later changes to the caller's arrays out of re-localization.
					window.stringParameters = new string[stringParameters.Length];
					Array.Copy(stringParameters, window.stringParameters, stringParameters.Length);
				}

				if (symbolGetterParameters != null && symbolGetterParameters.Length != 0)
				{
					window.symbolGetterParameters = new SymbolGetter[symbolGetterParameters.Length];
					Array.Copy(symbolGetterParameters, window.symbolGetterParameters, symbolGetterParameters.Length);
				}

				LocalizedStringParameter[] localizedParameters = window.GetLocalizedParameters();
				// The key also serves as the fallback text.
				Show(UIServiceAccessManager.LocalizationService.Localize(localizationKey, localizationKey, localizedParameters));
				window.currentMode = Mode.ForCursor;
			}
		}

		public static void ShowForSeconds(string message, float hideDelay)
		{
			UserInstructionWindow window = WindowsUtils.GetWindow<UserInstructionWindow>();
			if (window != null)
			{
				if (window.PreventsAnyMessage)
				{
					Diagnostics.LogWarning(string.Format("Message {0} cannot be shown in {1} mode.", message, window.currentMode));
					return;
				}

				Show(message);
				// Started after Show because Show stops any running hide coroutine.
				window.hidingCoroutine = UnityCoroutine.StartCoroutine<float>(window, window.AutoHide, hideDelay);
				window.currentMode = Mode.ForSeconds;
			}
		}
		public static void Hide()
		{
			UserInstructionWindow window = WindowsUtils.GetWindow<UserInstructionWindow>();
			if (window != null)
			{
				if (window.PreventsAnyMessage)
				{
					Diagnostics.LogWarning(string.Format("UserInstructionWindow is in {0}. Therefore, its content cannot be hidden manually.", window.currentMode));
					return;
				}

				if (window.hidingCoroutine != null && !window.hidingCoroutine.IsFinished)
				{
					window.StopCoroutine(window.hidingCoroutine.Coroutine);
					window.hidingCoroutine = null;
				}
				WindowsUtils.HideWindow(window, false);
				// Clearing parameters also sets the mode back to None.
				window.ClearParameters();
			}
		}

		public void SoftShow()
		{
			// Re-shows only while a message is active; SoftHide keeps the mode so this can restore
			// it.
			if (currentMode != Mode.None && !Shown)
			{
				WindowsUtils.ShowWindow(this, false);
			}
		}
		public void SoftHide()
		{
			WindowsUtils.HideWindow(this, false);
		}

		public override void OnCursorChange(Presentation.Cursor cursor)
		{
			// Cursor-bound messages close on any cursor change.
			if (currentMode == Mode.ForCursor)
			{
				WindowsUtils.HideWindow(this, false);
				ClearParameters();
			}
		}

		public void OnInputDeviceChanged()
		{
			// Only cursor messages with symbol getters are rebuilt, since only their text can
			// depend on the device.
			if (symbolGetterParameters != null && currentMode == Mode.ForCursor)
			{
				LocalizedStringParameter[] localizedParameters = GetLocalizedParameters();
				string localizedText = UIServiceAccessManager.LocalizationService.Localize(localizationKey, localizationKey, localizedParameters);
				userInstructionLabel.Text = localizedText;
			}
		}

		protected override void OnVisibilityChanged(VisibilityState oldState, VisibilityState newState)
		{
			base.OnVisibilityChanged(oldState, newState);
			WindowsUtils.GetWindow<NarratorSubtitleWindow>()?.Dirtyfy();
		}

		private LocalizedStringParameter[] GetLocalizedParameters()
		{
			// Strings come first, wrapped in formatting tags, then symbols; two strings and one
			// getter give three entries with the symbol at index 2.
			int stringCount = stringParameters?.Length ?? 0;
			int glyphCount = symbolGetterParameters?.Length ?? 0;
			LocalizedStringParameter[] localizedParameters = new LocalizedStringParameter[stringCount + glyphCount];

			for (int i = 0; i < stringCount; i++)
			{
				localizedParameters[i] = new LocalizedStringParameter
				{
					StringValue = stringParameters[i],
					Prefix = TextUtils.VariableFormattingBeginTag,
					Suffix = TextUtils.VariableFormattingEndTag
				};
			}
			for (int i = 0; i < glyphCount; i++)
			{
				localizedParameters[stringCount + i] = new LocalizedStringParameter
				{
					StringValue = symbolGetterParameters[i]()
				};
			}
			return localizedParameters;
		}

		private void ClearParameters()
		{
			currentMode = Mode.None;
			localizationKey = string.Empty;
			stringParameters = null;
			symbolGetterParameters = null;
		}

		private IEnumerator AutoHide(float autoHideDelay)
		{
			yield return Coroutine.DoWaitForSeconds(autoHideDelay);

			// If the mode changed during the wait, the timer leaves the window as it is.
			if (currentMode != Mode.ForSeconds && currentMode != Mode.GameSaved)
			{
				Diagnostics.LogWarning("Invalid Mode for UserInstructionWindow. Should be ForSeconds.");
				yield break;
			}

			WindowsUtils.HideWindow(this, false);
			ClearParameters();
		}

		private string localizationKey = string.Empty;

		/// <summary>
		/// None means no message is active.
		/// </summary>
		private enum Mode
		{
			None,
			Manual,
			ForCursor,
			ForSeconds,
			GameSaving,
			GameSaved,
		}
	}
}
