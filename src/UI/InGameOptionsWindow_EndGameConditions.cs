/*
 * Sets a label to the description of the current end-game condition. The condition's name comes
 * from the end-game snapshot, its definition from the EndGameDefinition database, and the
 * description from that definition's UI mapper.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class InGameOptionsWindow_EndGameConditions : UIComponent
	{
		public void Refresh()
		{
			StaticString currentEndGameConditionName = Snapshots.EndGameSnapshot.PresentationData.EndGameConditionDefinitionName;
			_ = Databases.GetDatabase<EndGameDefinition>().TryGetValue(currentEndGameConditionName, out EndGameDefinition currentEndGameConditionGetTooltipsingDefinition);
			UIMapper mapper = Utils.DataUtils.GetUIMapper(currentEndGameConditionGetTooltipsingDefinition.Name);
			// Without a UI mapper the label shows an error text instead.
			this.endConditionsLabel.Text = mapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper");
		}

		[SerializeField]
		private UILabel endConditionsLabel;
	}
}
