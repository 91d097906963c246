/*
 * Displays one chat entry: an author label, plus a message label whose text builds up from
 * consecutive messages in a StringBuilder. Bind starts the line with its first message. Append
 * adds further messages under the same author. Unbind empties the buffer so the line can be bound
 * again.
 */
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework.Networking;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ChatLine : UIComponent
	{
		[SerializeField]
		private UILabel authorLabel;
		[SerializeField]
		private UILabel messageLabel;

		private string author;
		private NetworkIdentifier senderIdentifier;
		/// <summary>
		/// Holds every message shown in messageLabel; the label text is rebuilt from it after each
		/// Bind or Append.
		/// </summary>
		private System.Text.StringBuilder multiMessages = new System.Text.StringBuilder();
		private int messagesCount;

		public string Author => this.author;
		public int MessagesCount => this.messagesCount;
		/// <summary>
		/// Counts the characters of the displayed text, so it includes whatever AppendInNewLine
		/// adds between messages.
		/// </summary>
		public int CharactersLength => this.messageLabel.Text.Length;

		public void Bind(string author, NetworkIdentifier senderIdentifier, string message, Color color)
		{
			this.author = author;
			this.senderIdentifier = senderIdentifier;

			// Appends rather than replaces, so the builder must be empty here, as Unbind leaves
			// it; otherwise earlier text would stay in front of the new message.
			this.multiMessages.Append(message);
			this.messagesCount = 1;

			this.authorLabel.Text = this.author;
			this.authorLabel.Color = color;
			this.messageLabel.Text = this.multiMessages.ToString();
			this.messageLabel.InterpreteRichText = true;
		}

		public void Unbind()
		{
			this.author = null;
			// Only the buffer and counter are reset; the labels keep their old text until the next
			// Bind overwrites them.
			this.multiMessages.Clear();
			this.messagesCount = 0;
		}

		public void Append(string message)
		{
			this.multiMessages.AppendInNewLine(message);
			this.messageLabel.Text = this.multiMessages.ToString();
			this.messagesCount++;
		}
	}
}
