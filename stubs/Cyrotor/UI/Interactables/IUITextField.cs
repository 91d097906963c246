// Stand-in for the maker's UI text field interface.
using System;

namespace Cyrotor.UI.Interactables
{
	public interface IUITextField : IUIControl
	{
		event Action<IUITextField, string> TextChange;

		event Action<IUITextField, string> TextValidation;

		event Action<IUITextField, string> TextCancellation;

		string Text { get; }

		char PasswordChar { get; set; }

		int MaximumChars { get; set; }

		string WhiteList { get; set; }

		string BlackList { get; set; }

		void ReplaceText(string text);

		void MoveCaretToTextEnd(bool select);

		void Focus(bool focus = true);
	}
}
