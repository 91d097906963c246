using System;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a game option: how the option is edited and how its row behaves.
	/// </summary>
	public class OptionUIMapper : UIMapper
	{
		/// <summary>
		/// How an option row behaves.
		/// </summary>
		[Flags]
		public enum Flags
		{
			None = 0,
			DisableIfMultiplayer = 1 << 0,
			NumbersOnly = 1 << 1
		}

		/// <summary>
		/// The kind of control that edits the option.
		/// </summary>
		public UIControlType ControlType { get; set; }

		/// <summary>
		/// How the option row behaves.
		/// </summary>
		public Flags OptionFlags { get; set; }
	}
}
