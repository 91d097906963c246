/*
 * Draws a toggleable map pin for one available trade-road deposit. It keeps a small cache holding
 * the data index and copied fields of that entry. The pin system calls Bind, RefreshData and
 * Unbind through IPin. RefreshData drops the binding when the slot's index no longer matches the
 * cache, and otherwise restyles the pin and decides whether it can be toggled. Toggle changes are
 * reported to the tutorial controller and then re-raised through Switch.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics.Styling;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using static Cyrotor.Mercury.UI.Helpers.GameUtils;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TradeRoadDepositPin : UIShowable, IPin
	{
		/// <summary>
		/// An index of -1 marks an unbound pin. The other fields copy the entry's tile, extractor
		/// and seller at the last refresh.
		/// </summary>
		public struct Cache
		{
			public int AvailableTradeRoadInfoIndex;

			public int TileIndex;

			public SimulationEntityGUID ExtractorGuid;

			public int SellerIndex;

			public static readonly Cache Invalid = new Cache
			{
				AvailableTradeRoadInfoIndex = -1,
				TileIndex = -1,
				ExtractorGuid = SimulationEntityGUID.Zero,
				SellerIndex = -1
			};

			/// <summary>
			/// Only the index is set here. The copied fields stay invalid until Refresh fills them
			/// from the data entry.
			/// </summary>
			public Cache(int availableTradeRoadIndex)
			{
				AvailableTradeRoadInfoIndex = availableTradeRoadIndex;
				TileIndex = -1;
				ExtractorGuid = SimulationEntityGUID.Zero;
				SellerIndex = -1;
			}

			public void Refresh(ref AvailableTradeRoadInfo tradeRoadInfo)
			{
				TileIndex = tradeRoadInfo.TileIndex;
				ExtractorGuid = tradeRoadInfo.ExtractorGuid;
				SellerIndex = tradeRoadInfo.SellerIndex;
			}
		}

		/// <summary>
		/// Pointer events that the toggle stops from passing through while it is blocking.
		/// </summary>
		public const UIEventBlockingMask BlockedLeftMouseEvents = UIEventBlockingMask.PointerMove | UIEventBlockingMask.PointerDown | UIEventBlockingMask.PointerUp;

		private Cache cache = Cache.Invalid;

		[NonSerialized]
		public TradeRoadDepositPinsSubset PinsSubset;

		[SerializeField]
		private ResourcePinCompagnon compagnon;

		[SerializeField]
		private CustomBackgroundWidget empireBackground;

		[SerializeField]
		private UIToggle toggle;

		public event Action<IPin> OnVisibleFalse;

		public event Action<TradeRoadDepositPin, bool> Switch;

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

		/// <summary>
		/// Returned by reference, so callers can change the cache directly.
		/// </summary>
		public ref Cache DataCache => ref cache;

		UITransform IPin.UITransform => UITransform;

		bool IPin.AlwaysOnForeground => false;

		void IPin.Bind(ref PinCache pinCache, IPinsSubset pinsSubset)
		{
			// Data is read through the PinsSubset field using the pin cache's index, and the
			// companion is bound to the resource before the cache is filled.
			ref AvailableTradeRoadInfo tradeRoadInfo = ref PinsSubset.GetData(pinCache.DataIndex);
			compagnon.Bind(tradeRoadInfo.Resource);
			BindData(ref tradeRoadInfo, pinCache.DataIndex);
		}

		void IPin.Unbind()
		{
			compagnon.Unbind();
			// UnbindData runs only if a valid index was cached.
			if (cache.AvailableTradeRoadInfoIndex >= 0)
			{
				UnbindData();
			}
		}

		void IPin.RefreshData(ref PinCache pinCache, IPinsSubset pinsSubset)
		{
			// A mismatched index means the slot now points at other data, so the pin is unbound
			// and not redrawn.
			if (cache.AvailableTradeRoadInfoIndex != pinCache.DataIndex)
			{
				UnbindData();
				return;
			}
			if (pinCache.DataIndex >= 0)
			{
				ref AvailableTradeRoadInfo tradeRoadInfo = ref PinsSubset.GetData(pinCache.DataIndex);
				cache.Refresh(ref tradeRoadInfo);
				// The data counts as relevant unless the IrrelevantData display-failure bit is
				// set. Irrelevant data only makes the toggle non-interactive.
				Refresh(ref tradeRoadInfo, (pinCache.DisplayFailure & PinCache.DisplayFailures.IrrelevantData) == 0);
			}
		}

		protected override void Load()
		{
			toggle.LoadIfNecessary();
			base.Load();
			toggle.Switch += Toggle_Switch;
		}

		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;
			base.Unload();
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			// Fired only after the hide animation ends, not when hiding starts.
			this.OnVisibleFalse?.Invoke(this);
		}

		private void BindData(ref AvailableTradeRoadInfo tradeRoadInfo, int tradeRoadInfoIndex)
		{
			this.cache = new Cache(tradeRoadInfoIndex);
			this.cache.Refresh(ref tradeRoadInfo);
		}

		private void UnbindData()
		{
			toggle.UITransform.InteractiveSelf = false;
			this.cache = Cache.Invalid;
		}

		private void Refresh(ref AvailableTradeRoadInfo info, bool isInfoRelevant)
		{
			compagnon.Refresh();
			if (!isInfoRelevant)
			{
				toggle.UITransform.InteractiveSelf = false;
				return;
			}
			bool isLicenseBought = (info.FailureFlags & TradeFailureFlags.LicenseBought) != 0;
			compagnon.RefreshStyleTag(isLicenseBought ? StyleAdditionalTagsIdentifiers.Bought : StaticString.Empty);
			Utils.GameUtils.FillEmpireGradient(info.SellerIndex, empireBackground.BackgroundGradient);
			// TradeRoadAlreadyExists is masked out, so a deposit whose only flag is that one
			// counts as having no failures and shows no failure in its tooltip.
			TradeFailureFlags tradeFailureFlags = info.FailureFlags & ~TradeFailureFlags.TradeRoadAlreadyExists;
			bool hasFailures = tradeFailureFlags != TradeFailureFlags.None;
			bool isOwnDeposit = info.DepositOwnerIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// The owner counts as reachable when the deposit is not ours and the owner is either
			// not a major empire or a major empire that the local empire knows.
			bool isOwnerReachable = !isOwnDeposit && (!Utils.GameUtils.IsMajorEmpire(info.DepositOwnerIndex) || Utils.GameUtils.IsMajorEmpireKnownByLocalEmpire(info.DepositOwnerIndex));
			bool canTradeWithOwner = Utils.GameUtils.Diplomacy.CanMajorEmpireTradeWith(info.DepositOwnerIndex);
			// During district placement the pin cannot be toggled and stops blocking pointer moves
			// and clicks, so they reach what lies under it.
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is DistrictPlacementCursor)
			{
				toggle.UITransform.InteractiveSelf = false;
				toggle.BlockedEvents &= ~BlockedLeftMouseEvents;
			}
			else
			{
				toggle.UITransform.InteractiveSelf = !hasFailures && !isOwnDeposit && isOwnerReachable && canTradeWithOwner;
				toggle.BlockedEvents |= BlockedLeftMouseEvents;
			}
			compagnon.TooltipTarget.Failures = FailureUtils.GenerateFailures(tradeFailureFlags).Translate();
			compagnon.TooltipTarget.DebugInfo = Utils.TextUtils.DebugInfoText(tradeFailureFlags.ToString());
			RefreshTags(ref info);
		}

		private void RefreshTags(ref AvailableTradeRoadInfo info)
		{
			// Tutorial tags are skipped until the stamp is loaded. When loaded, the deposit tag is
			// always set, and the availability tag is added only when the flags are exactly None
			// or exactly TradeRoadAlreadyExists.
			if (!Stamp.IsLoaded)
			{
				return;
			}
			Stamp.ClearTags();
			Stamp.AddTag(TutorialTags.TradeRoadDepositTag);
			if (info.FailureFlags == TradeFailureFlags.None || info.FailureFlags == TradeFailureFlags.TradeRoadAlreadyExists)
			{
				Stamp.AddTag(TutorialTags.ButtonAvailableTag);
			}
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// The tutorial controller is told of the interaction before the pin's own Switch
			// listeners run.
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
			this.Switch?.Invoke(this, state);
		}
	}
}
