/*
 * Drives the two-step email sign-in. An email is sent through ModIOUtility.SendSecurityCode, then
 * the received code goes through ModIOUtility.AuthenticateWithSecurityCode. A flag set records
 * which step is pending or validated, and RefreshControls turns those flags plus the shared server
 * status into the interactivity of each field and button. Server callbacks update the flags only
 * while the panel is shown, and the final success raises AuthentificationSuccess. Each show
 * empties both inputs and resets the flags to Clear.
 */
using System;

using UnityEngine;

using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
	public class ModIOPanel_EmailAuthentification : UIShowable
	{
		#region Member Types
		/// <summary>
		/// Values combine as bits. For example, after the email succeeds and a code is submitted,
		/// the state is EmailValidated | DigitsSent, which is 2 | 4 = 6.
		/// </summary>
		[Flags]
		private enum State
		{
			Clear = 0,

			// Email
			EmailSent = 1 << 0,
			EmailValidated = 1 << 1,
			
			// Digits
			DigitsSent = 1 << 2,
			DigitsValidated = 1 << 3,

			// State
			WaitingServerResponse = EmailSent | DigitsSent,
		}
		#endregion

		#region Events
		public event Action AuthentificationSuccess;
		#endregion

		#region Data
		[SerializeField]
		private UITextField emailTextField;
		[SerializeField]
		private UIButton sendEmailButton;
		[SerializeField]
		private UITextField digitsTextField;
		[SerializeField]
		private UIButton sendDigitsButton;

		/// <summary>
		/// Holds the current combination of State bits, reset to Clear on every show.
		/// </summary>
		private State currentState;
		private string email = string.Empty;
		private string digits = string.Empty;
		#endregion

		#region UIComponent
		protected override void Load()
		{
			emailTextField.LoadIfNecessary();
			sendEmailButton.LoadIfNecessary();
			digitsTextField.LoadIfNecessary();
			sendDigitsButton.LoadIfNecessary();

			base.Load();

			// Email
			emailTextField.TextValidation += EmailTextField_TextValidation;
			emailTextField.TextChange += EmailTextField_TextChange;
			sendEmailButton.LeftClick += SendEmailButton_LeftClick;

			// Digits
			digitsTextField.TextValidation += DigitsTextField_TextValidation;
			digitsTextField.TextChange += DigitsTextField_TextChange;
			sendDigitsButton.LeftClick += SendDigitsButton_LeftClick;
		}

		protected override void Unload()
		{
			// Email
			emailTextField.TextValidation -= EmailTextField_TextValidation;
			emailTextField.TextChange -= EmailTextField_TextChange;
			sendEmailButton.LeftClick -= SendEmailButton_LeftClick;

			// Digits
			digitsTextField.TextValidation -= DigitsTextField_TextValidation;
			digitsTextField.TextChange -= DigitsTextField_TextChange;
			sendDigitsButton.LeftClick -= SendDigitsButton_LeftClick;

			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			// Email
			this.email = String.Empty;
			this.emailTextField.ReplaceText(String.Empty);

			// Digits
			this.digits = String.Empty;
			this.digitsTextField.ReplaceText(String.Empty);

			// The state is reset after both fields are emptied, so the refresh leaves the email
			// field editable and the code field locked.
			this.currentState = State.Clear;
			RefreshControls();

			// The subscription lasts only until OnBeginHide. Request callbacks still arrive
			// afterwards, which is why they check Shown.
			ModIOUtility.ServerStatusChanged += ModIOUtility_ServerStatusChanged;
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			ModIOUtility.ServerStatusChanged -= ModIOUtility_ServerStatusChanged;
		}
		#endregion

		#region Inputs
		private bool AreDigitsValid()
		{
			// Only the length is checked, so "12345" and "abcde" both pass and "1234" fails.
			// digits starts empty, so the send button starts disabled.
			if (digits.Length != 5)
			{
				return false;
			}

			return true;
		}

		private bool IsEmailValid()
		{
			// Empty or whitespace input is rejected before MailAddress is tried.
			if (String.IsNullOrWhiteSpace(email))
			{
				return false;
			}

			// @ROBUSTNESS try in case the email cannot be cast successfully
			try
			{
				// Validate the email with .Net library
				bool isValid = (new System.Net.Mail.MailAddress(email).Address == email);
				if (isValid == false)
				{
					return false;
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// EmailSent locks the email field, and clearing EmailValidated locks code input until the
		/// new request succeeds.
		/// </summary>
		private void SendEmail()
		{
			this.currentState |= State.EmailSent;
			this.currentState &= ~State.EmailValidated;
			ModIOUtility.SendSecurityCode(this.email, SendSecurityCode_Success, SendSecurityCode_Failure);
			RefreshControls();
		}

		private void SendDigits()
		{
			// DigitsSent locks the code field until a callback clears it; DigitsValidated is
			// cleared for the new attempt.
			this.currentState |= State.DigitsSent;
			this.currentState &= ~State.DigitsValidated;
			ModIOUtility.AuthenticateWithSecurityCode(this.digits, AuthenticateWithSecurityCode_Success, AuthenticateWithSecurityCode_Failure);
			RefreshControls();
		}
		#endregion

		#region Settings
		/// <summary>
		/// Called after every state or status change. Text-change handlers refresh only their own
		/// half.
		/// </summary>
		private void RefreshControls()
		{
			RefreshEmailControls();
			RefreshDigitsControls();
		}

		private void RefreshEmailControls()
		{
			this.emailTextField.UITransform.InteractiveSelf = CanInputEmail();
			this.sendEmailButton.UITransform.InteractiveSelf = CanSendEmail();
		}

		private void RefreshDigitsControls()
		{
			this.digitsTextField.UITransform.InteractiveSelf = CanInputDigits();
			this.sendDigitsButton.UITransform.InteractiveSelf = CanSendDigits();
		}

		// Email
		private bool CanInputEmail()
		{
			// The field is locked from send until a callback clears EmailSent, after which the
			// user can edit and resend.
			if ((this.currentState & State.EmailSent) != 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The State flags are not consulted here. Sending depends only on no request being in
		/// flight and a valid email, so a code can be re-requested after one arrived.
		/// </summary>
		private bool CanSendEmail()
		{
			if (ModIOUtility.ServerStatusType == ModIOUtility.ServerStatusTypes.Request)
			{
				// Already waiting for a request to complete
				return false;
			}

			if (this.IsEmailValid() == false)
			{
				// Bad "email" input, cannot send it
				return false;
			}

			return true;
		}

		// Digits
		private bool CanInputDigits()
		{
			// Must have a valid Email
			if ((this.currentState & State.EmailValidated) == 0)
			{
				return false;
			}

			// After a code is submitted, the field stays locked until a callback clears
			// DigitsSent.
			if ((this.currentState & State.DigitsSent) != 0)
			{
				return false;
			}

			// Valid
			return true;
		}

		private bool CanSendDigits()
		{
			// As with the email button, only the shared request status and the five-character
			// length gate sending.
			if (ModIOUtility.ServerStatusType == ModIOUtility.ServerStatusTypes.Request)
			{
				// Already waiting for a request to complete
				return false;
			}

			if (this.AreDigitsValid() == false)
			{
				// Bad "digits" input, cannot send it
				return false;
			}

			return true;
		}
		#endregion

		#region IUIControl (digit & email controls)
		private void EmailTextField_TextChange(IUITextField source, string text)
		{
			// Updated on every keystroke, so the send button follows validity while typing.
			this.email = text;
			this.RefreshEmailControls();
		}

		private void EmailTextField_TextValidation(IUITextField source, string text)
		{
			// The passed text is stored before the check, so submitting from the field uses the
			// same gate as the button.
			this.email = text;

			// Only send the email if the input is valid
			if (this.CanSendEmail() == true)
			{
				this.SendEmail();
			}
		}

		private void SendEmailButton_LeftClick(IUIButton source)
		{
			this.SendEmail();
		}

		private void DigitsTextField_TextChange(IUITextField source, string text)
		{
			this.digits = text;
			this.RefreshDigitsControls();
		}

		private void DigitsTextField_TextValidation(IUITextField source, string text)
		{
			// The check uses the digits stored by TextChange rather than the text passed in.
			if (this.CanSendDigits() == true)
			{
				this.SendDigits();
			}
		}
		
		private void SendDigitsButton_LeftClick(IUIButton source)
		{
			this.SendDigits();
		}
		#endregion

		#region Callbacks
		private void ModIOUtility_ServerStatusChanged(ModIOUtility.ServerStatusTypes serverStatus)
		{
			this.RefreshControls();
		}

		private void SendSecurityCode_Success()
		{
			// The state is touched only while shown. OnBeginShow resets everything anyway, so a
			// late reply to a hidden panel is ignored.
			if (this.Shown == true)
			{
				// EmailSent becomes EmailValidated, which reopens email editing and unlocks code
				// input before focus moves there.
				this.currentState &= ~State.EmailSent;
				this.currentState |= State.EmailValidated;
				RefreshControls();

				// Switch focus to digits input
				digitsTextField.Focus(true);
			}
		}

		private void SendSecurityCode_Failure()
		{
			if (this.Shown == true)
			{
				// Both email bits are cleared, so the email can be edited and resent while code
				// input stays locked.
				this.currentState &= ~(State.EmailSent | State.EmailValidated);
				RefreshControls();
			}
		}

		private void AuthenticateWithSecurityCode_Success()
		{
			if (this.Shown == true)
			{
				// The owner is notified only after the controls reflect the validated state.
				this.currentState &= ~State.DigitsSent;
				this.currentState |= State.DigitsValidated;
				RefreshControls();
				this.AuthentificationSuccess?.Invoke();
			}
		}

		private void AuthenticateWithSecurityCode_Failure()
		{
			if (this.Shown == true)
			{
				// EmailValidated is kept, so the user can retype and resubmit the code without
				// sending a new email.
				this.currentState &= ~(State.DigitsSent | State.DigitsValidated);
				RefreshControls();
			}
		}

		#endregion
	}
}
