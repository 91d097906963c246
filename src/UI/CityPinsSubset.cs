/*
 * Shows city pins for captured settlements owned by a major empire, and gives each shown pin a
 * pooled cultural osmosis appendix when its settlement's osmosis event has the local empire as
 * receiver. An appendix is attached when a pin is shown and returned to the pool when the pin
 * hides. After each base refresh, RefreshCulturalOsmosis attaches, rebinds or detaches appendices,
 * but only when the osmosis data frame has changed. A request to extend an appendix whose pin is
 * not shown yet is kept in lastExtentOsmosisRequest and carried out once that pin appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Bridges;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;
using WindowsUtils = Cyrotor.Mercury.UI.Helpers.WindowsUtils;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class CityPinsSubset : AbstractSettlementPinsSubset
	{
		public override IEnumerator DoPostLoad()
		{
			yield return base.DoPostLoad();

			// The prefab must finish loading before the pool is built from it, and two appendices
			// are then reserved in the pool ahead of use.
			yield return this.culturalOsmosisAppendixPrefab.DoLoadAsync();
			this.culturalOsmosisAppendixPool.Load(this.PinsWindow.TempParent, this.culturalOsmosisAppendixPrefab);
			yield return this.culturalOsmosisAppendixPool.DoReserveItems(2);


			// The window is looked up once after load and its visibility event subscribed, so
			// PreUnload must remove the handler before dropping the reference.
			this.allSettlementsWindow = WindowsUtils.GetWindow<AllSettlementsWindow>();
			this.allSettlementsWindow.VisibilityChange += this.AllSettlementsWindow_VisibilityChange;
		}

		public override void PreUnload()
		{
			if (this.allSettlementsWindow != null)
			{
				this.allSettlementsWindow.VisibilityChange -= this.AllSettlementsWindow_VisibilityChange;
				this.allSettlementsWindow = null;
			}

			// The appendix pool is unloaded before the base unload runs.
			this.culturalOsmosisAppendixPool.Unload();

			base.PreUnload();
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();

			// Osmosis snapshot changes dirty the force data while the presentation runs, and
			// OnPresentationShuttingDown removes this handler again.
			Snapshots.CulturalOsmosisSnapshot.PresentationDataChanged += this.DirtyfyForceData;


			// A pending extend request from an earlier presentation is dropped, and -1 marks that
			// no osmosis frame has been reconciled yet.
			this.lastExtentOsmosisRequest = SimulationEntityGUID.Zero;
			this.lastOsmosisFrame = -1;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.CulturalOsmosisSnapshot.PresentationDataChanged -= this.DirtyfyForceData;

			base.OnPresentationShuttingDown();
		}
		/// <summary>
		/// Extends the appendix right away when the settlement's pin is shown. Otherwise it stores
		/// the GUID so OnPinShown can extend it later. Only one request is held, so a later call
		/// replaces an earlier pending one.
		/// </summary>
		public void ExtendCulturalOsmosisAppendix(SimulationEntityGUID settlementGUID)
		{
			int dataIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement((ulong)settlementGUID);
			int pinCacheIndex = this.GetPinCacheIndexFor(dataIndex);
			ref PinCache pinCache = ref this.GetPinCache(pinCacheIndex);
			if (pinCache.PinIndex < 0)
			{
				this.lastExtentOsmosisRequest = settlementGUID;
				return;
			}

			CityPin cityPin = (CityPin)this.GetPin(pinCache.PinIndex);
			ref SettlementInfo settlementInfo = ref this.GetData(dataIndex);

			cityPin.CulturalOsmosisAppendix.Extend(true, false);
			this.lastExtentOsmosisRequest = SimulationEntityGUID.Zero;
		}

		/// <summary>
		/// Activation also waits until the osmosis snapshot has refreshed at least once since
		/// presentation start, so appendices are built from this presentation's data.
		/// </summary>
		protected override bool IsReadyForActivation()
		{
			return base.IsReadyForActivation() && Snapshots.CulturalOsmosisSnapshot.HasBeenRefreshedSinceStarted;
		}
		/// <summary>
		/// Keeps only captured settlements of major empires. MinorCityPinsSubset keeps the other
		/// captured ones.
		/// </summary>
		protected override bool IsDataRelevant(ref SettlementInfo settlementInfo)
		{
			if (settlementInfo.SettlementStatus != SettlementStatuses.Captured)
			{
				return false;
			}

			if (!Cyrotor.Mercury.UI.Utils.GameUtils.IsMajorEmpire(settlementInfo.EmpireIndex))
			{
				return false;
			}
			return true;
		}
		protected override void OnRefreshed()
		{
			base.OnRefreshed();
			// Appendices are reconciled after every base refresh, though RefreshCulturalOsmosis
			// returns at once when the osmosis frame is unchanged.
			this.RefreshCulturalOsmosis();
		}
		protected override void OnPinShown(IPin pin, ref PinCache pinCache, bool instant)
		{
			base.OnPinShown(pin, ref pinCache, instant);

			CityPin cityPin = (CityPin)pin;
			ref SettlementInfo settlementInfo = ref this.GetData(pinCache.DataIndex);

			// A negative event index means the settlement has no osmosis event, so the pin gets no
			// appendix.
			if (settlementInfo.CulturalOsmosisEventIndex >= 0)
			{
				ref CulturalOsmosisEventInfo culturalOsmosisEventInfo = ref Snapshots.CulturalOsmosisSnapshot.PresentationData.CulturalOsmosisEventInfo.Data[settlementInfo.CulturalOsmosisEventIndex];
				// Events with no pool allocation or of type None get no appendix.
				if (culturalOsmosisEventInfo.PoolAllocationIndex < 0 ||
					culturalOsmosisEventInfo.EventType == CulturalOsmosisEventInfo.Type.None)
				{
					return;
				}
				if (this.IsOsmosisEventRelevant(ref culturalOsmosisEventInfo))
				{
					this.AttachCulturalOsmosisAppendix(cityPin, ref culturalOsmosisEventInfo);
					// Completes an extend request stored while this pin was not shown, and passes
					// on the show's instant flag.
					if (settlementInfo.SimulationEntityGUID == this.lastExtentOsmosisRequest)
					{
						cityPin.CulturalOsmosisAppendix.Extend(true, instant);
						this.lastExtentOsmosisRequest = SimulationEntityGUID.Zero;
					}
				}
			}
		}

		protected override void OnPinHidden(IPin pin, ref PinCache pinCache, bool instant)
		{
			base.OnPinHidden(pin, ref pinCache, instant);

			CityPin cityPin = (CityPin)pin;
			// Only a pin that carries an appendix hands it back to the pool.
			if (cityPin.CulturalOsmosisAppendix != null)
			{
				this.DetachCulturalOsmosisAppendix(cityPin);
			}
		}

		/// <summary>
		/// Makes each shown pin's appendix match its settlement's current event. A missing appendix
		/// is attached and a present one rebound. It is detached when the settlement has no data,
		/// no event, or an event not received by the local empire. Example: with lastOsmosisFrame
		/// 12 and snapshot frame 12 nothing runs; at frame 13 all pins are reconciled and 13 is
		/// stored.
		/// </summary>
		private void RefreshCulturalOsmosis()
		{
			ref readonly ArrayWithFrame<CulturalOsmosisEventInfo> culturalOsmosisEventInfo = ref Snapshots.CulturalOsmosisSnapshot.PresentationData.CulturalOsmosisEventInfo;
			if (this.lastOsmosisFrame == culturalOsmosisEventInfo.Frame)
			{
				return;
			}

			ref readonly LocalEmpireInfo localEmpire = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;
			for (int pinCacheCounter = this.CurrentPinCacheCount, pinCacheContainerIterator = 0; pinCacheContainerIterator < pinCacheCounter; pinCacheContainerIterator++)
			{
				ref PinCache pinCache = ref this.GetPinCache(this.GetPinCacheIndex(pinCacheContainerIterator));
				if (pinCache.PinIndex < 0)
					continue;

				CityPin pin = ((CityPin)this.GetPin(pinCache.PinIndex));
				CulturalOsmosisAppendix culturalOsmosisAppendix = pin.CulturalOsmosisAppendix;

				if(pinCache.DataIndex >= 0)
				{
					// Compute
					int index = this.GetData(pinCache.DataIndex).CulturalOsmosisEventIndex;

					if (index >= 0)
					{
						ref CulturalOsmosisEventInfo info = ref culturalOsmosisEventInfo.Data[index];

						// Refresh cultural osmosis
						if (this.IsOsmosisEventRelevant(ref info))
						{
							if (culturalOsmosisAppendix == null)
							{
								this.AttachCulturalOsmosisAppendix(pin, ref info);
							}
							else
							{
								culturalOsmosisAppendix.Bind(ref info);
							}
							// Skips the detach below; every path that falls through ends with the
							// pin's appendix removed.
							continue;
						}
					}
				}

				if (culturalOsmosisAppendix != null)
				{
					this.DetachCulturalOsmosisAppendix(pin);
				}

			}

			this.lastOsmosisFrame = culturalOsmosisEventInfo.Frame;
		}

		/// <summary>
		/// An event counts only when the local empire is its receiving empire.
		/// </summary>
		private bool IsOsmosisEventRelevant(ref CulturalOsmosisEventInfo info)
		{
			if (info.ReceivingEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// If the pin already holds an appendix, that one is logged and detached back to the pool
		/// first, so a pin never keeps two. A new appendix is then taken from the pool, tracked,
		/// bound and given to the pin.
		/// </summary>
		private void AttachCulturalOsmosisAppendix(CityPin cityPin, ref CulturalOsmosisEventInfo culturalOsmosisEventInfo)
		{
			CulturalOsmosisAppendix culturalOsmosisAppendix = cityPin.CulturalOsmosisAppendix;
			if (culturalOsmosisAppendix != null)
			{
				Diagnostics.LogError("[HGPROD-23106] CityPin '" + cityPin.gameObject.name + "' already has an appendix");
				this.DetachCulturalOsmosisAppendix(cityPin);
			}

			culturalOsmosisAppendix = this.culturalOsmosisAppendixPool.GetOrCreateItem(false);
			this.currentCulturalOsmosisAppendices.Add(culturalOsmosisAppendix);
			culturalOsmosisAppendix.Bind(ref culturalOsmosisEventInfo);
			cityPin.AttachOsmosisAppendix(culturalOsmosisAppendix);
		}

		/// <summary>
		/// The pin drops the appendix first; it is then unbound, untracked and released to the
		/// pool. The pin must hold an appendix when this is called.
		/// </summary>
		private void DetachCulturalOsmosisAppendix(CityPin cityPin)
		{
			CulturalOsmosisAppendix culturalOsmosisAppendix = cityPin.CulturalOsmosisAppendix;

			cityPin.DetachOsmosisAppendix();

			culturalOsmosisAppendix.Unbind();
			this.currentCulturalOsmosisAppendices.Remove(culturalOsmosisAppendix);
			this.culturalOsmosisAppendixPool.ReleaseItem(culturalOsmosisAppendix);
		}
		/// <summary>
		/// Any visibility change of the settlements window dirties every shown city pin, whatever
		/// the old and new states are.
		/// </summary>
		private void AllSettlementsWindow_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility)
		{
			for (int pinCacheCounter = this.CurrentPinCacheCount, pinCacheContainerIterator = 0; pinCacheContainerIterator < pinCacheCounter; pinCacheContainerIterator++)
			{
				ref PinCache pinCache = ref this.GetPinCache(this.GetPinCacheIndex(pinCacheContainerIterator));
				if (pinCache.PinIndex < 0)
					continue;

				CityPin cityPin = (CityPin)this.GetPin(pinCache.PinIndex);
				cityPin.Dirtyfy();
			}
		}
		/// <summary>
		/// Appendices currently attached to pins: added on attach, removed on detach.
		/// </summary>
		private List<CulturalOsmosisAppendix> currentCulturalOsmosisAppendices = new List<CulturalOsmosisAppendix>();
		[SerializeField]
		private PrefabReference culturalOsmosisAppendixPrefab;
		private Pool<CulturalOsmosisAppendix> culturalOsmosisAppendixPool;
		private AllSettlementsWindow allSettlementsWindow;
		/// <summary>
		/// Settlement whose appendix should be extended once its pin is shown. Zero means no
		/// request is pending.
		/// </summary>
		private SimulationEntityGUID lastExtentOsmosisRequest = SimulationEntityGUID.Zero;
		/// <summary>
		/// Osmosis data frame last reconciled by RefreshCulturalOsmosis.
		/// </summary>
		private int lastOsmosisFrame = -1;
	}
}
