/*
 * A map pin for one diplomatic demand. It shows a category picto, the territory name when the
 * demand gains a territory, and a toggle that is on only while the diplomatic cursor snapshot
 * selects this demand. Bind caches the demand's tile index and Unbind resets it. Each Refresh
 * rebuilds picto, toggle state and label from the snapshots. A click on the toggle raises Switch
 * with the pin itself.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticDemandPin : Pin<DiplomaticDemandInfo>
	{
		public event Action<DiplomaticDemandPin> Switch;
		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UILabel territoryName;

		/// <summary>
		/// Stays -1 while unbound; Bind fills it from FindDemandTileIndex and Unbind restores -1.
		/// </summary>
		private int tileIndex = -1;
		public int TileIndex => tileIndex;
		/// <summary>
		/// Forwards to the toggle, but Refresh overwrites it from the cursor snapshot, so a value
		/// set from outside lasts only until the next Refresh.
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
		/// <summary>
		/// A demand is identified by pool allocation index and owning empire together; equal pool
		/// indices of different empires are different pins.
		/// </summary>
		public override bool IsBoundTo(DiplomaticDemandInfo presentationInfo)
		{
			if (presentationInfo.PoolAllocationIndex == base.PresentationInfo.PoolAllocationIndex)
			{
				return presentationInfo.MyEmpireIndex == base.PresentationInfo.MyEmpireIndex;
			}
			return false;
		}
		public override void Bind(DiplomaticDemandInfo presentationInfo)
		{
			base.Bind(presentationInfo);
			tileIndex = Utils.GameUtils.Diplomacy.FindDemandTileIndex(ref presentationInfo);
		}
		public override void Unbind()
		{
			tileIndex = -1;
			base.Unbind();
		}
		protected override void Load()
		{
			toggle?.LoadIfNecessary();
			base.Load();
			// Each Load adds exactly one handler and Unload removes it, so load cycles don't stack
			// subscriptions.
			toggle.Switch += Toggle_Switch;
		}
		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;
			base.Unload();
		}
		protected override void Refresh()
		{
			base.Refresh();
			RefreshPicto();
			ref readonly DiplomaticCursorSnapshot.Data presentationData = ref Snapshots.DiplomaticCursorSnapshot.PresentationData;
			// Both indices must match: with the cursor on demand 3 of empire 1, the pin for pool 3
			// of empire 2 stays off.
			State = presentationData.DemandIndex == base.PresentationInfo.PoolAllocationIndex && presentationData.DemandEmpireIndex == base.PresentationInfo.MyEmpireIndex;
			RefreshTerritoryLabel();
		}
		private void RefreshTerritoryLabel()
		{
			ref DiplomaticDemandInfo demandInfo = ref base.PresentationInfoRef;
			bool hasTerritory = false;
			// Only territory gains get a label; a negative index from GetTerritoryIndexFor means
			// not found, so the label's parent is hidden and its old text is never shown.
			if (demandInfo.DemandGainType == DemandGainType.Territory)
			{
				int territoryIndex = Snapshots.GameSnapshot.PresentationData.GetTerritoryIndexFor(demandInfo.DemandGain.GainGuid);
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
			// Uses the local empire's validity array when the demand belongs to the local empire,
			// otherwise the other empire's, indexed by pool allocation index; that flag plus the
			// category picks the texture.
			picto.Texture = Utils.GameUtils.Diplomacy.GetGrievancePicto(base.PresentationInfo.Category, ((base.PresentationInfo.MyEmpireIndex == presentationData.RelationDetails.LocalEmpireIndex) ? presentationData.RelationDetails.IsLocalDemandValidPerDemandIndex : presentationData.RelationDetails.IsOtherDemandValidPerDemandIndex)[base.PresentationInfo.PoolAllocationIndex]);
			// The image is disabled when no texture is defined for the category and validity pair.
			picto.enabled = picto.TextureRef.IsDefined;
		}
		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// The toggle's new state is not passed on; listeners get only the pin and can read
			// State.
			this.Switch?.Invoke(this);
		}
	}
}
