/*
 * Appendix holding a deploy button and a locked-spawn indicator for a unit in battle. Refresh
 * records the battle and unit GUIDs and shows either part. A left click then posts a
 * confirm-deployment order built from those recorded GUIDs. Bind attaches the click handler and
 * Unbind removes it and resets the GUIDs to Zero, so the two calls must be paired. DragStarted and
 * DragFinished disable the button for the length of a drag.
 */
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	public class UnitItemAppendix_DeployUnit : UIComponent, IUnitItemAppendix
	{
		UITransform IUnitItemAppendix.UITransform => UITransform;
		
		public void DragStarted()
		{
			deployUnitButton.EnableButton(false);
		}
		
		public void DragFinished()
		{
			deployUnitButton.EnableButton(true);
		}
		
		public void Refresh(PresentationBattle presentationBattle, ref Cyrotor.Mercury.Interop.ParticipantInfo participantInfo, SimulationEntityGUID battleUnitGUID, bool showLockedSpawn, bool showDeployUnitButton, UIBattleActionsFailureFlags deployUnitFailureFlags)
		{
			battleGUID = presentationBattle.BattleGuid;
			
			this.battleUnitGUID = battleUnitGUID;
			
			spawnLockedByUnitShowable.UpdateVisibility(showLockedSpawn, false);
			deployUnitButtonShowable.UpdateVisibility(showDeployUnitButton, false);
			
			if (showDeployUnitButton)
			{
				// The button is interactive only when no failure flag is set; any single flag
				// blocks it.
				deployUnitButton.SetInteractive(deployUnitFailureFlags == UIBattleActionsFailureFlags.None);
				deployUnitButton.SetFailures(deployUnitFailureFlags);
			}
			
			// The appendix stays visible while either of its two parts is shown.
			UITransform.VisibleSelf = showLockedSpawn || showDeployUnitButton;
		}
		
		public void Bind(UnitItem2 unitItem)
		{
			this.unitItem = unitItem;
			
			deployUnitButton.Bind(UIBattleActionsType.ConfirmDeployment, ActionItemTooltipAutoFill.All, UIBattleActionsFailureFlags.None, UIBattleActionsFailureFlags.None);
			deployUnitButton.LeftClick += DeployUnitButton_LeftClick;
		}
		
		public void Unbind()
		{
			deployUnitButton.LeftClick -= DeployUnitButton_LeftClick;
			deployUnitButton.Unbind();
			
			battleGUID = SimulationEntityGUID.Zero;
			battleUnitGUID = SimulationEntityGUID.Zero;
			
			unitItem = null;
		}
		
		public void SetTooltipAnchorFromUnitItem(UITransform anchor)
		{
		}
		
		#region MonoBehaviour
		
		void IUnitItemAppendix.LoadIfNecessary()
		{
			base.LoadIfNecessary();
		}
		
		#endregion
		
		#region SerializeField

		[UnityEngine.SerializeField]
		private UIShowable spawnLockedByUnitShowable;
		[UnityEngine.SerializeField]
		private UIShowable deployUnitButtonShowable;
		[UnityEngine.SerializeField]
		private BattleActionItem_Button deployUnitButton;

		#endregion
		
		#region Private Variables

		private UnitItem2 unitItem;
		
		private SimulationEntityGUID battleGUID = SimulationEntityGUID.Zero;
		private SimulationEntityGUID battleUnitGUID = SimulationEntityGUID.Zero;

		#endregion
		
		#region Private Functions

		private void DeployUnitButton_LeftClick()
		{
			// Uses the GUIDs from the latest Refresh; before any Refresh, both are Zero.
			Cyrotor.Mercury.Sandbox.SandboxManager.PostOrder(new Cyrotor.Mercury.Interop.OrderBattleUnitConfirmDeployment(
				battleGUID,
				battleUnitGUID));
		}
		#endregion
	}
}
