/*
 * Shows an error-level popup titled by the "%ExceptionPopupTitle" key. Its message is built from
 * an exception chain or from a string. A string starting with '%' is localized by the service,
 * which also receives the LocalizedStringParameter arguments; a string without '%' ignores them.
 * Only the exception constructor sets OK and copy-to-clipboard buttons.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.UI;
using System;

namespace Cyrotor.Mercury.Runtime
{
	internal class ExceptionPopup : RuntimeStatePopup
	{
		private const char LocalizationChar = '%';

		public ExceptionPopup(Exception exception) : this()
		{
			this.Buttons = RuntimeStatePopupButtons.OkCopyToClipboard;
			this.Message = exception.Message;
			// As in the quit popup, the stack trace appended below belongs to the innermost
			// exception reached by this loop.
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

		public ExceptionPopup(string message) : this(message, (LocalizedStringParameter[])null)
		{
		}

		public ExceptionPopup(string format, params LocalizedStringParameter[] args) : this()
		{
			if (ExceptionPopup.IsLocalizationKey(format) == false)
			{
				this.Message = format;
				return;
			}

			ILocalizationService service = Services.GetService<ILocalizationService>();
			if (service == null)
			{
				throw new MissingServiceException(typeof(ILocalizationService));
			}

			// The key is also the fallback text, so a missing entry shows the raw "%..." key.
			this.Message = service.Localize(format, format, args);
		}

		internal ExceptionPopup()
		{
			this.LogLevel = LogLevel.Error;
			this.Title = "%ExceptionPopupTitle";
		}

		private static bool IsLocalizationKey(string message)
		{
			return string.IsNullOrEmpty(message) == false
				&& message.Length > 0 && message[0] == LocalizationChar;
		}
	}
}
