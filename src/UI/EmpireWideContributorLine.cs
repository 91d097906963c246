/*
 * One row in the list of settlements that may join an empire-wide construction. Bind stores the
 * settlement and participation definition, shows the city name, and sets the toggle on when the
 * settlement is already building that definition. Turning the toggle on posts a participation
 * order; turning it off posts a removal of construction index 0. Besieged or captured settlements
 * get a non-interactive row.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class EmpireWideContributorLine : UIComponent
	{
		[SerializeField]
		private SquircleToggle toggle;
		[SerializeField]
		private UILabel cityName;
		private SettlementInfo settlementInfo;
		private EmpireWideConstructionParticipationDefinition participationDefinition;
		public SettlementInfo SettlementInfo => this.settlementInfo;
		public void Bind(SettlementInfo settlementInfo, EmpireWideConstructionParticipationDefinition participationDefinition)
		{
			this.settlementInfo = settlementInfo;
			this.participationDefinition = participationDefinition;
			this.cityName.Text = settlementInfo.EntityName.ToString();
			// On only when the settlement's current construction has the same name as the
			// participation definition.
			this.toggle.State = this.settlementInfo.CurrentConstructionInfo.ConstructibleDefinitionName == this.participationDefinition.Name;
			// Besieged or captured settlements can't be toggled.
			this.UITransform.InteractiveSelf = (!settlementInfo.IsBesieged && !settlementInfo.IsCaptured);
		}
		public void Unbind()
		{
			// Resets the stored settlement and definition; the toggle and label keep their last
			// values.
			this.settlementInfo = default(SettlementInfo);
			this.participationDefinition = null;
		}
		protected override void Load()
		{
			this.toggle.LoadIfNecessary();
			base.Load();
			this.toggle.Switch += this.Toggle_Switch;
		}
		protected override void Unload()
		{
			this.toggle.Switch -= this.Toggle_Switch;
			base.Unload();
		}
		private void Toggle_Switch(IUIToggle toggle, Boolean state)
		{
			// The order goes to the sandbox through SandboxManager.PostOrder; this row does not
			// change any displayed state itself.
			if (state)
			{
				SandboxManager.PostOrder(new OrderParticipateToEmpireWideConstruction
				{
					SettlementGUID = this.settlementInfo.SimulationEntityGUID,
					ConstructibleName = this.participationDefinition.Name
				});
				return;
			}
			// Turning off removes construction index 0 of that settlement; Bind's toggle state
			// came from its current construction.
			SandboxManager.PostOrder(new OrderRemoveConstructionAt
			{
				SettlementGUID = this.settlementInfo.SimulationEntityGUID,
				ConstructionIndex = 0
			});
		}
	}
}
