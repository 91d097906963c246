using System;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a group of game options: the option that heads the group, the options it
	/// holds, and the prefix of the UI mappers of the header's states.
	/// </summary>
	public class OptionsGroupUIMapper : UIMapper
	{
		/// <summary>
		/// The option that heads the group.
		/// </summary>
		public StaticString HeaderOptionName { get; set; } = StaticString.Empty;

		/// <summary>
		/// The options of the group.
		/// </summary>
		public StaticString[] OptionName { get; set; } = Array.Empty<StaticString>();

		/// <summary>
		/// The prefix that, followed by a value of the header option, names the UI mapper of that
		/// value.
		/// </summary>
		public string StatesUIMapperPrefix { get; set; } = string.Empty;
	}
}
