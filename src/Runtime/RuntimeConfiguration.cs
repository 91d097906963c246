/*
 * Declares the contract that reloads the runtime from a state configuration, plus internal popup
 * pieces: a checkbox popup checked against a message box choice, and the sets of popup buttons.
 */
namespace Cyrotor.Mercury.Runtime
{
	public interface IRuntimeConfigurationService : Cyrotor.Framework.IService
	{
		void ReloadRuntime(RuntimeStateConfigurationParameter runtimeStateConfigurationParameter);
	}

	internal interface IRuntimeStatePopupWithCheckbox
	{
		bool Checked
		{
			get; set;
		}

		string Text
		{
			get;
		}

		bool Check(Cyrotor.Mercury.UI.MessageBox.Choice result);
	}

	internal enum RuntimeStatePopupButtons
	{
		AbortRetryIgnore,
		Ok,
		OkCancel,
		OkCopyToClipboard,
		Quit,
		RetryCancel,
		YesNo,
		YesNoCancel
	}
}
