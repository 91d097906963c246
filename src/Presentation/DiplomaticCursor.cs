/*
 * Implements the diplomacy-screen cursors. The base cursor switches the camera to its diplomacy
 * modifier, hides battles, starts DiplomaticCursorSnapshot and stops narrator audio. Deactivate
 * undoes each step and shows battles again only if the UI setting asks for it. A second layer
 * tracks a selected empire index and sends it to the snapshot only when it changes. The demand and
 * grievance cursors send their selection to the snapshot and centre the camera on the item's tile.
 * If the snapshot has not refreshed since it started, they wait for its PresentationDataChanged
 * event before centring. The extractor cursor stores a trade-route selection and steps back once
 * trading with the selected empire is no longer possible.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor;
	using Cyrotor.Mercury.Data.Tutorial;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Simulation;
    using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.Mercury.UI;
    using UnityEngine;
	using Cyrotor.Framework;

	public abstract class BaseDiplomaticCursor : Cursor
	{

		// FIELDS

		private SimulationEntityGUID otherEmpireGuid;

		// PUBLIC INTERFACE

		public override void Activate(SimulationEntityGUID otherEmpireGUID)
		{
            // Stored so that ActivateTutorialDomain can pass the other empire to the tutorial
            // controller.
            this.otherEmpireGuid = otherEmpireGUID;

            Presentation.PresentationCameraController.SetCameraLayerModifier(PresentationCameraController.CameraModifierID.Diplomacy);
            Presentation.WorldMapFeedbackProvider.ShowBattles(false);
            Snapshots.DiplomaticCursorSnapshot.Start();
            Presentation.PresentationNarratorController.StopAudio();
            base.Activate(otherEmpireGUID);
		}

		public override void Deactivate()
		{
			this.otherEmpireGuid = SimulationEntityGUID.Zero;
			Snapshots.DiplomaticCursorSnapshot.Stop();

			var uiSettings = Services.GetService<IUISettingsService>();
            // Battles are shown again according to the user's setting, not always.
            Presentation.WorldMapFeedbackProvider.ShowBattles(uiSettings.ShowBattleView);
            Presentation.PresentationCameraController.SetCameraLayerModifier(PresentationCameraController.CameraModifierID.None);
            base.Deactivate();
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		/// <summary>
		/// Sealed and empty, so world clicks do nothing in any diplomatic cursor and subclasses
		/// cannot change this.
		/// </summary>
		public sealed override void OnClick(MouseButton mouseButton) { }

		// PROTECTED INTERFACE

		protected override void ActivateTutorialDomain()
        {
            Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.DiplomaticCursor, this.otherEmpireGuid);
        }
	}

	public abstract class BaseDiplomaticCursorWithEmpire : BaseDiplomaticCursor
	{

		// FIELDS

		private int selectedEmpireIndex = -1;

		// PUBLIC INTERFACE

		public int SelectedEmpireIndex
		{
			// -1 means no empire is selected.
			get { return this.selectedEmpireIndex; }
		}

		public override void Deactivate()
		{
			this.UnselectEmpire();
			base.Deactivate();
		}

		public virtual void SelectEmpire(int empireIndex)
		{
			// Selecting the index that is already selected makes no snapshot call.
			if (this.selectedEmpireIndex != empireIndex)
			{
				this.selectedEmpireIndex = empireIndex;
				Snapshots.DiplomaticCursorSnapshot.SelectEmpire(this.selectedEmpireIndex);
			}
		}

		public virtual void UnselectEmpire()
		{
			// Only resets and notifies when an empire is selected, so calling it repeatedly is
			// harmless.
			if (this.selectedEmpireIndex != -1)
			{
				this.selectedEmpireIndex = -1;
				Snapshots.DiplomaticCursorSnapshot.SelectEmpire(-1);
			}
		}

	}

	public class DiplomaticCursor_SelectedEmpire : BaseDiplomaticCursorWithEmpire
	{
	}

	public partial class DiplomaticCursor_SelectedDemand : BaseDiplomaticCursorWithEmpire
	{
		// FIELDS

		public DiplomaticDemandSelection Selection = DiplomaticDemandSelection.None;
		/// <summary>
		/// True when a selection arrived before the snapshot's first refresh, so the camera
		/// centring waits for PresentationDataChanged.
		/// </summary>
		private bool isFocusPending = false;

		// PUBLIC INTERFACE

		public override void Activate(SimulationEntityGUID entityGuid)
		{
			base.Activate(entityGuid);
			// Subscribed after base.Activate, so the handler is attached once the snapshot has
			// been started.
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged += DiplomaticCursorSnapshot_PresentationDataChanged;
		}

		public override void Deactivate()
		{
			// base.Deactivate runs first: it resets the selected empire and stops the snapshot
			// before the demand selection is cleared and the handler is detached.
			base.Deactivate();
			this.UnselectDemand();
			this.UnselectEmpire();
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged -= DiplomaticCursorSnapshot_PresentationDataChanged;
		}

		public override void Back()
		{
			// Back returns to the diplomatic cursor for the same selected empire, not to the
			// default cursor.
			Presentation.PresentationCursorController.ChangeToDiplomaticCursor(this.SelectedEmpireIndex);
		}

		public void SelectDemand(ref DiplomaticDemandSelection newSelection)
		{
			this.Selection = newSelection;
			Snapshots.DiplomaticCursorSnapshot.SelectDemand(newSelection.EmpireIndex, newSelection.DemandIndex);
			// The camera is centred at once only if the snapshot has refreshed since it started.
			// Otherwise the focus is deferred to the first PresentationDataChanged.
			if (Snapshots.DiplomaticCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				this.FocusSelection();
				this.isFocusPending = false;
			}
			else
			{
				this.isFocusPending = true;
			}
		}

		public void UnselectDemand()
		{
            this.Selection = DiplomaticDemandSelection.None;
			Snapshots.DiplomaticCursorSnapshot.SelectDemand(-1, -1);
		}

		// PRIVATE

		private void DiplomaticCursorSnapshot_PresentationDataChanged()
		{
			// Focuses at most once per deferred selection; later data changes do not move the
			// camera.
			if (this.isFocusPending)
			{
				this.FocusSelection();
				this.isFocusPending = false;
			}
		}

		/// <summary>
		/// Centres the camera on the tile of the selected demand, read from the side (local or
		/// other) whose empire made it; a demand without a tile leaves the camera where it is.
		/// </summary>
		private void FocusSelection()
		{
			// A negative empire or demand index means nothing is selected, so the camera stays
			// put.
			if (this.Selection.EmpireIndex < 0 || this.Selection.DemandIndex < 0)
			{
				return;
			}

			DiplomaticCursorSnapshot.Data data = Snapshots.DiplomaticCursorSnapshot.PresentationData;
			// Example: if the selection's empire equals MyEmpireIndex, the local demand list is
			// read; any other empire index reads the other side's list.
			ArrayWithFrame<DiplomaticDemandInfo> demandInfo = (this.Selection.EmpireIndex == data.MyEmpireIndex) ? data.RelationDetails.LocalDemandInfo : data.RelationDetails.OtherDemandInfo;
			// A missing array or a demand index at or past its length leaves the camera unchanged.
			if (demandInfo == null || demandInfo.Data == null || this.Selection.DemandIndex >= demandInfo.Data.Length)
			{
				return;
			}

			// A negative tile index from the helper means the demand has no tile.
			int tileIndex = GameUtils.Diplomacy.FindDemandTileIndex(ref demandInfo.Data[this.Selection.DemandIndex]);
			if (tileIndex >= 0)
			{
				Presentation.PresentationCameraController.CenterCameraAt(tileIndex);
			}
		}
	}

	public partial class DiplomaticCursor_SelectedGrievance : BaseDiplomaticCursorWithEmpire
	{
		// FIELDS

		public DiplomaticGrievanceSelection Selection = DiplomaticGrievanceSelection.None;
		/// <summary>
		/// Same deferred-focus flag as in the demand cursor, cleared once the camera has been
		/// centred.
		/// </summary>
		private bool isFocusPending = false;

		// PUBLIC INTERFACE

		public override void Activate(SimulationEntityGUID entityGuid)
		{
			base.Activate(entityGuid);
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged += DiplomaticCursorSnapshot_PresentationDataChanged;
		}

		public override void Deactivate()
		{
			base.Deactivate();
			this.UnselectGrievance();
			this.UnselectEmpire();
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged -= DiplomaticCursorSnapshot_PresentationDataChanged;
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDiplomaticCursor(this.SelectedEmpireIndex);
		}

		public void SelectGrievance(ref DiplomaticGrievanceSelection newSelection)
		{
			this.Selection = newSelection;
			// Same order as SelectDemand: the selection goes to the snapshot first, and the focus
			// may then wait for the first refresh.
			Snapshots.DiplomaticCursorSnapshot.SelectGrievance(newSelection.EmpireIndex, newSelection.GrievanceIndex);
			if (Snapshots.DiplomaticCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				this.FocusSelection();
				this.isFocusPending = false;
			}
			else
			{
				this.isFocusPending = true;
			}
		}

		public void UnselectGrievance()
		{
			this.Selection = DiplomaticGrievanceSelection.None;
			Snapshots.DiplomaticCursorSnapshot.SelectGrievance(-1, -1);
		}

		// PRIVATE

		private void DiplomaticCursorSnapshot_PresentationDataChanged()
		{
			if (this.isFocusPending)
			{
				this.FocusSelection();
				this.isFocusPending = false;
			}
		}

		/// <summary>
		/// Centres the camera on the tile of the selected grievance, read from the side (local or
		/// other) whose empire holds it; a grievance without a tile leaves the camera where it is.
		/// </summary>
		private void FocusSelection()
		{
			if (this.Selection.EmpireIndex < 0 || this.Selection.GrievanceIndex < 0)
			{
				return;
			}

			DiplomaticCursorSnapshot.Data data = Snapshots.DiplomaticCursorSnapshot.PresentationData;
			ArrayWithFrame<DiplomaticGrievanceInfo> grievanceInfo = (this.Selection.EmpireIndex == data.MyEmpireIndex) ? data.RelationDetails.LocalGrievanceInfo : data.RelationDetails.OtherGrievanceInfo;
			if (grievanceInfo == null || grievanceInfo.Data == null || this.Selection.GrievanceIndex >= grievanceInfo.Data.Length)
			{
				return;
			}

			// Unlike demands, the grievance tile is read directly from its info. A negative value
			// leaves the camera where it is.
			int tileIndex = grievanceInfo.Data[this.Selection.GrievanceIndex].TileIndex;
			if (tileIndex >= 0)
			{
				Presentation.PresentationCameraController.CenterCameraAt(tileIndex);
			}
		}
	}

	public class DiplomaticCursor_SelectedExtractor : BaseDiplomaticCursorWithEmpire
	{
		// FIELDS

		public ResourceExtractorSelection Selection = ResourceExtractorSelection.None;

		// PUBLIC INTERFACE

		public override void Activate(SimulationEntityGUID otherEmpireGUID)
		{
			base.Activate(otherEmpireGUID);
			// Listens to DiplomaticSnapshot, not DiplomaticCursorSnapshot, because that is where
			// trade availability can change.
			Snapshots.DiplomaticSnapshot.PresentationDataChanged += DiplomaticSnapshot_PresentationDataChanged;
		}

		public override void Deactivate()
		{
			// The handler is detached before the selection is cleared, so a late change event
			// cannot call Back during deactivation.
			Snapshots.DiplomaticSnapshot.PresentationDataChanged -= DiplomaticSnapshot_PresentationDataChanged;
			this.UnselectedExtractor();
			base.Deactivate();
		}

		public override void Back()
		{
			// Back returns to the trade cursor for the selected empire.
			Presentation.PresentationCursorController.ChangeToDiplomaticTradeCursor(this.SelectedEmpireIndex);
		}

		public void SelectAvailableTradeRoad(ref AvailableTradeRoadInfo availableTradeRoadInfo)
		{
			this.Selection.ExtractorGuid = availableTradeRoadInfo.ExtractorGuid;
			this.Selection.TileIndex = availableTradeRoadInfo.TileIndex;
			this.Selection.ResourceDepositIndex = availableTradeRoadInfo.DepositIndex;
			// Copies the direction from the available road and passes it on to the snapshot,
			// whereas SelectExtractor always sets it to false.
			this.Selection.IsForward = availableTradeRoadInfo.IsForward;
			Snapshots.DiplomaticCursorSnapshot.SelectExtractor(availableTradeRoadInfo.ExtractorGuid, availableTradeRoadInfo.IsForward);
		}

		public void SelectExtractor(SimulationEntityGUID extractorGuid)
		{
			// The extractor's GUID is looked up among the local empire's districts, and its info
			// is read by reference straight from the snapshot array.
			int districtIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.GetDistrictIndex(extractorGuid);
			ref DistrictInfo extractorInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.DistrictInfo.Data[districtIndex];

			// Find the available trade route corresponding to this extractor.
			int availableTradeRouteIndex = Snapshots.TradeAvailableSnapshot.PresentationData.GetAvailableTradeIndexAt(extractorInfo.TileIndex);
			// The deposit index comes from the available trade route at the extractor's tile.
			AvailableTradeRoadInfo availableTradeRoadInfo = Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableTradeRoad[availableTradeRouteIndex];

			this.Selection.ExtractorGuid = extractorGuid;
			this.Selection.TileIndex = extractorInfo.TileIndex;
			this.Selection.ResourceDepositIndex = availableTradeRoadInfo.DepositIndex;
			this.Selection.IsForward = false;
			Snapshots.DiplomaticCursorSnapshot.SelectExtractor(extractorGuid);

			// Centres on the extractor's tile, passing the fixed offset vector to the camera.
			Presentation.PresentationCameraController.CenterCameraAt(extractorInfo.TileIndex, new Vector2(.5f, .45f));
		}

		public void UnselectedExtractor()
		{
			Snapshots.DiplomaticCursorSnapshot.SelectExtractor(SimulationEntityGUID.Zero);
			// The snapshot selection is cleared first, then the local selection is reset to None.
			this.Selection = ResourceExtractorSelection.None;
		}

		// PRIVATE

		private void DiplomaticSnapshot_PresentationDataChanged()
		{
			// Called on every diplomacy data change. When
			// GameUtils.Diplomacy.CanMajorEmpireTradeWith is false for the selected empire, the
			// cursor goes back to the trade cursor.
			if (!GameUtils.Diplomacy.CanMajorEmpireTradeWith(this.SelectedEmpireIndex))
			{
				this.Back();
			}
		}
	}
}
