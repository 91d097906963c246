/*
 * Holds the value and description labels of one breakdown row.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor.UI;
	using Cyrotor.UI.Renderers;

	public class BattleScreen_CombatStrengthBreakdownLine : UIComponent
	{
		#region Fields

		public UILabel Value;

		public UILabel Description;

		#endregion
	}
}
