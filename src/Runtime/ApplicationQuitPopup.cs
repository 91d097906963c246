/*
 * Shows an error-level popup that offers only the Quit button and ends the application when it is
 * dismissed. Its message comes either from an exception chain or from a string. A string that
 * starts with '%' is treated as a localization key. The private constructor sets the buttons and
 * log level before each public constructor fills in the message.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.UI;
using System;

namespace Cyrotor.Mercury.Runtime
{
	internal class ApplicationQuitPopup : RuntimeStatePopup
	{
		private const char LocalizationChar = '%';

		public ApplicationQuitPopup(Exception exception) : this()
		{
			this.Message = exception.Message;
			// Appends each inner exception's message on its own line, walking down to the
			// innermost exception, so the stack trace added after the loop is the innermost one's.
			while (exception.InnerException != null)
			{
				this.Message += "\n";
				this.Message += exception.InnerException.Message;
				exception = exception.InnerException;
			}
			if (exception.StackTrace != null)
			{
				this.Message += "\n";
				this.Message += "\n";
				this.Message += exception.StackTrace;
			}
		}

		public ApplicationQuitPopup(string message) : this(message, (object[])null)
		{
		}

		public ApplicationQuitPopup(string format, params object[] args) : this()
		{
			// A string that is not a key is shown as is and args are ignored, so ("x {0}", 5)
			// shows "x {0}".
			if (ApplicationQuitPopup.IsLocalizationKey(format) == false)
			{
				this.Message = format;
				return;
			}

			ILocalizationService service = Services.GetService<ILocalizationService>();
			if (service == null)
			{
				throw new MissingServiceException(typeof(ILocalizationService));
			}

			// The key doubles as fallback text, and string.Format runs only after localization, so
			// the localized text must keep any {0} placeholders.
			this.Message = service.Localize(format, format);
			if (args != null && args.Length != 0)
			{
				this.Message = string.Format(this.Message, args);
			}
		}

		private ApplicationQuitPopup()
		{
			this.Buttons = RuntimeStatePopupButtons.Quit;
			this.LogLevel = LogLevel.Error;
		}

		public override void Dispose(MessageBox.Choice result)
		{
			// A default(MessageBox.Choice) result quits just as Quit does.
			if (result == default(MessageBox.Choice) || result == MessageBox.Choice.Quit)
			{
				Application.Quit();
			}
		}

		private static bool IsLocalizationKey(string message)
		{
			// Only a leading '%' marks a key: "%QuitReason" is localized and "Quit" is shown
			// unchanged.
			return string.IsNullOrEmpty(message) == false
				&& message.Length > 0 && message[0] == LocalizationChar;
		}
	}
}
