/*
 * Displays one empire's slot in the end-turn player status row. Bind stores the empire index and
 * fills both images' gradients with that empire's colours, and Refresh chooses which of the two
 * images is enabled from the player status.
 */
using UnityEngine;
using Cyrotor.Graphics.Scheduling;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Multiplayer;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
	public class EndTurnWindow_PlayerStatusItem : UIComponent
	{
		// Inspector fields.
		[SerializeField]
		private UIAbstractImage background;
		[SerializeField]
		private UIAbstractImage border;
		[SerializeField]
		private UITransform tooltipHitbox;

		// Private variables.
		private int empireIndex = -1;

		public UITransform TooltipHitbox => this.tooltipHitbox;

		public void Bind(int empireIndex)
		{
			this.empireIndex = empireIndex;
			this.SetGradient(this.empireIndex);
		}

		public void Unbind()
		{
			// Only the index is reset; the gradients filled by Bind stay in place until the next
			// Bind.
			this.empireIndex = -1;
		}

		public void Refresh(UIPlayerStatus currentPlayerStatus)
		{
			this.RefreshBorderAndBackground(currentPlayerStatus);
		}

		#region Internal
		private void SetGradient(int empireIndex)
		{
			Mercury.UI.Utils.GameUtils.FillEmpireGradient(empireIndex, background.Gradient, false);
			Mercury.UI.Utils.GameUtils.FillEmpireGradient(empireIndex, border.Gradient, false);
		}

		private void RefreshBorderAndBackground(UIPlayerStatus currentPlayerStatus)
		{
			bool isUniqueState = false;
			// Local and OtherActive show the border and hide the background; every other status
			// shows the background instead, including unhandled values, which are also logged as
			// errors.
			switch(currentPlayerStatus)
			{
				case UIPlayerStatus.Local:
				case UIPlayerStatus.OtherActive:
					isUniqueState = true;
					break;
				case UIPlayerStatus.NoHuman:
				case UIPlayerStatus.Disconnecting:
				case UIPlayerStatus.Disconnected:
				case UIPlayerStatus.Passive:
				case UIPlayerStatus.Invalid:
					break;
				default:
					Diagnostics.LogError("Unhandled " + nameof(UIPlayerStatus) + " value'" + currentPlayerStatus + "'. Please handle it!");
					break;
			}
			border.enabled = isUniqueState;
			background.enabled = !isUniqueState;
		}
		#endregion
	}
}
