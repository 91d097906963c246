/*
 * A panel that shows one MessageModalWindow message. Bind fills the title, the description, an
 * optional image and a pooled set of buttons, and records which button dismisses the box. Unbind
 * releases the buttons and runs the close callback once. With a positive timeout, SpecificUpdate
 * counts down from the moment the panel began showing. It re-localizes the description with the
 * remaining whole seconds only when that number changes. At expiry it runs the dismiss button's
 * action, if there is one, and asks the client to close.
 */
using System;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI {

	public class MessageBox : UIPanel {

		private const string Choice_UIMapper_Prefix = "MessageModalWindowButton";

		/// <summary>
		/// Builds one mapper name per Choice value by casting each index back to the enum, so the
		/// enum values must run 0..n-1 without gaps; for example index 1 gives the prefix followed
		/// by "Cancel".
		/// </summary>
		static MessageBox() {
			int choiceCount = Enum.GetNames(typeof(Choice)).Length;
			ChoiceUIMapperNames = new StaticString[choiceCount];

			for (int i = 0; i < choiceCount; ++i)
				ChoiceUIMapperNames[i] = new StaticString(Choice_UIMapper_Prefix + ((Choice)i).ToString());
		}

		public static readonly StaticString[] ChoiceUIMapperNames;

		[SerializeField]
		private UILabel title;
		[SerializeField]
		private UILabel description;
		[SerializeField]
		private UIImage image;
		[SerializeField]
		private UITransform buttonsTable;
		[SerializeField]
		private MessageBoxButton buttonSample;
		[NonSerialized]
		private MessageBoxButton[] allButtons;
		[NonSerialized]
		private int numberOfButtons;

		private MessageModalWindow client;
		/// <summary>
		/// -1 means no bound button is marked IsDismiss; TryDismiss and timeout expiry both check
		/// it.
		/// </summary>
		private int dismissButtonIndex = - 1;
		private Action onMessageClosed;
		private string rawDescription;
		/// <summary>
		/// A value of -1 disables the countdown in SpecificUpdate.
		/// </summary>
		private float timeoutInSeconds = -1.0f;
		/// <summary>
		/// Time.time when showing began, or -1 once hiding starts, which stops the countdown.
		/// </summary>
		private float showingTime;
		/// <summary>
		/// Last whole-second value written into the description, so the text is re-localized only
		/// when it changes.
		/// </summary>
		private int lastRemainingTime = -1;

		public void Bind(MessageModalWindow client, ref MessageModalWindow.Message message) {
			this.client = client;
			onMessageClosed = message.OnMessageClosed;

			BindAllButtons(message.Buttons);

			if (message.UIMapper != null) {
				title.Text = message.UIMapper.Title;
				rawDescription = message.UIMapper.Description;
				image.Texture = message.UIMapper.GetImage(DataUtils.ImageSize.QRCode);
				image.UITransform.VisibleSelf = true;
			}
			else {
				title.Text = message.Title;
				rawDescription = message.Description;
				image.Texture = UITexture.None;
				image.UITransform.VisibleSelf = false;
			}

			if(message.TimeoutInSeconds > float.Epsilon) {
				timeoutInSeconds = (float)message.TimeoutInSeconds;
				// Rounds up so a 4.2 s timeout first shows 5.
				lastRemainingTime = Mathf.CeilToInt(timeoutInSeconds);
				description.Text = Utils.TextUtils.Localize(rawDescription, (float)lastRemainingTime, false);
				// dismissButtonIndex was just set by BindAllButtons above, so the buttons must be
				// bound before this check.
				if (dismissButtonIndex < 0) {
					Diagnostics.LogWarning("A Timeout is programmed but no Dismiss button is provided?");
				}
			}
			else {
				timeoutInSeconds = -1.0f;
				lastRemainingTime = -1;
				description.Text = rawDescription;
			}
		}
		
		public void Unbind() {
			UnbindAllButtons();

			// Cleared after the call so the callback runs at most once per Bind.
			onMessageClosed?.Invoke();
			onMessageClosed = null;

			client = null;
		}

		public bool TryDismiss() {
			if (dismissButtonIndex < 0)
				return false;

			allButtons[dismissButtonIndex].Action();
			return true;
		}

		public void OnCloseRequested() {
			client.OnBoxCloseRequested();
		}

		// ----

		protected override void OnBeginShow(bool instant) {
			base.OnBeginShow(instant);
			showingTime = Time.time;
		}

		protected override void OnBeginHide(bool instant) {
			base.OnBeginHide(instant);
			showingTime = -1.0f;
		}

		protected override void OnEndHide(bool instant) {
			title.Text = string.Empty;
			description.Text = string.Empty;
		}

		protected override void SpecificUpdate() {
			base.SpecificUpdate();

			if(showingTime > float.Epsilon && timeoutInSeconds > float.Epsilon) {
				// Example: shown at t=10 with a 5 s timeout; at t=12.3 remaining is 2.7, displayed
				// as 3.
				float remainingTime = showingTime + timeoutInSeconds - Time.time;
				if(remainingTime > float.Epsilon) {
					int ceiledRemainingTime = Mathf.CeilToInt(remainingTime);
					if(ceiledRemainingTime != lastRemainingTime) {
						lastRemainingTime = ceiledRemainingTime;
						description.Text = Utils.TextUtils.Localize(rawDescription, (float)ceiledRemainingTime, false);
					}
				}
				else {
					// Expiry runs the dismiss button's action first, when there is one, and then
					// requests the close.
					if(dismissButtonIndex >= 0)
						allButtons[dismissButtonIndex].Action();
					OnCloseRequested();
				}
			}
		}

		private void BindAllButtons(MessageBoxButton.Data[] buttonsData) {
			int count = buttonsData?.Length ?? 0;
			numberOfButtons = count;

			int poolCount = allButtons?.Length ?? 0;
			// The pool only grows: it reserves enough children from the sample, then re-reads
			// every button under the table.
			if (count > poolCount) {
				buttonsTable.ReserveChildren(count, buttonSample.transform, "Item");
				allButtons = buttonsTable.GetComponentsInChildren<MessageBoxButton>();
				poolCount = allButtons.Length;
			}

			// When several buttons are marked IsDismiss, the last one wins.
			dismissButtonIndex = -1;
			int i = 0;
			for (; i < count; ++i) {
				var button = allButtons[i];
				button.Bind(this, ref buttonsData[i]);
				button.UITransform.VisibleSelf = true;
				if (buttonsData[i].IsDismiss)
					dismissButtonIndex = i;
			}
			// Pooled buttons beyond the current count are hidden, not destroyed.
			for (; i < poolCount; ++i)
				allButtons[i].UITransform.VisibleSelf = false;

			buttonsTable.VisibleSelf = numberOfButtons > 0;
		}

		private void UnbindAllButtons() {
			dismissButtonIndex = -1;
			// Only the first numberOfButtons entries were bound, so only those are unbound.
			for (int i = 0; i < numberOfButtons; ++i) {
				var button = allButtons[i];
				button.Unbind();
				button.UITransform.VisibleSelf = false;
			}
			numberOfButtons = 0;
		}

		/// <summary>
		/// Declaration order fixes the index into ChoiceUIMapperNames.
		/// </summary>
		public enum Choice {
			Ok,
			Cancel,
			Yes,
			No,
			Ignore,
			Abort,
			Retry,
			CopyToClipboard,
			SaveAndClose,
			DiscardAndClose,
			Quit,
			CopyURLToClipboard,
			Acknowledge,
			None
		}
	}
}
