/*
 * Places a turn tick along the graph's horizontal axis at turn/numberOfTurns of its width, for
 * example turn 50 of 200 at 25%, and labels it with the turn.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class EndGameStatisticsPanel_Abscissa : UIComponent
	{
		[SerializeField]
		private UILabel turnLabel;

		public void Refresh(int turn, int numberOfTurns)
		{
			this.UITransform.LeftAnchor = this.UITransform.LeftAnchor.SetPercent((float)turn / (float)numberOfTurns);
			this.turnLabel.Text = turn.ToString();
		}
	}
}
