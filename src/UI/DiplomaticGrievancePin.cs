/*
 * A map pin for one diplomatic grievance, built like the demand pin but with a circular gauge for
 * the turns left. Identity is the owning empire index plus the pool allocation index. Each Refresh
 * recomputes picto, gauge, toggle state and territory label from the game and diplomatic cursor
 * snapshots. A click on the toggle raises Switch with the pin.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticGrievancePin : Pin<DiplomaticGrievanceInfo>
	{
		public event Action<DiplomaticGrievancePin> Switch;
		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private CircularGauge durationGauge;

		[SerializeField]
		private UILabel territoryName;

		[SerializeField]
		private UIToggle toggle;
		/// <summary>
		/// Forwards to the toggle; Refresh resets it from the cursor snapshot each pass.
		/// </summary>
		public bool State
		{
			get
			{
				return toggle.State;
			}
			set
			{
				toggle.State = value;
			}
		}
		public override bool AlwaysOnForeground => true;
		public override bool IsBoundTo(DiplomaticGrievanceInfo presentationInfo)
		{
			if (base.PresentationInfo.MyEmpireIndex == presentationInfo.MyEmpireIndex)
			{
				return base.PresentationInfo.PoolAllocationIndex == presentationInfo.PoolAllocationIndex;
			}
			return false;
		}
		public override void Bind(DiplomaticGrievanceInfo presentationInfo)
		{
			base.Bind(presentationInfo);
		}
		public override void Unbind()
		{
			base.Unbind();
		}
		protected override void Refresh()
		{
			base.Refresh();
			RefreshPicto();
			int maxDuration = base.PresentationInfo.MaxDuration;
			// Remaining turns are MaxDuration minus turns elapsed since observation, or -1 when
			// MaxDuration is negative. Example: max 5, observed on turn 10, current turn 12 gives
			// 3, and the gauge below shows 3/5 = 0.6.
			int remainingDuration = ((base.PresentationInfo.MaxDuration >= 0) ? (maxDuration - (Snapshots.GameSnapshot.PresentationData.CurrentTurn - base.PresentationInfo.TurnWhenObserved)) : (-1));
			// The gauge shows only for MaxDuration above 1, so negative and one-turn grievances
			// have no gauge, and the division below never uses zero or a negative divisor.
			bool hasDuration = maxDuration > 1;
			durationGauge.UITransform.Parent.VisibleSelf = hasDuration;
			if (hasDuration)
			{
				durationGauge.MainValue = (float)remainingDuration / (float)maxDuration;
			}
			ref readonly DiplomaticCursorSnapshot.Data presentationData = ref Snapshots.DiplomaticCursorSnapshot.PresentationData;
			// Selected only when both the grievance index and the grievance empire index of the
			// cursor match this pin.
			toggle.State = presentationData.GrievanceIndex == base.PresentationInfo.PoolAllocationIndex && presentationData.GrievanceEmpireIndex == base.PresentationInfo.MyEmpireIndex;
			RefreshTerritoryLabel();
		}
		protected override void Load()
		{
			// The toggle is loaded before base.Load, and the handler is attached afterwards;
			// Unload removes it in reverse order.
			toggle.LoadIfNecessary();
			base.Load();
			toggle.Switch += Toggle_Switch;
		}
		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;
			base.Unload();
		}
		private void RefreshTerritoryLabel()
		{
			ref DiplomaticGrievanceInfo grievanceInfo = ref base.PresentationInfoRef;
			bool hasTerritory = false;
			// Only territory gains show a name; a missing territory (negative index) hides the
			// label's parent.
			if (grievanceInfo.DemandGainType == DemandGainType.Territory)
			{
				int territoryIndex = Snapshots.GameSnapshot.PresentationData.GetTerritoryIndexFor(grievanceInfo.DemandGain.GainGuid);
				if (territoryIndex >= 0)
				{
					territoryName.Text = Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territoryIndex].LocalizedName;
					hasTerritory = true;
				}
			}
			territoryName.UITransform.Parent.VisibleSelf = hasTerritory;
		}
		private void RefreshPicto()
		{
			ref readonly DiplomaticCursorSnapshot.Data presentationData = ref Snapshots.DiplomaticCursorSnapshot.PresentationData;
			// Picks the local empire's grievance-validity array when the grievance belongs to the
			// local empire, else the other empire's, indexed by pool allocation index, and
			// combines that flag with the category to choose the picto.
			picto.Texture = Utils.GameUtils.Diplomacy.GetGrievancePicto(base.PresentationInfo.Category, ((base.PresentationInfo.MyEmpireIndex == presentationData.RelationDetails.LocalEmpireIndex) ? presentationData.RelationDetails.IsLocalGrievanceValidPerGrievanceIndex : presentationData.RelationDetails.IsOtherGrievanceValidPerGrievanceIndex)[base.PresentationInfo.PoolAllocationIndex]);
			// No picto is drawn when the chosen texture is undefined.
			picto.enabled = picto.TextureRef.IsDefined;
		}
		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// Only the pin is passed on; the toggle state is dropped.
			this.Switch?.Invoke(this);
		}
	}
}
