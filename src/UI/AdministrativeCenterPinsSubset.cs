/*
 * Shows administrative center pins only for sedentary centers, and picks which of them to show
 * from the current presentation cursor. With a settlement cursor only the selected settlement's
 * center is shown. With an army cursor only centers on territory the local empire does not own are
 * shown. With any other cursor every sedentary center is shown. Snapshot changes only mark the
 * subset dirty. Cursor changes force a refresh, and so does a change of the settlement under a
 * settlement cursor. previousSelectedEntityGUID is set on activation and cleared on deactivation,
 * and it stops the same settlement from forcing repeated refreshes.
 */
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Graphics.Presentation;
using Cyrotor.Graphics.Services;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Events;
using Cyrotor.UI.Missions;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;
using UnityEngine.UI;
using Cursor = Cyrotor.Mercury.Presentation.Cursor;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class AdministrativeCenterPinsSubset : AbstractAdministrativeCenterPinsSubset
	{
		/// <summary>
		/// GUID of the settlement or army the cursor held at activation, or of the last settlement
		/// the settlement cursor snapshot reported; Zero while the subset is inactive.
		/// </summary>
		private SimulationEntityGUID previousSelectedEntityGUID = SimulationEntityGUID.Zero;

		public override bool AlwaysActivated => false;

		public override bool IsReadyForActivation()
		{
			// Activation waits until the administrative center snapshot has been refreshed once
			// since start, so RefreshInfos never reads unpopulated data.
			return Snapshots.AdministrativeCenterSnapshot.HasBeenRefreshedSinceStarted;
		}

		public override void OnCursorChange(Cursor cursor)
		{
			base.OnCursorChange(cursor);
			// SpecificPinMustBeShown reads the cursor type, so a cursor change while active must
			// force a full re-evaluation rather than wait for a snapshot change.
			if (base.Activated)
			{
				RefreshInfos(force: true);
			}
		}

		protected override void RegisterSnapshot()
		{
			Snapshots.AdministrativeCenterSnapshot.PresentationDataChanged += Dirtyfy;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.AdministrativeCenterSnapshot.PresentationDataChanged -= Dirtyfy;
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			Cursor cursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor;
			// Only a settlement cursor subscribes to settlement changes; an army cursor just
			// records its entity GUID.
			if (cursor is SettlementCursor settlementCursor)
			{
				previousSelectedEntityGUID = settlementCursor.SettlementGUID;
				Snapshots.SettlementCursorSnapshot.PresentationDataChanged += SettlementCursorSnapshot_PresentationDataChanged;
			}
			if (cursor is BaseArmyCursor baseArmyCursor)
			{
				previousSelectedEntityGUID = baseArmyCursor.EntityGUID;
			}
		}

		protected override void OnDeactivated()
		{
			// Unsubscribes even when activation found no settlement cursor; removing a handler
			// that was never added leaves the event unchanged.
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged -= SettlementCursorSnapshot_PresentationDataChanged;
			previousSelectedEntityGUID = SimulationEntityGUID.Zero;
			base.OnDeactivated();
		}

		protected override bool SpecificPinMustBeShown(ref AdministrativeCenterInfo administrativeCenterInfo)
		{
			if (administrativeCenterInfo.Type != AdministrativeCenterType.Sedentary)
			{
				return false;
			}
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is SettlementCursor settlementCursor)
			{
				// The center's SettlementIndex is looked up in the game snapshot's settlement
				// table, and its GUID is compared with the cursor's settlement, so at most the
				// selected settlement's center passes.
				return Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[administrativeCenterInfo.SettlementIndex].SimulationEntityGUID == settlementCursor.SettlementGUID;
			}
			// A non-army cursor shows every sedentary center; an army cursor hides centers whose
			// territory owner is the local empire, e.g. owner 2 with local empire 2 is hidden.
			return !(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor) || administrativeCenterInfo.TerritoryOwnerEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
		}

		protected override void RefreshInfos(bool force = false)
		{
			AdministrativeCenterSnapshot.Data presentationData = Snapshots.AdministrativeCenterSnapshot.PresentationData;
			SetPresentationInfo(presentationData.AdministrativeCenters.Data, presentationData.AdministrativeCenters.Length, presentationData.Frame, force);
		}

		private void SettlementCursorSnapshot_PresentationDataChanged()
		{
			// Refreshes before recording the new GUID, and only on a real change, so repeated
			// notifications for the same settlement cost nothing.
			if (previousSelectedEntityGUID != Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID)
			{
				RefreshInfos(force: true);
				previousSelectedEntityGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
			}
		}
	}
}
