/*
 * Shows one narrator subtitle at a time in a label group near the bottom of the screen, and hides
 * itself once the subtitle text is empty. The static ShowGameSubtitle and HideGameSubtitle only
 * store the text and mark the window dirty. Refresh then writes the label, sizes the group to fit
 * the text and animates the group's vertical offset so it stays clear of the instruction window
 * and the black bars. While a full-screen video is shown, no subtitle starts and an open window
 * hides itself each update. The god-mode event is subscribed only while the window is shown, so a
 * toggle re-renders the label with debug text.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class NarratorSubtitleWindow : UIWindow
	{
		[HeaderAttribute("Narrator subtitles")]
		[UnityEngine.SerializeField]
		private UIShowable gameSubtitleGroup;

		[UnityEngine.SerializeField]
		private UILabel gameSubtitleLabel;

		[UnityEngine.SerializeField]
		private FuzzyFloatAnimator offsetAnimator = new FuzzyFloatAnimator();

		[UnityEngine.SerializeField]
		private float offsetAnimationDuration = 1f;

		/// <summary>
		/// Last offset given to the animator, starting at 0. RefreshGameSubtitlePosition compares
		/// against it so an animation starts only when the target really changes.
		/// </summary>
		private float previousTargetOffset;

		private string gameSubtitleText = string.Empty;

		/// <summary>
		/// Holds the audio marker and the resolved text. Refresh shows it instead of
		/// gameSubtitleText while god mode is enabled.
		/// </summary>
		private string gameDebugSubtitleText = string.Empty;

		private FullScreenVideoWindow fullScreenVideoWindow;

		/// <summary>
		/// Returns false and leaves the current text untouched when subtitles can't be displayed. A
		/// marker with no UIMapper still shows, with error text in place of the title.
		/// </summary>
		public static bool ShowGameSubtitle(string subtitleLocalizationMarker)
		{
			NarratorSubtitleWindow window = WindowsUtils.GetWindow<NarratorSubtitleWindow>();
			if (!window.CanDisplaySubtitles())
			{
				return false;
			}
			StaticString subtitleMarker = new StaticString(subtitleLocalizationMarker);
			string subtitleText = Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper(subtitleMarker)?.Title ?? Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText("Missing UIMapper " + subtitleLocalizationMarker);
			string debugSubtitleText = Cyrotor.Mercury.UI.Utils.TextUtils.DebugInfoText("Audio Key: " + subtitleLocalizationMarker + "\nLoc Key: " + subtitleText);
			window.gameSubtitleText = subtitleText;
			window.gameDebugSubtitleText = debugSubtitleText;
			WindowsUtils.ShowWindow(window);
			window.Dirtyfy();
			return true;
		}

		/// <summary>
		/// The texts are cleared rather than the window hidden directly, so the next Refresh sees
		/// an empty subtitle and hides the window itself.
		/// </summary>
		public static void HideGameSubtitle()
		{
			if (GetWindowForHiding(out var narratorSubtitleWindow))
			{
				narratorSubtitleWindow.gameSubtitleText = string.Empty;
				narratorSubtitleWindow.gameDebugSubtitleText = string.Empty;
				narratorSubtitleWindow.Dirtyfy();
			}
		}

		/// <summary>
		/// Gives false when the settings service is missing, when the narrator-subtitle setting is
		/// off, or while the full-screen video window is shown.
		/// </summary>
		public bool CanDisplaySubtitles()
		{
			IUISettingsService service = Services.GetService<IUISettingsService>();
			if (service == null)
			{
				Diagnostics.LogWarning("Could not UIManager nor any other IUISettingsService in Services.");
				return false;
			}
			if (!service.DisplayNarratorSubtitles)
			{
				return false;
			}
			if (fullScreenVideoWindow.Shown)
			{
				return false;
			}
			return true;
		}

		protected override System.Collections.IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			// Cached here for CanDisplaySubtitles and SpecificUpdate, and released in PreUnload.
			fullScreenVideoWindow = WindowsUtils.GetWindow<FullScreenVideoWindow>();
		}

		protected override void PreUnload()
		{
			fullScreenVideoWindow = null;
			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			GodMode.Toggled += GodMode_Toggled;
		}

		protected override void OnBeginHide(bool instant)
		{
			GodMode.Toggled -= GodMode_Toggled;
			base.OnBeginHide(instant);
		}

		protected override void OnEndHide(bool instant)
		{
			// Clears the label after the hide has finished, so it doesn't fade out blank.
			gameSubtitleLabel.Text = string.Empty;
			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			bool hasSubtitle = !string.IsNullOrEmpty(gameSubtitleText);
			if (hasSubtitle)
			{
				gameSubtitleLabel.Text = (GodMode.Enabled ? gameDebugSubtitleText : gameSubtitleText);
				// Resizes the group to the label's text plus margins, so the backdrop follows the
				// length of the current line.
				gameSubtitleGroup.UITransform.WidthHeight = new Vector2(gameSubtitleLabel.TextWidthWithMargins, gameSubtitleLabel.TextHeightWithMargins);
			}
			RefreshGameSubtitlePosition();
			// The group's visibility follows whether there is text, and an empty text also hides
			// the whole window.
			gameSubtitleGroup.UpdateVisibility(hasSubtitle);
			if (!hasSubtitle)
			{
				WindowsUtils.HideWindow(this);
			}
		}

		protected override void Load()
		{
			// The group is loaded before the base load and before the animator is bound to its
			// pivot anchor.
			gameSubtitleGroup.LoadIfNecessary();
			base.Load();
			offsetAnimator.Load(() => gameSubtitleGroup.UITransform.PivotYAnchor.Offset, delegate(float v)
			{
				UIPivotAnchor pivotYAnchor = gameSubtitleGroup.UITransform.PivotYAnchor;
				pivotYAnchor.SetOffset(v);
				// The anchor is written back after SetOffset, so the change reaches the transform
				// even when the getter hands back a copy.
				gameSubtitleGroup.UITransform.PivotYAnchor = pivotYAnchor;
			});
		}

		protected override void Unload()
		{
			offsetAnimator.Unload();
			base.Unload();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			if (fullScreenVideoWindow != null && fullScreenVideoWindow.Shown)
			{
				WindowsUtils.HideWindow(this);
			}
			offsetAnimator.SpecificUpdate();
		}

		private static bool GetWindowForHiding(out NarratorSubtitleWindow narratorSubtitleWindow)
		{
			narratorSubtitleWindow = null;
			Cyrotor.Mercury.UI.Windows.IWindowsService service = Services.GetService<Cyrotor.Mercury.UI.Windows.IWindowsService>();
			if (service == null)
			{
				Diagnostics.LogWarning("[NarratorSubtitleWindow] No WindowsService found ; skip HideSubtitles call.");
				return false;
			}
			narratorSubtitleWindow = service.GetWindow<NarratorSubtitleWindow>();
			if (narratorSubtitleWindow == null)
			{
				Diagnostics.LogError("Could not find NarratorSubtitleWindow instance.");
				return false;
			}
			return true;
		}

		private void RefreshGameSubtitlePosition()
		{
			// While the group is hidden the move is instant, so a subtitle never slides in from an
			// old offset.
			float preferredBottomOffset = GetPreferredBottomOffset();
			if (preferredBottomOffset != previousTargetOffset)
			{
				if (gameSubtitleGroup.Shown)
				{
					offsetAnimator.AnimateTo(preferredBottomOffset, offsetAnimationDuration);
				}
				else
				{
					offsetAnimator.AnimateTo(preferredBottomOffset, instant: true);
				}
				previousTargetOffset = preferredBottomOffset;
			}
		}

		/// <summary>
		/// Returns the negated largest push, never above 0. With Bottom 1080, an instruction window
		/// Top of 1000 and a black-bar visible height of 960, the pushes are 80 and (1080 − 960) /
		/// 2 = 60, so the result is −80. A negative overlap is dropped by the max against 0.
		/// </summary>
		private float GetPreferredBottomOffset()
		{
			float bottomPush = 0f;
			UserInstructionWindow instructionWindow = WindowsUtils.GetWindow<UserInstructionWindow>();
			// A hiding instruction window no longer pushes the subtitle up, so the subtitle can
			// start moving back while it fades.
			if (instructionWindow != null && instructionWindow.Shown && instructionWindow.Visibility != VisibilityState.Hiding)
			{
				float instructionOverlap = base.UITransform.Bottom - instructionWindow.UITransform.Top;
				bottomPush = Mathf.Max(bottomPush, instructionOverlap);
			}
			BlackBarsWindow blackBarsWindow = WindowsUtils.GetWindow<BlackBarsWindow>();
			if (blackBarsWindow != null && blackBarsWindow.Shown)
			{
				float blackBarShare = (base.UITransform.Bottom - blackBarsWindow.VisibleHeight) / 2f;
				bottomPush = Mathf.Max(bottomPush, blackBarShare);
			}
			return 0f - bottomPush;
		}

		private void GodMode_Toggled(bool isGodMode)
		{
			Dirtyfy();
		}
	}
}
