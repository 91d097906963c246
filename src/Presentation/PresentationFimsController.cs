/*
 * Builds a per-tile yield overlay for the local empire and hands it to the FxComponentFIMS
 * renderer as packed integers. DoStart sizes three per-tile arrays from the local empire tile
 * count, waits for the renderer, and subscribes to the controller snapshot. Each snapshot change
 * sums every tile's yields into fimsPerTile. CopyToEncodedFims then packs those yields into four
 * uints per tile, according to which display modes are set in fimsStatus. The Start/Stop methods
 * set or clear one mode bit, attach or detach a cursor snapshot handler, fade the renderer in or
 * out, and rebuild the encoded array by clearing it and then copying.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Fx;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// The three per-tile arrays share one index space, the tile index of the local empire's
	/// TileInfo array, so they must keep the same length.
	/// </summary>
	public class PresentationFimsController : PresentationController
	{
		/// <summary>
		/// Bits combine: All is the global toggle, and the other bits are context modes layered on
		/// top of it. The renderer is faded out only when a Stop call leaves the value at None.
		/// </summary>
		[Flags]
		public enum FimsRendererStatus
		{
			/// <summary>
			/// Reaching None after clearing a bit is the condition the Stop methods test before
			/// fading the renderer out.
			/// </summary>
			None = 0x0,
			All = 0x1,
			Settlement = 0x2,
			DistrictPlacement = 0x4,
			EndScreen = 0x8,
			Camp = 0x10,
			EmpireWideConstruction = 0x20
		}

		/// <summary>
		/// Sent to the renderer to wipe district placement feedback; its 50 entries are left at
		/// their default struct value.
		/// </summary>
		public static readonly FxComponentFIMS.DistrictPlacementContent[] DistrictPlacementClearedContent = new FxComponentFIMS.DistrictPlacementContent[50];

		private static readonly string ReportingTooHighValueFormat = "{0} output ({1}) in tile ({2}) is too high. Max value is ({3}). Only the first event of this kind will trigger this message.";

		private static readonly string ReportingNegativeValueFormat = "{0} output ({1}) in tile ({2}) should be greater than 0. Only the first event of this kind will trigger this message.";

		/// <summary>
		/// Displayed values are clamped to the range [MinFIMSIValue, MaxFIMSIValue] before packing,
		/// so the encoded fields never receive a negative or oversize value.
		/// </summary>
		private static readonly int MinFIMSIValue = 0;

		private static readonly int MaxFIMSIValue = FxComponentFIMS.MaxEncodedFimsValue;

		/// <summary>
		/// Type indices packed next to each value: Food and Industry share word 1, Money and
		/// Science word 2, PublicOrder and Influence word 3, and Faith alone takes word 4.
		/// </summary>
		private static readonly int FoodIndex = 0;

		private static readonly int IndustryIndex = 1;

		private static readonly int InfluenceIndex = 4;

		private static readonly int MoneyIndex = 2;

		private static readonly int PublicOrderIndex = 5;

		private static readonly int ScienceIndex = 3;

		private static readonly int FaithIndex = 6;

		/// <summary>
		/// Added to every clamped value before it is shifted into place, so a value of 0 is stored
		/// as this delta rather than as 0.
		/// </summary>
		private static readonly int EncodedFIMSIValueDelta = FxComponentFIMS.EncodedFIMSIValueDelta;

		/// <summary>
		/// The Offset2 pair places the first resource of a word, and the Offset1 pair places the
		/// second.
		/// </summary>
		private static readonly int EncodedFIMSIValueOffset1 = FxComponentFIMS.EncodedFIMSIValueOffset1;

		private static readonly int EncodedFIMSITypeOffset1 = FxComponentFIMS.EncodedFIMSITypeOffset1;

		private static readonly int EncodedFIMSIValueOffset2 = FxComponentFIMS.EncodedFIMSIValueOffset2;

		private static readonly int EncodedFIMSITypeOffset2 = FxComponentFIMS.EncodedFIMSITypeOffset2;

		private static readonly FxComponentFIMS.FIMSIContent FIMSINone = FxComponentFIMS.FIMSIContent.None;

		/// <summary>
		/// Summed yield per tile, rebuilt completely on each controller snapshot change; tiles
		/// holding an active district are overwritten with that district's own gain.
		/// </summary>
		private FimsInfo[] fimsPerTile;

		/// <summary>
		/// Selects which resources a district tile shows in Settlement mode. It is reset to None
		/// for every tile on each rebuild, so non-district tiles show zeros there.
		/// </summary>
		private FIMSFlags[] districtFimsMaskPerTile;

		private FxComponentFIMS fimsRenderer;

		/// <summary>
		/// Packed content handed to the renderer. It is reset to FIMSINone before each rebuild, so
		/// any tile the rebuild skips shows nothing.
		/// </summary>
		private FxComponentFIMS.FIMSIContent[] encodedRenderFims;

		/// <summary>
		/// Records the last opacity target requested, not whether a fade has finished.
		/// </summary>
		private bool isFimsRendererVisible;

		private FimsRendererStatus fimsStatus;

		private bool hasReportedAFoodValueIssueOnce;

		private bool hasReportedAIndustryValueIssueOnce;

		private bool hasReportedAMoneyValueIssueOnce;

		private bool hasReportedAScienceValueIssueOnce;

		/// <summary>
		/// Set when placement feedback has been pushed or placement mode stops. CopyToEncodedFims
		/// then sends DistrictPlacementClearedContent once, when neither DistrictPlacement nor Camp
		/// is active.
		/// </summary>
		private bool districtFIMSIToClear;

		private IGameplaySettingsService gameplaySettingsService;

		public bool IsFimsRendererVisible => isFimsRendererVisible;

		public override IEnumerator DoStart()
		{
			OnPresentationControllerStarting();
			// The local empire tile count sizes all three per-tile arrays, so indices from
			// TileInfo and DistrictInfo can be used directly.
			int tileCount = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Length;
			fimsPerTile = new FimsInfo[tileCount];
			districtFimsMaskPerTile = new FIMSFlags[tileCount];
			encodedRenderFims = new FxComponentFIMS.FIMSIContent[tileCount];
			// Starts every entry as FIMSINone instead of the struct default.
			ClearEncodedFims();
			fimsRenderer = GetComponentInChildren<FxComponentFIMS>();
			if (fimsRenderer == null)
			{
				Diagnostics.LogWarning("Fims Renderer not found.");
			}
			// Polls once per frame until the renderer reports its dependencies resolved and
			// loaded, logging at 10, 20, 30… frames waited.
			int waitedFrameCount = 0;
			while (!fimsRenderer.DependenciesResolved() || !fimsRenderer.Loaded)
			{
				if (++waitedFrameCount % 10 == 0)
				{
					Diagnostics.Log(string.Format("Unable to resolve {0} dependencies or load {1} for {2} frames", GetType(), "fimsRenderer", waitedFrameCount));
				}
				yield return null;
			}
			// The snapshot is started before the handler is attached, and DoShutdown undoes both
			// in reverse order.
			Snapshots.PresentationFimsControllerSnapshot.Start();
			Snapshots.PresentationFimsControllerSnapshot.PresentationDataChanged += FimsControllerSnapshot_PresentationDataChanged;
			gameplaySettingsService = Services.GetService<IGameplaySettingsService>();
			// The saved gameplay setting decides whether the overlay is on from the start.
			if (gameplaySettingsService.ActivateFims)
			{
				fimsStatus |= FimsRendererStatus.All;
				StartFimsRenderer();
			}
			Debug.Log("Presentation fims started");
			// The controller is published only after setup, so other code reaching it through
			// Presentation sees initialised arrays.
			Presentation.PresentationFimsController = this;
			OnPresentationControllerStarted();
		}

		public override IEnumerator DoShutdown()
		{
			// Unpublished first, so no caller reaches the controller while its renderer reference
			// is being dropped.
			Presentation.PresentationFimsController = null;
			OnPresentationControllerShutdown();
			fimsRenderer = null;
			Snapshots.PresentationFimsControllerSnapshot.PresentationDataChanged -= FimsControllerSnapshot_PresentationDataChanged;
			Snapshots.PresentationFimsControllerSnapshot.Stop();
			yield break;
		}

		/// <summary>
		/// Replaces the whole status with EndScreen, dropping every other mode. While that bit is
		/// set, CopyToEncodedFims returns before touching the renderer.
		/// </summary>
		public void StartEndScreen()
		{
			fimsStatus = FimsRendererStatus.EndScreen;
			ClearEncodedFims();
			StopFimsRenderer();
		}

		/// <summary>
		/// Persists the toggle to the gameplay settings. When the toggle is off and another mode
		/// remains, the array is cleared so the remaining modes rebuild from blank. The rebuild at
		/// the end runs in every branch.
		/// </summary>
		public void SetOverrallFIMS(bool toggle)
		{
			gameplaySettingsService.ActivateFims = toggle;
			if (toggle)
			{
				fimsStatus |= FimsRendererStatus.All;
				if (!isFimsRendererVisible)
				{
					StartFimsRenderer();
				}
			}
			else
			{
				fimsStatus &= ~FimsRendererStatus.All;
				if (fimsStatus == FimsRendererStatus.None && isFimsRendererVisible)
				{
					StopFimsRenderer();
				}
				else
				{
					ClearEncodedFims();
				}
			}
			CopyToEncodedFims();
		}

		/// <summary>
		/// Each call adds another handler to the settlement cursor event, so calls must be paired
		/// with StopSettlemenFIMS. The rebuild happens now only if the cursor already targets this
		/// settlement; otherwise the change event triggers it later.
		/// </summary>
		public void StartSettlementFIMS(SimulationEntityGUID settlementGuid)
		{
			fimsStatus |= FimsRendererStatus.Settlement;
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged += SettlementCursorSnapshot_PresentationDataChanged;
			if (!isFimsRendererVisible)
			{
				StartFimsRenderer();
			}
			if (Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID == settlementGuid)
			{
				ClearEncodedFims();
				CopyToEncodedFims();
			}
		}

		/// <summary>
		/// With no mode left, the renderer only fades and the encoded content is left as is;
		/// otherwise the remaining modes are redrawn.
		/// </summary>
		public void StopSettlemenFIMS()
		{
			fimsStatus &= ~FimsRendererStatus.Settlement;
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged -= SettlementCursorSnapshot_PresentationDataChanged;
			if (fimsStatus == FimsRendererStatus.None && isFimsRendererVisible)
			{
				StopFimsRenderer();
			}
			else
			{
				ClearEncodedFims();
				CopyToEncodedFims();
			}
		}

		/// <summary>
		/// Resets the clear request so the cleared feedback is not sent while placement is in
		/// progress.
		/// </summary>
		public void StartDistrictPlacementFims(SimulationEntityGUID settlementGuid)
		{
			fimsStatus |= FimsRendererStatus.DistrictPlacement;
			districtFIMSIToClear = false;
			Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged += DistrictPlacementCursorSnapshot_PresentationDataChanged;
			if (!isFimsRendererVisible)
			{
				StartFimsRenderer();
			}
			if (Snapshots.DistrictPlacementCursorSnapshot.PresentationData.EntityGUID == settlementGuid)
			{
				ClearEncodedFims();
				CopyToEncodedFims();
			}
		}

		/// <summary>
		/// Requests that the next rebuild without DistrictPlacement or Camp sends the cleared
		/// feedback array to the renderer.
		/// </summary>
		public void StopDistrictPlacementFIMS()
		{
			fimsStatus &= ~FimsRendererStatus.DistrictPlacement;
			districtFIMSIToClear = true;
			Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged -= DistrictPlacementCursorSnapshot_PresentationDataChanged;
			if (fimsStatus == FimsRendererStatus.None && isFimsRendererVisible)
			{
				StopFimsRenderer();
			}
			else
			{
				ClearEncodedFims();
				CopyToEncodedFims();
			}
		}

		/// <summary>
		/// No snapshot is subscribed here; Camp mode reads the cursor controller's highlighted
		/// position, so the caller must call UpdateCampFIMS when the hover changes.
		/// </summary>
		public void StartCampFIMS()
		{
			fimsStatus |= FimsRendererStatus.Camp;
			if (!isFimsRendererVisible)
			{
				StartFimsRenderer();
			}
			ClearEncodedFims();
			CopyToEncodedFims();
		}

		public void StopCampFIMS()
		{
			fimsStatus &= ~FimsRendererStatus.Camp;
			if (fimsStatus == FimsRendererStatus.None && isFimsRendererVisible)
			{
				StopFimsRenderer();
				return;
			}
			ClearEncodedFims();
			CopyToEncodedFims();
		}

		public void UpdateCampFIMS()
		{
			ClearEncodedFims();
			CopyToEncodedFims();
		}

		/// <summary>
		/// Unlike the settlement and placement modes, this rebuilds immediately without checking
		/// which entity the cursor snapshot refers to.
		/// </summary>
		public void StartEmpireWideConstructionFIMS()
		{
			fimsStatus |= FimsRendererStatus.EmpireWideConstruction;
			Snapshots.EmpireWideConstructionPlacementCursorSnapshot.PresentationDataChanged += EmpireWideConstructionCursorSnapshot_PresentationDataChanged;
			if (!isFimsRendererVisible)
			{
				StartFimsRenderer();
			}
			ClearEncodedFims();
			CopyToEncodedFims();
		}

		public void StopEmpireWideConstructionFIMS()
		{
			fimsStatus &= ~FimsRendererStatus.EmpireWideConstruction;
			Snapshots.EmpireWideConstructionPlacementCursorSnapshot.PresentationDataChanged -= EmpireWideConstructionCursorSnapshot_PresentationDataChanged;
			if (fimsStatus == FimsRendererStatus.None && isFimsRendererVisible)
			{
				StopFimsRenderer();
			}
			else
			{
				ClearEncodedFims();
				CopyToEncodedFims();
			}
		}

		/// <summary>
		/// Forwards the feedback straight to the renderer and marks it for clearing once placement
		/// and camp modes are both off.
		/// </summary>
		public void UpdateFIMSIDistrictPlacementFeedback(FxComponentFIMS.DistrictPlacementContent[] districtPlacementContent)
		{
			fimsRenderer.SetDistrictPlacementContent(districtPlacementContent);
			districtFIMSIToClear = true;
		}

		/// <summary>
		/// Rebuilds each tile's yield as a sum. For example, a tile with terrain type 3 in
		/// territory 7, with a point of interest p and a river, gets RawGainPerTerrainType[3] +
		/// ExploitationGainPerTerritory[7] + TerrainGainPerTerritory[7][3] +
		/// RawGainPerPointOfInterest[p] + PointOfInterestGainPerTerritory[7][p] + RawGainForRiver.
		/// </summary>
		private void FimsControllerSnapshot_PresentationDataChanged()
		{
			PresentationFimsControllerSnapshot.Data presentationData = Snapshots.PresentationFimsControllerSnapshot.PresentationData;
			ArrayWithFrame<TileInfo> tileInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo;
			for (int i = 0; i < fimsPerTile.Length; i++)
			{
				ref FimsInfo tileFims = ref fimsPerTile[i];
				TileInfo currentTileInfo = tileInfo[i];
				byte terrainType = currentTileInfo.TerrainType;
				short territoryIndex = (short)currentTileInfo.TerritoryIndex;
				// Assigning the terrain gain overwrites the previous pass's total, so the later
				// Add calls accumulate onto a fresh value.
				tileFims = presentationData.RawGainPerTerrainType[(uint)terrainType];
				tileFims.Add(ref presentationData.ExploitationGainPerTerritory[territoryIndex]);
				tileFims.Add(ref presentationData.TerrainGainPerTerritory[territoryIndex][terrainType]);
				if (currentTileInfo.HasPOI())
				{
					short pointOfInterest = (short)currentTileInfo.PointOfInterest;
					tileFims.Add(ref presentationData.RawGainPerPointOfInterest[pointOfInterest]);
					tileFims.Add(ref presentationData.PointOfInterestGainPerTerritory[territoryIndex][pointOfInterest]);
				}
				if (currentTileInfo.HasRiver())
				{
					tileFims.Add(ref presentationData.RawGainForRiver);
				}
				districtFimsMaskPerTile[i] = FIMSFlags.None;
			}
			DistrictInfo[] districtInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.DistrictInfo;
			// The district pass runs only when both arrays have the same length, because j indexes
			// DistrictInfo and RawGainPerDistrict alike.
			if (districtInfo != null && districtInfo.Length == presentationData.RawGainPerDistrict.Length)
			{
				for (int j = 0; j < presentationData.RawGainPerDistrict.Length; j++)
				{
					ref DistrictInfo district = ref districtInfo[j];
					// A negative pool index marks a district slot that is not in use; its tile
					// keeps the summed terrain yield.
					if (district.PoolAllocationIndex < 0)
					{
						continue;
					}
					// Exploitation districts show only the resources in their ExploitFIMS bits,
					// and any other district type shows all of them.
					if (district.DistrictType == DistrictTypes.Exploitation)
					{
						districtFimsMaskPerTile[district.TileIndex] = district.ExploitFIMS;
					}
					else
					{
						districtFimsMaskPerTile[district.TileIndex] = FIMSFlags.DisplayAll;
					}
					// The district's own gain replaces the summed tile yield outright instead of
					// adding to it.
					fimsPerTile[district.TileIndex] = presentationData.RawGainPerDistrict[j];
				}
			}
			ClearEncodedFims();
			CopyToEncodedFims();
		}

		private void CopyToEncodedFims()
		{
			if (fimsRenderer == null)
			{
				return;
			}
			// EndScreen suppresses all output, including the final push to the renderer.
			if ((fimsStatus & FimsRendererStatus.EndScreen) > FimsRendererStatus.None)
			{
				return;
			}
			// Global mode writes every tile whose yield is not empty. Empty tiles keep FIMSINone
			// from the clear that precedes every call.
			if ((fimsStatus & FimsRendererStatus.All) > FimsRendererStatus.None)
			{
				uint flags = 0u;
				// The flag is 1 whenever another mode bit is set alongside All. For example,
				// All|Settlement = 0x3 gives 1, while All alone = 0x1 gives 0. It is ORed into
				// word 4 by SetEncodedFims.
				if (fimsStatus != FimsRendererStatus.All)
				{
					flags = 1u;
				}
				int tileCount = fimsPerTile.Length;
				for (int i = 0; i < tileCount; i++)
				{
					ref FimsInfo fimsInfo = ref fimsPerTile[i];
					if (!fimsInfo.IsEmpty)
					{
						SetEncodedFims(i, ref fimsInfo, flags);
					}
				}
			}
			if ((fimsStatus & (FimsRendererStatus.DistrictPlacement | FimsRendererStatus.Camp)) == FimsRendererStatus.None && districtFIMSIToClear)
			{
				UpdateFIMSIDistrictPlacementFeedback(DistrictPlacementClearedContent);
				districtFIMSIToClear = false;
			}
			// The else-if chain draws at most one context mode, in this precedence: Settlement,
			// DistrictPlacement, Camp, EmpireWideConstruction.
			if ((fimsStatus & FimsRendererStatus.Settlement) > FimsRendererStatus.None)
			{
				DistrictInfo[] districtInfo = Snapshots.SettlementCursorSnapshot.PresentationData.DistrictInfo;
				if (districtInfo != null)
				{
					for (int j = 0; j < districtInfo.Length; j++)
					{
						// Only the cursor settlement's district tiles are written, and each
						// district tile's mask zeroes any resource it does not show.
						int tileIndex = districtInfo[j].TileIndex;
						ref FimsInfo tileFims = ref fimsPerTile[tileIndex];
						FIMSFlags districtFimsMask = districtFimsMaskPerTile[tileIndex];
						int foodValue = 0;
						if ((districtFimsMask & FIMSFlags.Food) != FIMSFlags.None)
						{
							foodValue = FixedPoint.RoundToInt(FixedPoint.Clamp(tileFims.Food, (FixedPoint)MinFIMSIValue, (FixedPoint)MaxFIMSIValue));
						}
						int industryValue = 0;
						if ((districtFimsMask & FIMSFlags.Industry) != FIMSFlags.None)
						{
							industryValue = FixedPoint.RoundToInt(FixedPoint.Clamp(tileFims.Industry, (FixedPoint)MinFIMSIValue, (FixedPoint)MaxFIMSIValue));
						}
						int moneyValue = 0;
						if ((districtFimsMask & FIMSFlags.Money) != FIMSFlags.None)
						{
							moneyValue = FixedPoint.RoundToInt(FixedPoint.Clamp(tileFims.Money, (FixedPoint)MinFIMSIValue, (FixedPoint)MaxFIMSIValue));
						}
						int scienceValue = 0;
						if ((districtFimsMask & FIMSFlags.Science) != FIMSFlags.None)
						{
							scienceValue = FixedPoint.RoundToInt(FixedPoint.Clamp(tileFims.Science, (FixedPoint)MinFIMSIValue, (FixedPoint)MaxFIMSIValue));
						}
						int publicOrderValue = 0;
						if ((districtFimsMask & FIMSFlags.PublicOrder) != FIMSFlags.None)
						{
							publicOrderValue = FixedPoint.RoundToInt(FixedPoint.Clamp(tileFims.PublicOrder, (FixedPoint)MinFIMSIValue, (FixedPoint)MaxFIMSIValue));
						}
						int faithValue = 0;
						if ((districtFimsMask & FIMSFlags.Faith) != FIMSFlags.None)
						{
							faithValue = FixedPoint.RoundToInt(FixedPoint.Clamp(tileFims.Faith, (FixedPoint)MinFIMSIValue, (FixedPoint)MaxFIMSIValue));
						}
						int influenceValue = 0;
						if ((districtFimsMask & FIMSFlags.Influence) != FIMSFlags.None)
						{
							influenceValue = FixedPoint.RoundToInt(FixedPoint.Clamp(tileFims.Influence, (FixedPoint)MinFIMSIValue, (FixedPoint)MaxFIMSIValue));
						}
						// Packs two resources per word as type and value fields. For example, a
						// food value of 3 is stored as 3 + EncodedFIMSIValueDelta shifted by
						// EncodedFIMSIValueOffset2, next to type 0. Unlike SetEncodedFims, no flag
						// bit is added to word 4 here.
						encodedRenderFims[tileIndex].EncodedData1 = (uint)((FoodIndex << EncodedFIMSITypeOffset2) | (foodValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset2) | (IndustryIndex << EncodedFIMSITypeOffset1) | (industryValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset1));
						encodedRenderFims[tileIndex].EncodedData2 = (uint)((MoneyIndex << EncodedFIMSITypeOffset2) | (moneyValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset2) | (ScienceIndex << EncodedFIMSITypeOffset1) | (scienceValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset1));
						encodedRenderFims[tileIndex].EncodedData3 = (uint)((PublicOrderIndex << EncodedFIMSITypeOffset2) | (publicOrderValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset2) | (InfluenceIndex << EncodedFIMSITypeOffset1) | (influenceValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset1));
						encodedRenderFims[tileIndex].EncodedData4 = (uint)((FaithIndex << EncodedFIMSITypeOffset2) | (faithValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset2));
					}
				}
			}
			else if ((fimsStatus & FimsRendererStatus.DistrictPlacement) > FimsRendererStatus.None)
			{
				DistrictPlacementEvaluation placementEvaluation = Snapshots.DistrictPlacementCursorSnapshot.PresentationData.PlacementEvaluation;
				// Every valid placement tile except the one under the cursor is written with flag
				// 1.
				for (int k = 0; k < placementEvaluation.ValidTileCount; k++)
				{
					if (placementEvaluation.CurrentPositionIndex < 0 || placementEvaluation.CurrentPositionIndex != k)
					{
						uint placementFlags = 1u;
						int placementTileIndex = placementEvaluation.ValidTiles[k].TileIndex;
						ref FimsInfo placementFimsInfo = ref fimsPerTile[placementTileIndex];
						SetEncodedFims(placementTileIndex, ref placementFimsInfo, placementFlags);
					}
				}
				// The tile under the cursor, and each tile it would exploit, is blanked so none of
				// them shows the overlay, even if global mode wrote them above.
				int cursorPositionIndex = placementEvaluation?.CurrentPositionIndex ?? (-1);
				if (cursorPositionIndex >= 0 && cursorPositionIndex < placementEvaluation.ValidTileCount)
				{
					DistrictPlacementEvaluation.ValidTile validTile = placementEvaluation.ValidTiles[cursorPositionIndex];
					encodedRenderFims[validTile.TileIndex] = FIMSINone;
					for (int l = 0; l < validTile.ExploitationTileCount; l++)
					{
						DistrictPlacementEvaluation.ExploitationTile exploitationTile = validTile.ExploitationTiles[l];
						encodedRenderFims[exploitationTile.TileIndex] = FIMSINone;
					}
				}
			}
			else if ((fimsStatus & FimsRendererStatus.Camp) > FimsRendererStatus.None)
			{
				// Camp mode only removes content: it blanks the hovered tile when that tile's
				// territory is unclaimed.
				WorldPosition currentHighlightedPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition;
				if (currentHighlightedPosition.IsWorldPositionValid())
				{
					GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
					int hoveredTileIndex = currentHighlightedPosition.ToTileIndex();
					TileInfo tileInfo = presentationData.LocalEmpireInfo.TileInfo[hoveredTileIndex];
					if (!presentationData.TerritoryInfo.Data[tileInfo.TerritoryIndex].Claimed)
					{
						encodedRenderFims[hoveredTileIndex] = FIMSINone;
						// Checks the six hex directions and also blanks each valid neighbour in
						// the same territory as the hovered tile.
						for (int m = 0; m < 6; m++)
						{
							WorldPosition neighbour = currentHighlightedPosition.GetNeighbour((Cyrotor.Hexagon.Direction)m);
							if (neighbour.IsWorldPositionValid())
							{
								int neighbourTileIndex = neighbour.ToTileIndex();
								ref TileInfo neighbourTileInfo = ref presentationData.LocalEmpireInfo.TileInfo.Data[neighbourTileIndex];
								if (tileInfo.TerritoryIndex == neighbourTileInfo.TerritoryIndex)
								{
									encodedRenderFims[neighbourTileIndex] = FIMSINone;
								}
							}
						}
					}
				}
			}
			else if ((fimsStatus & FimsRendererStatus.EmpireWideConstruction) > FimsRendererStatus.None)
			{
				// This mode writes like placement mode, but the cursor tile is only skipped, not
				// blanked, so global-mode content written there stays visible.
				DistrictPlacementEvaluation empireWidePlacementEvaluation = Snapshots.EmpireWideConstructionPlacementCursorSnapshot.PresentationData.PlacementEvaluation;
				for (int n = 0; n < empireWidePlacementEvaluation.ValidTileCount; n++)
				{
					if (empireWidePlacementEvaluation.CurrentPositionIndex < 0 || empireWidePlacementEvaluation.CurrentPositionIndex != n)
					{
						uint empireWideFlags = 1u;
						int empireWideTileIndex = empireWidePlacementEvaluation.ValidTiles[n].TileIndex;
						ref FimsInfo empireWideFimsInfo = ref fimsPerTile[empireWideTileIndex];
						SetEncodedFims(empireWideTileIndex, ref empireWideFimsInfo, empireWideFlags);
					}
				}
			}
			// Reached by every call that passes the early returns, so the renderer always receives
			// the full array.
			fimsRenderer.SetTileEncodedContent(encodedRenderFims);
		}

		private void ClearEncodedFims()
		{
			for (int i = 0; i < encodedRenderFims.Length; i++)
			{
				encodedRenderFims[i] = FIMSINone;
			}
		}

		/// <summary>
		/// Only the opacity target changes, so the fade is handled by the renderer and the bool
		/// records the target.
		/// </summary>
		private void StartFimsRenderer()
		{
			fimsRenderer.SetOpacity(1f, 5f);
			isFimsRendererVisible = true;
		}

		private void StopFimsRenderer()
		{
			fimsRenderer.SetOpacity(0f, 5f);
			isFimsRendererVisible = false;
		}

		private void DistrictPlacementCursorSnapshot_PresentationDataChanged()
		{
			ClearEncodedFims();
			CopyToEncodedFims();
		}

		private void SettlementCursorSnapshot_PresentationDataChanged()
		{
			ClearEncodedFims();
			CopyToEncodedFims();
		}

		private void EmpireWideConstructionCursorSnapshot_PresentationDataChanged()
		{
			ClearEncodedFims();
			CopyToEncodedFims();
		}

		/// <summary>
		/// Clamps four rounded values to [0, MaxEncodedFimsValue], applying the upper bound before
		/// the lower. For example, -2 becomes 0, and a value above the maximum becomes the maximum.
		/// </summary>
		private void CheckAndFixRawInput(int tileIndex, ref int roundedFood, ref int roundedIndustry, ref int roundedMoney, ref int roundedScience)
		{
			roundedFood = ((roundedFood < FxComponentFIMS.MaxEncodedFimsValue) ? roundedFood : FxComponentFIMS.MaxEncodedFimsValue);
			roundedFood = ((roundedFood < 0) ? 0 : roundedFood);
			roundedIndustry = ((roundedIndustry < FxComponentFIMS.MaxEncodedFimsValue) ? roundedIndustry : FxComponentFIMS.MaxEncodedFimsValue);
			roundedIndustry = ((roundedIndustry < 0) ? 0 : roundedIndustry);
			roundedMoney = ((roundedMoney < FxComponentFIMS.MaxEncodedFimsValue) ? roundedMoney : FxComponentFIMS.MaxEncodedFimsValue);
			roundedMoney = ((roundedMoney < 0) ? 0 : roundedMoney);
			roundedScience = ((roundedScience < FxComponentFIMS.MaxEncodedFimsValue) ? roundedScience : FxComponentFIMS.MaxEncodedFimsValue);
			roundedScience = ((roundedScience < 0) ? 0 : roundedScience);
		}

		/// <summary>
		/// Rounds each yield to an int and clamps it to [0, MaxFIMSIValue], so a negative rounded
		/// value becomes 0 and an oversize one becomes MaxFIMSIValue. It then packs the values into
		/// the four words and ORs flags into word 4 only.
		/// </summary>
		private void SetEncodedFims(int tileIndex, ref FimsInfo fimsInfo, uint flags)
		{
			int foodValue = FixedPoint.RoundToInt(fimsInfo.Food);
			foodValue = ((foodValue < MaxFIMSIValue) ? foodValue : MaxFIMSIValue);
			foodValue = ((foodValue < 0) ? 0 : foodValue);
			int industryValue = FixedPoint.RoundToInt(fimsInfo.Industry);
			industryValue = ((industryValue < MaxFIMSIValue) ? industryValue : MaxFIMSIValue);
			industryValue = ((industryValue < 0) ? 0 : industryValue);
			int moneyValue = FixedPoint.RoundToInt(fimsInfo.Money);
			moneyValue = ((moneyValue < MaxFIMSIValue) ? moneyValue : MaxFIMSIValue);
			moneyValue = ((moneyValue < 0) ? 0 : moneyValue);
			int scienceValue = FixedPoint.RoundToInt(fimsInfo.Science);
			scienceValue = ((scienceValue < MaxFIMSIValue) ? scienceValue : MaxFIMSIValue);
			scienceValue = ((scienceValue < 0) ? 0 : scienceValue);
			int publicOrderValue = FixedPoint.RoundToInt(fimsInfo.PublicOrder);
			publicOrderValue = ((publicOrderValue < MaxFIMSIValue) ? publicOrderValue : MaxFIMSIValue);
			publicOrderValue = ((publicOrderValue < 0) ? 0 : publicOrderValue);
			int influenceValue = FixedPoint.RoundToInt(fimsInfo.Influence);
			influenceValue = ((influenceValue < MaxFIMSIValue) ? influenceValue : MaxFIMSIValue);
			influenceValue = ((influenceValue < 0) ? 0 : influenceValue);
			int faithValue = FixedPoint.RoundToInt(fimsInfo.Faith);
			faithValue = ((faithValue < MaxFIMSIValue) ? faithValue : MaxFIMSIValue);
			faithValue = ((faithValue < 0) ? 0 : faithValue);
			encodedRenderFims[tileIndex].EncodedData1 = (uint)((FoodIndex << EncodedFIMSITypeOffset2) | (foodValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset2) | (IndustryIndex << EncodedFIMSITypeOffset1) | (industryValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset1));
			encodedRenderFims[tileIndex].EncodedData2 = (uint)((MoneyIndex << EncodedFIMSITypeOffset2) | (moneyValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset2) | (ScienceIndex << EncodedFIMSITypeOffset1) | (scienceValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset1));
			encodedRenderFims[tileIndex].EncodedData3 = (uint)((PublicOrderIndex << EncodedFIMSITypeOffset2) | (publicOrderValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset2) | (InfluenceIndex << EncodedFIMSITypeOffset1) | (influenceValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset1));
			encodedRenderFims[tileIndex].EncodedData4 = ((uint)((FaithIndex << EncodedFIMSITypeOffset2) | (faithValue + EncodedFIMSIValueDelta << EncodedFIMSIValueOffset2)) | flags);
		}
	}
}
