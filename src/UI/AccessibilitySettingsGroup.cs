/*
 * Shows accessibility toggles for video, narrator and avatar subtitles and click-activated
 * drag-and-drop movement, and writes each change straight to the UI settings service. PostLoad
 * waits until that service is bound, and OnBeginShow reads it without a null check, so the panel
 * must not be shown before PostLoad has finished. The rows are rebuilt on each show and removed at
 * the end of each hide, so their initial states always come from the service's current values.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class AccessibilitySettingsGroup : SettingsPanel
	{
		/// <summary>
		/// When this field is non-empty, SettingCategoryName returns it instead of "Accessibility".
		/// It is only non-empty during OnBeginShow.
		/// </summary>
		private string categoryNameOverride = string.Empty;

		public static readonly string CategoryName = "Accessibility";

		public override string SettingCategoryName
		{
			get
			{
				if (!string.IsNullOrEmpty(this.categoryNameOverride))
				{
					return this.categoryNameOverride;
				}
				return AccessibilitySettingsGroup.CategoryName;
			}
		}

		private IUISettingsService uiSettingsService
		{
			get;
			set;
		}

		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			yield return Services.DoWaitForBindService<IUISettingsService>(delegate(IUISettingsService service)
			{
				this.uiSettingsService = service;
			} );
		}

		internal override void PreUnload()
		{
			this.uiSettingsService = null;
			base.PreUnload();
		}

		/// <summary>
		/// The reset button is hidden because this panel offers no reset.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.resetToDefaultButton.UITransform.VisibleSelf = false;
			// Any read of SettingCategoryName made while these toggles are being added returns
			// InterfaceSettingsGroup's category. The override is cleared at the end, so later
			// reads return "Accessibility" again.
			this.categoryNameOverride = InterfaceSettingsGroup.CategoryName;
			base.AddToggle(InterfaceSettingsGroup.DisplayVideoSubtitles, this.uiSettingsService.DisplayVideoSubtitles, delegate(bool value)
			{
				this.uiSettingsService.DisplayVideoSubtitles = value;
			} );
			base.AddToggle(InterfaceSettingsGroup.DisplayNarratorSubtitles, this.uiSettingsService.DisplayNarratorSubtitles, delegate(bool value)
			{
				this.uiSettingsService.DisplayNarratorSubtitles = value;
			} );
			base.AddToggle(InterfaceSettingsGroup.DisplayAvatarSubtitles, this.uiSettingsService.DisplayAvatarSubtitles, delegate(bool value)
			{
				this.uiSettingsService.DisplayAvatarSubtitles = value;
			} );
			base.AddToggle(InterfaceSettingsGroup.ActivateDragDropMovementByClick, this.uiSettingsService.ActivateDragDropMovementByClick, delegate(bool value)
			{
				this.uiSettingsService.ActivateDragDropMovementByClick = value;
			} );
			this.categoryNameOverride = string.Empty;
		}

		protected override void OnEndHide(bool instant)
		{
			this.RemoveAll();
			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			base.Refresh();
		}
	}
}
