/*
 * Shows camp settlements as pins and leaves out those whose status is Disbanded. Besides the base
 * settlement triggers, it forces a data refresh when the give-camp cursor snapshot changes. It
 * also marks every displayed camp pin dirty whenever the all-settlements window changes
 * visibility. The window is looked up and subscribed in DoPostLoad and released in PreUnload.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class CampPinsSubset : AbstractSettlementPinsSubset
	{
		private AllSettlementsWindow allSettlementsWindow;

		public override IEnumerator DoPostLoad()
		{
			yield return base.DoPostLoad();
			allSettlementsWindow = WindowsUtils.GetWindow<AllSettlementsWindow>();
			allSettlementsWindow.VisibilityChange += AllSettlementsWindow_VisibilityChange;
		}

		public override void PreUnload()
		{
			// The null check lets PreUnload run safely when DoPostLoad never stored a window.
			if (allSettlementsWindow != null)
			{
				allSettlementsWindow.VisibilityChange -= AllSettlementsWindow_VisibilityChange;
				allSettlementsWindow = null;
			}
			base.PreUnload();
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			// Added on top of the base subscriptions and removed before the base shutdown.
			Snapshots.GiveCampCursorSnapshot.PresentationDataChanged += DirtyfyForceData;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.GiveCampCursorSnapshot.PresentationDataChanged -= DirtyfyForceData;
			base.OnPresentationShuttingDown();
		}

		protected override bool IsDataRelevant(ref SettlementInfo settlementInfo)
		{
			if (settlementInfo.SettlementStatus == SettlementStatuses.Disbanded)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Old and new visibility are ignored; each displayed camp pin is simply marked dirty so it
		/// redraws for the window's new state.
		/// </summary>
		private void AllSettlementsWindow_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility)
		{
			int currentPinCacheCount = CurrentPinCacheCount;
			for (int i = 0; i < currentPinCacheCount; i++)
			{
				ref PinCache pinCache = ref GetPinCache(GetPinCacheIndex(i));
				if (pinCache.PinIndex >= 0)
				{
					((CampPin)GetPin(pinCache.PinIndex)).Dirtyfy();
				}
			}
		}
	}
}
