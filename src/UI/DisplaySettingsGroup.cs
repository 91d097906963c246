/*
 * Builds the display settings panel on every platform except RuntimePlatform.Stadia, where no rows
 * are added. The panel covers display mode, resolution, quality level, cursor lock, HDR pipeline,
 * mono pawn mode, VSync and an optional frame-rate cap. Resolution choices are read from
 * Screen.resolutions: only sizes of at least 1280x720 that fit the main display are kept, as "WxH"
 * strings with duplicates removed. A change of mode or resolution is applied at once and then
 * confirmed through a modal window, which can restore the previous values. A MaxFrameRate of -1
 * means no cap, and Refresh uses that value to show or hide the cap slider and to lock VSync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Display;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class DisplaySettingsGroup : SettingsPanel
	{
		public static Cyrotor.StaticString DisplayMode = new Cyrotor.StaticString("DisplayMode");

		public static Cyrotor.StaticString Resolution = new Cyrotor.StaticString("Resolution");

		public static Cyrotor.StaticString QualityLevel = new Cyrotor.StaticString("QualityLevel");

		public static Cyrotor.StaticString LockCursor = new Cyrotor.StaticString("LockCursor");

		public static Cyrotor.StaticString Brightness = new Cyrotor.StaticString("Brightness");

		public static Cyrotor.StaticString Gamma = new Cyrotor.StaticString("Gamma");

		public static Cyrotor.StaticString TemporalAntialiasingMode = new Cyrotor.StaticString("TemporalAntialiasingMode");

		public static Cyrotor.StaticString HDRPipelineMode = new Cyrotor.StaticString("HDRPipelineMode");

		public static Cyrotor.StaticString MonoPawnMode = new Cyrotor.StaticString("MonoPawnMode");

		public static Cyrotor.StaticString VSync = new Cyrotor.StaticString("VSync");

		public static Cyrotor.StaticString ActivateMaxFrameRate = new Cyrotor.StaticString("ActivateMaxFrameRate");

		public static Cyrotor.StaticString MaxFrameRate = new Cyrotor.StaticString("MaxFrameRate");

		public static Cyrotor.StaticString ResolutionMessageModalConfirmation = new Cyrotor.StaticString("SystemSettingDisplayModeOrResolutionMessageModalConfirmation");

		public const int MaxTemporalAntialiasingMode = 4;

		/// <summary>
		/// Resolutions narrower or shorter than these limits are left out of the list.
		/// </summary>
		public const int MinimumWidth = 1280;

		public const int MinimumHeight = 720;

		private static string categoryName = "Display";

		/// <summary>
		/// Bounds of the frame-rate cap slider. initialFrameRate is the slider's starting value and
		/// also remembers the last cap while the cap is switched off.
		/// </summary>
		private readonly int minFrameRate = 20;

		private readonly int maxFrameRate = 150;

		private int initialFrameRate = 30;

		/// <summary>
		/// Holds the current resolution choices as "WxH" strings. It is rebuilt whenever the
		/// display mode changes.
		/// </summary>
		private List<string> availableResolutions = new List<string>();

		public override string SettingCategoryName
		{
			get
			{
				return DisplaySettingsGroup.categoryName;
			}
		}

		private IDisplaySettingsService displaySettingsService
		{
			get;
			set;
		}

		private IMercuryDisplaySettingsService mercuryDisplaySettingsService
		{
			get;
			set;
		}

		private IGameplaySettingsService gameplaySettingsService
		{
			get;
			set;
		}

		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			yield return Services.DoWaitForBindService<IDisplaySettingsService>(delegate(IDisplaySettingsService service)
			{
				this.displaySettingsService = service;
			} );
			yield return Services.DoWaitForBindService<IMercuryDisplaySettingsService>(delegate(IMercuryDisplaySettingsService service)
			{
				this.mercuryDisplaySettingsService = service;
			} );
			yield return Services.DoWaitForBindService<IGameplaySettingsService>(delegate(IGameplaySettingsService service)
			{
				this.gameplaySettingsService = service;
			} );
		}

		internal override void PreUnload()
		{
			base.PreUnload();
			this.displaySettingsService = null;
			this.mercuryDisplaySettingsService = null;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.resetToDefaultButton.UITransform.VisibleSelf = false;
			// On RuntimePlatform.Stadia, OnBeginShowStadia adds nothing, so only the other branch
			// creates the rows.
			if (UnityEngine.Application.platform == RuntimePlatform.Stadia)
			{
				this.OnBeginShowStadia(instant);
			}
			else
			{
				this.OnBeginShowDefault(instant);
			}
		}

		protected override void OnEndHide(bool instant)
		{
			this.RemoveAll();
			base.OnEndHide(instant);
		}

		/// <summary>
		/// A MaxFrameRate of 0 or more counts as capped. While capped, the cap slider is shown, the
		/// VSync toggle is locked, and VSync is forced off in the service and, if needed, in the
		/// toggle. With the cap off (-1), the slider is hidden and VSync can be changed again.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			SettingItem settingItem = base.GetSettingItem(DisplaySettingsGroup.MaxFrameRate);
			bool isFrameRateCapped = this.displaySettingsService.MaxFrameRate >= 0;
			settingItem.Visible = isFrameRateCapped;
			SettingToggle settingToggle = base.GetSettingItem(DisplaySettingsGroup.VSync) as SettingToggle;
			settingToggle.SetInteractive(!isFrameRateCapped, UIFailureFlags.SettingLocked);
			if (isFrameRateCapped)
			{
				this.displaySettingsService.VSyncCount = 0;
				if (settingToggle.State)
				{
					settingToggle.SetState(false, false);
				}
			}
		}

		private void OnBeginShowStadia(bool instant)
		{
		}

		private void OnBeginShowDefault(bool instant)
		{
			// The current display mode and resolution rows are only added when at least one usable
			// resolution exists. With an empty list, only a warning is logged and the quality and
			// later rows are still added.
			this.RebuildListOfAvailableResolutions(this.displaySettingsService.DisplayMode);
			if (this.availableResolutions.Count > 0)
			{
				// A stored resolution may carry text after a space, such as a refresh rate. The
				// list holds only the "WxH" part, so the trimmed form is looked up instead.
				string text = this.TrimFrameRate(this.displaySettingsService.Resolution);
				if (!this.availableResolutions.Contains(text))
				{
					Diagnostics.LogWarning("Could not find the current resolution '{0}' in the list of available resolutions '{1}'", new object[]
					{
						text,
						this.availableResolutions
					});
					text = this.FindPreviousResolutionOrBestDefault();
				}
				// In the editor, the display mode and resolution lists are added but can't be
				// used.
				base.AddStringsDropList(DisplaySettingsGroup.DisplayMode, this.displaySettingsService.DisplayMode, Cyrotor.Framework.Display.DisplayMode.names, new Action<object>(this.DisplayModeDropList_ValueChange)).SetInteractive(!UnityEngine.Application.isEditor, UIFailureFlags.None);
				base.AddStringsDropList(DisplaySettingsGroup.Resolution, text, this.availableResolutions, new Action<object>(this.ResolutionDropList_ValueChange)).SetInteractive(!UnityEngine.Application.isEditor && this.availableResolutions.Count > 0, UIFailureFlags.None);
			}
			else
			{
				Diagnostics.LogWarning("Not any available resolution found. There's probably no screen at all, so the resolution setting won't be available.");
			}
			base.AddStringsDropList(DisplaySettingsGroup.QualityLevel, this.displaySettingsService.QualityLevel, QualitySettings.names, delegate(object value)
			{
				this.displaySettingsService.QualityLevel = (string)value;
			} );
			base.AddToggle(DisplaySettingsGroup.LockCursor, this.displaySettingsService.LockCursor, delegate(bool value)
			{
				this.displaySettingsService.LockCursor = value;
			} );
			// The HDR toggle is offered only below the MonoExperience accessibility level. The
			// stored mode maps to on when it is non-zero.
			if (Cyrotor.Framework.Application.Version.Accessibility < AccessibilityLevel.MonoExperience)
			{
				base.AddToggle(DisplaySettingsGroup.HDRPipelineMode, this.mercuryDisplaySettingsService.HDRPipelineMode != 0, new Action<bool>(this.HDRPipelineMode_ValueChange));
			}
			base.AddToggle(DisplaySettingsGroup.MonoPawnMode, this.gameplaySettingsService.MonoPawnMode, new Action<bool>(this.MonoPawnMode_ValueChange));
			// Only a strictly positive stored cap replaces the default starting value of 30. For
			// example, a stored 60 starts the slider at 60, while -1 leaves it at 30 with the cap
			// toggle off.
			bool hasFrameRateCap = this.displaySettingsService.MaxFrameRate > 0;
			if (hasFrameRateCap)
			{
				this.initialFrameRate = this.displaySettingsService.MaxFrameRate;
			}
			base.AddToggle(DisplaySettingsGroup.VSync, this.displaySettingsService.VSyncCount == 1, delegate(bool value)
			{
				this.displaySettingsService.VSyncCount = ((!value) ? 0 : 1);
			} );
			base.AddToggle(DisplaySettingsGroup.ActivateMaxFrameRate, hasFrameRateCap, new Action<bool>(this.ActivateFrameRate_ValueChange));
			base.AddSlider(DisplaySettingsGroup.MaxFrameRate, (float)this.minFrameRate, (float)this.maxFrameRate, 10f, SettingSlider.ShowText.Int, (float)this.initialFrameRate, delegate(float value)
			{
				this.displaySettingsService.MaxFrameRate = (int)value;
			} );
		}

		/// <summary>
		/// For example, with a 1920x1080 system display, 1024x768 is dropped for being too small,
		/// 2560x1440 is dropped for exceeding the display, and two 1920x1080 modes at different
		/// refresh rates become one "1920x1080" entry. The list can end up empty when there is no
		/// display.
		/// </summary>
		private void RebuildListOfAvailableResolutions(string displayMode)
		{
			this.availableResolutions.Clear();
			int systemWidth = UnityEngine.Display.main.systemWidth;
			int systemHeight = UnityEngine.Display.main.systemHeight;
			UnityEngine.Resolution[] resolutions = Screen.resolutions;
			foreach (UnityEngine.Resolution resolution in resolutions)
			{
				if (resolution.width >= DisplaySettingsGroup.MinimumWidth && resolution.height >= DisplaySettingsGroup.MinimumHeight)
				{
					if (resolution.width <= systemWidth)
					{
						if (resolution.height <= systemHeight)
						{
							string item = string.Format("{0}x{1}", resolution.width, resolution.height);
							if (!this.availableResolutions.Contains(item))
							{
								this.availableResolutions.Add(item);
							}
						}
					}
				}
			}
			if (this.availableResolutions.Count == 0)
			{
				Diagnostics.LogWarning("No valid resolution found. This is OK if there's no screen plugged.");
			}
		}

		/// <summary>
		/// Returns the stored resolution if it is listed as it is, then its trimmed "WxH" form, and
		/// otherwise the last entry added to the list. The list must not be empty, which both
		/// callers check first.
		/// </summary>
		private string FindPreviousResolutionOrBestDefault()
		{
			if (this.availableResolutions.Contains(this.displaySettingsService.Resolution))
			{
				return this.displaySettingsService.Resolution;
			}
			string text = this.TrimFrameRate(this.displaySettingsService.Resolution);
			if (this.availableResolutions.Contains(text))
			{
				return text;
			}
			return this.availableResolutions[this.availableResolutions.Count - 1];
		}

		/// <summary>
		/// Keeps the text before the first space. For example, "1920x1080 60Hz" becomes
		/// "1920x1080". A string with no space, or one that starts with a space, is returned
		/// unchanged.
		/// </summary>
		private string TrimFrameRate(string resolution)
		{
			int spaceIndex = resolution.IndexOf(' ');
			if (spaceIndex > 0)
			{
				return resolution.Substring(0, spaceIndex);
			}
			return resolution;
		}

		/// <summary>
		/// The previous values are captured before anything is written, so Cancel can restore them.
		/// The drop lists are updated first, and the resolution list is also given the rebuilt
		/// choices. The new values are then applied through ChangeDisplaySettings, and a
		/// confirmation modal with a 10-second timeout is shown.
		/// </summary>
		private void UpdateDisplayModeAndResolution(string newDisplayMode, string newResolution)
		{
			string previousDisplayMode = this.displaySettingsService.DisplayMode;
			string previousResolution = this.displaySettingsService.Resolution;
			base.GetSettingItem<SettingDropList>(DisplaySettingsGroup.DisplayMode).SelectValue(newDisplayMode);
			base.GetSettingItem<SettingDropList>(DisplaySettingsGroup.Resolution).UpdateStrings(this.availableResolutions);
			base.GetSettingItem<SettingDropList>(DisplaySettingsGroup.Resolution).SelectValue(newResolution);
			this.displaySettingsService.DisplayMode = newDisplayMode;
			this.displaySettingsService.Resolution = newResolution;
			this.displaySettingsService.ChangeDisplaySettings();
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = DataUtils.GetTitle(DisplaySettingsGroup.ResolutionMessageModalConfirmation),
				Description = DataUtils.GetDescription(DisplaySettingsGroup.ResolutionMessageModalConfirmation),
				Buttons = new MessageBoxButton.Data[]
				{
					new MessageBoxButton.Data(MessageBox.Choice.Cancel, () => this.OnDisplayModeAndResolutionUpdateCancelled(previousDisplayMode, previousResolution), true),
					new MessageBoxButton.Data(MessageBox.Choice.Ok, null, false)
				},
				TimeoutInSeconds = 10f
			});
		}

		/// <summary>
		/// The resolution list holds only "WxH" strings, so it is given the trimmed form, while the
		/// service gets back the exact stored string, including any suffix. It returns true.
		/// </summary>
		private bool OnDisplayModeAndResolutionUpdateCancelled(string previousDisplayMode, string previousResolution)
		{
			base.GetSettingItem<SettingDropList>(DisplaySettingsGroup.DisplayMode).SelectValue(previousDisplayMode);
			base.GetSettingItem<SettingDropList>(DisplaySettingsGroup.Resolution).SelectValue(this.TrimFrameRate(previousResolution));
			this.displaySettingsService.DisplayMode = previousDisplayMode;
			this.displaySettingsService.Resolution = previousResolution;
			this.displaySettingsService.ChangeDisplaySettings();
			return true;
		}

		/// <summary>
		/// If the new mode yields no usable resolution, the list is rebuilt for the current mode
		/// and nothing is applied. Otherwise the previous resolution is kept when it is still
		/// available, or the fallback from FindPreviousResolutionOrBestDefault is used.
		/// </summary>
		private void DisplayModeDropList_ValueChange(object value)
		{
			string text = (string)value;
			this.RebuildListOfAvailableResolutions(text);
			if (this.availableResolutions.Count == 0)
			{
				Diagnostics.LogError("Could not find any available resolution following display mode change to '{0}'. Rolling back to display mode '{1}'", new object[]
				{
					text,
					this.displaySettingsService.DisplayMode
				});
				this.RebuildListOfAvailableResolutions(this.displaySettingsService.DisplayMode);
			}
			else
			{
				string newResolution = this.FindPreviousResolutionOrBestDefault();
				this.UpdateDisplayModeAndResolution(text, newResolution);
			}
		}

		private void ResolutionDropList_ValueChange(object value)
		{
			string newResolution = (string)value;
			this.UpdateDisplayModeAndResolution(this.displaySettingsService.DisplayMode, newResolution);
		}

		private void HDRPipelineMode_ValueChange(bool value)
		{
			int hDRPipelineMode = (!value) ? 0 : 1;
			this.mercuryDisplaySettingsService.HDRPipelineMode = hDRPipelineMode;
		}

		/// <summary>
		/// The setting is stored at once. While a presentation is running, a modal also says that a
		/// restart is needed to apply it.
		/// </summary>
		private void MonoPawnMode_ValueChange(bool value)
		{
			this.gameplaySettingsService.MonoPawnMode = value;
			if (Presentation.Presentation.IsPresentationRunning)
			{
				MessageModalWindow.ShowMessage(new MessageModalWindow.Message
				{
					Title = "%SettingsNeedsRestartToApplyTitle",
					Description = TextUtils.Localize("%SettingsNeedsRestartToApplyDescription", false),
					Buttons = new MessageBoxButton.Data[]
					{
						new MessageBoxButton.Data(MessageBox.Choice.Ok, null, false)
					}
				});
			}
		}

		/// <summary>
		/// Turning the cap off saves the current cap and writes -1, which Refresh reads as
		/// uncapped. Turning it on restores the saved value. For example, with a cap of 60, off
		/// stores 60 in initialFrameRate and writes -1, and on writes 60 back.
		/// </summary>
		private void ActivateFrameRate_ValueChange(bool isCapActivated)
		{
			if (!isCapActivated)
			{
				this.initialFrameRate = this.displaySettingsService.MaxFrameRate;
				this.displaySettingsService.MaxFrameRate = -1;
			}
			else
			{
				this.displaySettingsService.MaxFrameRate = this.initialFrameRate;
			}
		}
	}
}
