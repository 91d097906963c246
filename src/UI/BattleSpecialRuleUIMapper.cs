using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The UI mapper of a terrain feature that changes the rules of a battle (a river, for
	/// example): the title and the description of that rule.
	/// </summary>
	public class BattleSpecialRuleUIMapper : UIMapper
	{
		/// <summary>
		/// Localization key of the title of the battle rule.
		/// </summary>
		public string BattleSpecialRuleTitle { get; set; } = string.Empty;

		/// <summary>
		/// Localization key of the description of the battle rule.
		/// </summary>
		public string BattleSpecialRuleDescription { get; set; } = string.Empty;
	}
}
