/*
 * Shows mod.io's terms of use for the chosen sign-in provider and reports Agreed or Declined. The
 * owner sets the provider first. OnPreShow starts the fetch, and IsReadyForShowing holds the show
 * until ModIOUtility reports Success. OnBeginShow then reads the cached TermsOfUseInfo to fill the
 * message, the button captions and one pooled button per required link. On hide the link buttons
 * are unbound, the link list is emptied and the provider returns to COUNT.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using modio.UI;

using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;

	public class ModIOPanel_TermsOfUse : UIPanel
	{
		#region Events
		public event Action Agreed;
		public event Action Declined;
		#endregion

		#region Data
		[SerializeField]
		private UILabel message;
		[SerializeField]
		private UIButton agreeButton;
		[SerializeField]
		private UIButton declineButton;
		[SerializeField]
		private UITransform urlButtonsGroup;
		[SerializeField]
		private UITransform urlButtonSample;

		/// <summary>
		/// Pool of link buttons under urlButtonsGroup, grown only when more are needed and reused
		/// across shows. Entry i pairs with linkData.Data[i].
		/// </summary>
		private List<UIButton> allUrlButtons = new List<UIButton>();
		/// <summary>
		/// Required links for the current show, in dictionary enumeration order. It is filled by
		/// BindLinkButtons and emptied by UnbindLinkButtons.
		/// </summary>
		private PerformanceList<ModIO.TermsOfUseInfo.LinkData> linkData = new PerformanceList<ModIO.TermsOfUseInfo.LinkData>(8);

		/// <summary>
		/// COUNT marks that no provider is set. SetExternalAuthenticationProvider sets it before
		/// showing, and OnBeginHide restores COUNT.
		/// </summary>
		private ModIO.ExternalAuthenticationProvider externalAuthenticationProvider = ModIO.ExternalAuthenticationProvider.COUNT;
		#endregion

		#region Settings
		public void SetExternalAuthenticationProvider(ModIO.ExternalAuthenticationProvider value)
		{
			this.externalAuthenticationProvider = value;
		}
		#endregion

		#region UIShowable
		protected override void OnPreShow()
		{
			base.OnPreShow();

			// No callbacks are passed. The result is read later from ModIOUtility.TermsOfUseInfo
			// once the status reaches Success.
			ModIOUtility.GetTermsOfUse(externalAuthenticationProvider);
		}

		protected override bool IsReadyForShowing()
		{
			// With status Failure or None this stays false, so the panel waits instead of showing
			// stale or missing terms.
			return base.IsReadyForShowing()
				&& ModIOUtility.ServerStatusType == ModIOUtility.ServerStatusTypes.Success;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			
			ModIO.TermsOfUseInfo infos = ModIOUtility.TermsOfUseInfo;

			// GameUtils.StringBuilder is shared, so it is cleared before use and turned into a
			// string straight away.
			GameUtils.StringBuilder.Clear();
			GameUtils.StringBuilder.Append(infos.terms);
			// Add a specific warning if we are currently proposing to auth via steam
			if (externalAuthenticationProvider == ModIO.ExternalAuthenticationProvider.steam)
			{
				// Two line breaks leave a blank line between the terms and the Steam warning.
				GameUtils.StringBuilder.AppendLine();
				GameUtils.StringBuilder.AppendLine();
				GameUtils.StringBuilder.Append(TextUtils.Localize("%ModIOPanel_Authentification_ConnectBySteamWarning"));
			}
			this.message.Text = GameUtils.StringBuilder.ToString();

			// Buttons
			SetButtonLabel(this.agreeButton, infos.buttonText_agree);
			SetButtonLabel(this.declineButton, infos.buttonText_disagree);

			BindLinkButtons(infos.links);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			UnbindLinkButtons();

			externalAuthenticationProvider = ModIO.ExternalAuthenticationProvider.COUNT;
		}

		protected override void Load()
		{
			this.agreeButton.LoadIfNecessary();
			this.declineButton.LoadIfNecessary();

			base.Load();

			this.agreeButton.LeftClick += AgreeButton_LeftClick;
			this.declineButton.LeftClick += DisagreeButton_LeftClick;
		}

		protected override void Unload()
		{
			this.agreeButton.LeftClick -= AgreeButton_LeftClick;
			this.declineButton.LeftClick -= DisagreeButton_LeftClick;
			
			base.Unload();
		}
		#endregion

		#region Tools
		private static void SetButtonLabel(UIButton button, string value)
		{
			// The caption lives in a UILabel component on the button's own object.
			button.GetComponent<UILabel>().Text = value;
		}
		#endregion

		#region Buttons
		/// <summary>
		/// Keeps only required links, grows the pool if needed, binds and shows the first usedCount
		/// buttons and hides the rest. With 3 required links and 5 pooled buttons, buttons 0 to 2
		/// get captions and handlers, and 3 and 4 are hidden.
		/// </summary>
		private void BindLinkButtons(Dictionary<string, ModIO.TermsOfUseInfo.LinkData> allLinkData)
		{
			// Only add datas that are required
			foreach (KeyValuePair<string, ModIO.TermsOfUseInfo.LinkData> linkEntry in allLinkData)
			{
				if (linkEntry.Value.@required)
				{
					this.linkData.Add(linkEntry.Value);
				}
			}

			int usedCount = this.linkData.Count;
			if (this.allUrlButtons.Count < usedCount)
			{
				// Deploy buttons lazily
				this.urlButtonsGroup.ReserveChildren(usedCount, this.urlButtonSample.transform, "Item");
				// The list is rebuilt from the group's children, so pool indices follow child
				// order and line up with linkData indices.
				this.allUrlButtons.Clear();
				this.urlButtonsGroup.GetComponentsInChildren<UIButton>(allUrlButtons);
			}

			int i = 0;
			for (; i < usedCount; ++i)
			{
				// Enabled time
				UIButton button = this.allUrlButtons[i];
				SetButtonLabel(button, this.linkData.Data[i].buttonText);
				// Each handler added here is removed in UnbindLinkButtons, which uses visibility
				// to know which buttons were bound.
				button.LeftClick += UrlButton_LeftClick;
				button.UITransform.VisibleSelf = true;
			}

			int count = this.allUrlButtons.Count;
			for (; i < count; ++i)
			{
				// Disable unused buttons
				this.allUrlButtons[i].UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// Only visible buttons lose the handler, matching exactly those bound in BindLinkButtons.
		/// linkData is then emptied; otherwise the next bind would append to old entries.
		/// </summary>
		private void UnbindLinkButtons()
		{
			int usedCount = this.allUrlButtons.Count;
			for (int i = 0; i < usedCount; ++i)
			{
				UIButton button = allUrlButtons[i];
				if (button.UITransform.VisibleSelf == true)
				{
					// Enabled time only
					button.LeftClick -= UrlButton_LeftClick;
					button.UITransform.VisibleSelf = false;
				}
			}
			linkData.ClearArray();
		}
		#endregion

		#region Callbacks
		private void AgreeButton_LeftClick(IUIButton source)
		{
			this.Agreed?.Invoke();
		}

		private void DisagreeButton_LeftClick(IUIButton source)
		{
			this.Declined?.Invoke();
		}

		private void UrlButton_LeftClick(IUIButton source)
		{
			// Bound buttons are the first usedCount in the pool, so the button's index is also its
			// link index.
			int index = this.allUrlButtons.IndexOf((UIButton)source);
			Application.OpenURL(this.linkData.Data[index].URL);
		}
		#endregion
	}
}
