/*
 * Shows one status item per major empire in the end-turn window, with a shared tooltip over all of
 * them. OnPresentationStarted creates and binds the items, caches their tooltip hitboxes and sets
 * the started flag. Refresh then polls each empire's UI player status, pushes only changed values
 * to the matching item, and notifies the tooltip once if anything changed.
 * OnPresentationShuttingDown unbinds and hides the items and drops the arrays, so Refresh and
 * ShouldBeShown both depend on the presentation having started.
 */
using System;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Multiplayer;
using Cyrotor.UI.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;

namespace Cyrotor.Mercury.UI
{
	public class EndTurnWindow_PlayerStatus : UIShowable
	{
		// Inspector fields.
		[SerializeField]
		private UITransform playerStatusItemsGroup;
		[SerializeField]
		private EndTurnWindow_PlayerStatusItem playerStatusItemSample;
		[SerializeField]
		private MercuryTooltip_MultipleTransform tooltip;

		// Private fields.
		private EndTurnWindow_PlayerStatusItem[] itemsPerEmpireIndex;
		private UITransform[] tooltipHitboxes;
		/// <summary>
		/// Last status pushed to each item, indexed by empire index; used to skip items whose
		/// status has not changed.
		/// </summary>
		private UIPlayerStatus[] playerStatusPerEmpire;
		private bool presentationStarted;

		public void OnPresentationStarted()
		{
			int count = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;

			this.playerStatusItemsGroup.ReserveChildren(count, this.playerStatusItemSample.transform, "Item");
			Array.Resize(ref this.itemsPerEmpireIndex, count);
			Array.Clear(this.itemsPerEmpireIndex, 0, count);

			// Assumes the group holds at least count items after ReserveChildren; item i is bound
			// to empire index i in child order.
			EndTurnWindow_PlayerStatusItem[] foundItems = this.playerStatusItemsGroup.GetComponentsInChildren<EndTurnWindow_PlayerStatusItem>();
			int itemIndex = 0;

			for (int i = 0; i < count; i++)
			{
				EndTurnWindow_PlayerStatusItem item = foundItems[itemIndex++];
				this.itemsPerEmpireIndex[i] = item;
				item.Bind(i);
				item.UITransform.VisibleSelf = true;
			}
			// Children beyond the empire count are hidden, not destroyed.
			for (int i = itemIndex, length = foundItems.Length; i < length; i++)
			{
				foundItems[i].UITransform.VisibleSelf = false;
			}

			Array.Resize(ref this.playerStatusPerEmpire, count);
			// Clearing sets every cached status to the enum's zero value, so the first Refresh
			// pushes each status that differs from it.
			Array.Clear(this.playerStatusPerEmpire, 0, count);
			Array.Resize(ref this.tooltipHitboxes, count);
			for(int i = 0; i < count; i++)
			{
				this.tooltipHitboxes[i] = this.itemsPerEmpireIndex[i].TooltipHitbox;
			}
			this.tooltip.BindHitboxes(this.tooltipHitboxes);

			this.tooltip.Bind(TooltipUtils.PlayerStatus, null, null);
			this.presentationStarted = true;
		}


		public void OnPresentationShuttingDown()
		{
			// Cleared first so any Refresh after this point returns early instead of using the
			// arrays being released.
			this.presentationStarted = false;
			if (this.itemsPerEmpireIndex != null)
			{
				int count = this.itemsPerEmpireIndex.Length;
				for (int i = 0; i < count; i++)
				{
					this.itemsPerEmpireIndex[i].Unbind();
					this.itemsPerEmpireIndex[i].UITransform.VisibleSelf = false;
				}
				Array.Clear(this.itemsPerEmpireIndex, 0, count);
				this.itemsPerEmpireIndex = null;
			}
			if(this.playerStatusPerEmpire != null)
			{
				Array.Clear(this.playerStatusPerEmpire, 0, this.playerStatusPerEmpire.Length);
				this.playerStatusPerEmpire = null;
			}
			this.tooltip.UnbindHitboxes();
			this.tooltip.Unbind(true);
		}

		public bool ShouldBeShown()
		{
			ISessionService service = Services.GetService<ISessionService>();
			if (service?.Session == null)
			{
				return false;
			}
			// A null item array means the presentation has not started or has shut down.
			return service.Session.SessionMode != SessionMode.None && this.itemsPerEmpireIndex != null;
		}

		public void Refresh()
		{
			if (!this.presentationStarted)
			{
				return;
			}

			bool shouldRefreshTooltip = false;

			for (int i = this.itemsPerEmpireIndex.Length, empireIndex = 0; empireIndex < i; empireIndex++)
			{
				UIPlayerStatus playerStatus = PresentationUtils.Multiplayer.GetUIPlayerStatus(empireIndex);
				if (this.playerStatusPerEmpire[empireIndex] != playerStatus)
				{
					this.itemsPerEmpireIndex[empireIndex].Refresh(playerStatus);
					this.playerStatusPerEmpire[empireIndex] = playerStatus;
					shouldRefreshTooltip = true;
				}
			}

			if(shouldRefreshTooltip)
			{
				this.tooltip.OnContentChanged();
			}
		}
	}
}
