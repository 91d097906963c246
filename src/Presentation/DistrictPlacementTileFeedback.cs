/*
 * Tracks highlight feedbacks on the tiles offered for placing a district and, for the one selected
 * tile, the direction arrows and per-resource gain amounts shown around it. UpdateWith runs on
 * each refresh. It matches the incoming valid tiles against the tiles already highlighted, and
 * starts, restyles or stops tile feedbacks through the presentation tile feedback controller. It
 * then draws synergy arrows for the selected tile and fills the content buffer through
 * FillFimsFeedbackToDisplay. The buffer is stamped by UpdateStartTime and pushed to the FIMS
 * controller only when the selected tile changes. Clear stops the whole feedback group by name and
 * resets the bookkeeping so the next UpdateWith starts from nothing.
 */
using System;

using Cyrotor;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain.Fx;

using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class DistrictPlacementTileFeedback
    {
        /// <summary>
        /// Pairs a current and a previous resource amount with an icon for one resource.
        /// </summary>
        private struct FimsToDisplay
        {
            public FixedPoint Value;

            public FixedPoint PreviousValue;

            public PresentationEntityLevelBuildEnums.IconTileFeedback Icon;
        }
        /// <summary>
        /// Per-highlighted-tile state: the running feedback id (-1 when none was started) and the
        /// Selected and Recommanded flags next to their Last copies, so UpdateWith restarts a
        /// feedback only when one of the two flags changed since the previous refresh.
        /// </summary>
        private struct TileFeedback
        {
            public Int32 FeedbackId;

            public Boolean LastSelected;

            public Boolean LastRecommanded;

            public Boolean Selected;

            public Boolean Recommanded;
        }
        /// <summary>
        /// Feedback ids kept for the selected tile, with one array slot per hex direction (six
        /// slots). TileIndex is the map tile, and ValidTileIndex is its position in the validTiles
        /// array passed to UpdateWith. Both are -1 when nothing is selected.
        /// </summary>
        public struct SelectedTileFeedback
        {
            /// <summary>
            /// A struct copy copies only array references, so every field assigned from Default
            /// shares these same arrays.
            /// </summary>
            public static DistrictPlacementTileFeedback.SelectedTileFeedback Default;

            public Int32 TileIndex;

            public Int32 ValidTileIndex;

            public Int32[] ArrowFeedbackIdByDirection;

            public Int32[] EdgeFeedbackIdByDirection;

            public Int32[] NumberOfFimsFeedbacksByDirection;
            public Int32[] FimsSoloFeedbackIdByDirection;
            public Int32[] FimsAFeedbackIdByDirection;
            public Int32[] FimsBFeedbackIdByDirection;
            public Int32[] FimsCFeedbackIdByDirection;
            public Int32[] FimsDFeedbackIdByDirection;
            public Int32[] FimsEFeedbackIdByDirection;
            public Int32[] FimsFFeedbackIdByDirection;
            public Int32[] FimsGFeedbackIdByDirection;

            /// <summary>
            /// Runs once before Default is first used. The arrays of six match the six directions
            /// that UpdateWith loops over, and both indices start at -1, meaning no selection.
            /// </summary>
            static SelectedTileFeedback()
            {
                Default = new DistrictPlacementTileFeedback.SelectedTileFeedback()
                {
                    TileIndex = -1,
                    ValidTileIndex = -1,
                    ArrowFeedbackIdByDirection = new Int32[6],
                    EdgeFeedbackIdByDirection = new Int32[6],
                    NumberOfFimsFeedbacksByDirection = new Int32[6],
                    FimsSoloFeedbackIdByDirection = new Int32[6],
                    FimsAFeedbackIdByDirection = new Int32[6],
                    FimsBFeedbackIdByDirection = new Int32[6],
                    FimsCFeedbackIdByDirection = new Int32[6],
                    FimsDFeedbackIdByDirection = new Int32[6],
                    FimsEFeedbackIdByDirection = new Int32[6],
                    FimsFFeedbackIdByDirection = new Int32[6],
                    FimsGFeedbackIdByDirection = new Int32[6]
                };
            }
        }		

        /// <summary>
        /// Number of live entries at the front of tileFeedbacks, tileIndexPerTileFeedback and
        /// stillValidPerTileFeedback. The three arrays are indexed in parallel and are always
        /// resized together.
        /// </summary>
        private Int32 count;
        private StaticString feedbackGroupName;
        /// <summary>
        /// These size-5 initializers are replaced by the constructor's capacity-sized arrays.
        /// </summary>
        private TileFeedback[] tileFeedbacks = new TileFeedback[5];
        private Int32[] tileIndexPerTileFeedback = new Int32[5];
        /// <summary>
        /// Set during the current UpdateWith pass for each entry whose tile is still offered.
        /// Unmarked entries are stopped afterwards.
        /// </summary>
        private Boolean[] stillValidPerTileFeedback = new Boolean[5];
        private SelectedTileFeedback selectedTileFeedback = SelectedTileFeedback.Default;
        private FimsToDisplay[] workingFimsToDisplay = new FimsToDisplay[7];
        /// <summary>
        /// Slot 0 holds the selected tile's own gains and slot i + 1 the gains of exploitation tile
        /// i, so at most 49 exploitation tiles fit in 50 slots.
        /// </summary>
        private FxComponentFIMS.DistrictPlacementContent[] districtPlacementContent = new FxComponentFIMS.DistrictPlacementContent[50];

        /// <summary>
        /// Every slot starts with FeedbackId and tile index -1, so no slot looks like a running
        /// feedback or a real tile. UpdateWith later doubles the capacity when it is full.
        /// </summary>
        public DistrictPlacementTileFeedback(StaticString feedbackGroupName, Int32 capacity = 5)
        {
            this.feedbackGroupName = feedbackGroupName;			
            this.tileFeedbacks = new TileFeedback[capacity];
            this.tileIndexPerTileFeedback = new Int32[capacity];
            this.stillValidPerTileFeedback = new Boolean[capacity];
            for (Int32 i = count; i < capacity; i++)
            {
                this.tileFeedbacks[i].FeedbackId = -1;
                this.tileIndexPerTileFeedback[i] = -1;
                this.stillValidPerTileFeedback[i] = false;
            }
        }

       public FxComponentFIMS.DistrictPlacementContent[] DistrictPlacementContent => districtPlacementContent;

        /// <summary>
        /// Fills the buffer slot at feedbackIndex for one tile. Each of the seven resources that is
        /// non-zero now or before goes into its own fixed FeedbackN field, with both amounts
        /// clamped and rounded to int. count returns how many resources were written. Fields of
        /// resources that are zero both times are left untouched, which is why UpdateWith clears
        /// the buffer first. Example: previous Industry 1 and current Industry 2, everything else
        /// zero, gives only Feedback1 = {Next 2, Previous 1, index 1} and count 1.
        /// </summary>
        public void FillFimsFeedbackToDisplay(ref FimsInfo fimsInfo, ref FimsInfo previousFimsInfo, Int32 tileIndex, Int32 feedbackIndex, FxComponentFIMS.DistrictPlacementContent[] districtPlacementContent, out Int32 count)
        {
            FixedPoint resultMin = 0;
            // Negative amounts clamp to 0 and larger ones to MaxEncodedFimsValue before rounding,
            // so -3 is written as 0.
            FixedPoint resultMax = FxComponentFIMS.MaxEncodedFimsValue;
            count = 0;
            // Seven is the number of resource checks below, one per FeedbackN field.
            int maxFimsFeedbackCount = 7;
            // The tile index is stored even when no resource is written, so a slot can name a tile
            // whose amounts are all left at their previous contents.
            districtPlacementContent[feedbackIndex].TileIndex = (uint)tileIndex;
            FxComponentFIMS.DistrictPlacementFeedback feedback;


            if(previousFimsInfo.Food != 0 || fimsInfo.Food != 0)
            {
              feedback.NextAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(fimsInfo.Food, resultMin, resultMax));
              feedback.PreviousAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(previousFimsInfo.Food, resultMin, resultMax));
              feedback.IndexInEvolverMaterialInfo = 0;
              districtPlacementContent[feedbackIndex].Feedback0 = feedback;
              count += 1;
              if (count >= maxFimsFeedbackCount)
                   return;
            }
            if (previousFimsInfo.Industry != 0 || fimsInfo.Industry != 0)
            {
              feedback.NextAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(fimsInfo.Industry, resultMin, resultMax));
              feedback.PreviousAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(previousFimsInfo.Industry, resultMin, resultMax));
              feedback.IndexInEvolverMaterialInfo = 1;
              districtPlacementContent[feedbackIndex].Feedback1 = feedback;
              count += 1;
              if (count >= maxFimsFeedbackCount)
                   return;
            }
            if (previousFimsInfo.Money != 0 || fimsInfo.Money != 0)
            {
              feedback.NextAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(fimsInfo.Money, resultMin, resultMax));
              feedback.PreviousAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(previousFimsInfo.Money, resultMin, resultMax));
              feedback.IndexInEvolverMaterialInfo = 2;
              districtPlacementContent[feedbackIndex].Feedback2 = feedback;
              count += 1;
              if (count >= maxFimsFeedbackCount)
                   return;
            }
            if (previousFimsInfo.Science != 0 || fimsInfo.Science != 0)
            {
              feedback.NextAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(fimsInfo.Science, resultMin, resultMax));
              feedback.PreviousAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(previousFimsInfo.Science, resultMin, resultMax));
              feedback.IndexInEvolverMaterialInfo = 3;
              districtPlacementContent[feedbackIndex].Feedback3 = feedback;
              count += 1;
              if (count >= maxFimsFeedbackCount)
                   return;
            }
            if (previousFimsInfo.PublicOrder != 0 || fimsInfo.PublicOrder != 0)
            {
              feedback.NextAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(fimsInfo.PublicOrder, resultMin, resultMax));
              feedback.PreviousAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(previousFimsInfo.PublicOrder, resultMin, resultMax));
              // Public order is stored in Feedback4 but carries index 5, while Influence below is
              // stored in Feedback5 with index 4. The field order and the index order differ for
              // these two.
              feedback.IndexInEvolverMaterialInfo = 5;
              districtPlacementContent[feedbackIndex].Feedback4 = feedback;
              count += 1;
              if (count >= maxFimsFeedbackCount)
                   return;
            }
            if (previousFimsInfo.Influence != 0 || fimsInfo.Influence != 0)
            {
              feedback.NextAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(fimsInfo.Influence, resultMin, resultMax));
              feedback.PreviousAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(previousFimsInfo.Influence, resultMin, resultMax));
              feedback.IndexInEvolverMaterialInfo = 4;
              districtPlacementContent[feedbackIndex].Feedback5 = feedback;
              count += 1;
              if (count >= maxFimsFeedbackCount)
                   return;
            }
            if (previousFimsInfo.Faith != 0 || fimsInfo.Faith != 0)
            {
              feedback.NextAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(fimsInfo.Faith, resultMin, resultMax));
              feedback.PreviousAmount = FixedPoint.RoundToInt(FixedPoint.Clamp(previousFimsInfo.Faith, resultMin, resultMax));
              feedback.IndexInEvolverMaterialInfo = 6;
              districtPlacementContent[feedbackIndex].Feedback6 = feedback;
              count += 1;
              if (count >= maxFimsFeedbackCount)
                   return;
            }
            return;
        }

        /// <summary>
        /// Stamps every slot, including cleared unused ones, with the same start time. A null array
        /// is ignored.
        /// </summary>
        public void UpdateStartTime(FxComponentFIMS.DistrictPlacementContent[] districtPlacementContents, float startTime)
        {
            if (districtPlacementContents == null)
                return;
            for (int i = 0; i < districtPlacementContents.Length; i++)
                districtPlacementContents[i].StartTime = startTime;
        }

        /// <summary>
        /// Reconciles the tile feedbacks with validTiles[0..validTilesCount) and rebuilds the
        /// selected tile's display. selectedValidTileIndex is an index into validTiles, or negative
        /// for no selection. When onlyShowShowable is true, tiles not marked Showable are skipped
        /// and lose their highlight just like tiles that are no longer offered.
        /// </summary>
        public void UpdateWith(DistrictPlacementEvaluation.ValidTile[] validTiles, Int32 validTilesCount, Int32 selectedValidTileIndex, Boolean onlyShowShowable = false)
        {
            // Only live entries need their marks reset. The content buffer is cleared in full
            // because FillFimsFeedbackToDisplay writes only non-zero resources.
            Array.Clear(this.stillValidPerTileFeedback, 0, this.count);
            Array.Clear(this.districtPlacementContent, 0, this.districtPlacementContent.Length);

            // Converts the array position of the selection into a map tile index, which the loops
            // below compare against.
            Int32 selectedTileIndex = selectedValidTileIndex >= 0 ? validTiles[selectedValidTileIndex].TileIndex : -1;

            for (Int32 i = 0; i < validTilesCount; i++)
            {
                ref var validTile = ref validTiles[i];
                if(onlyShowShowable && !validTile.Showable)
                    continue;
                // Linear search among the live entries only, keyed by map tile index.
                Int32 tileFeedbackIndex = Array.IndexOf<Int32>(this.tileIndexPerTileFeedback, validTile.TileIndex, 0, this.count);
                if (tileFeedbackIndex < 0)
                {
                    // Full: grows all three parallel arrays by doubling (for example, 5 to 10) and
                    // marks the new slots empty.
                    if (this.count == this.tileFeedbacks.Length)
                    {
                        Int32 newCapacity = this.count * 2;
                        Array.Resize<TileFeedback>(ref this.tileFeedbacks, newCapacity);
                        Array.Resize<Int32>(ref this.tileIndexPerTileFeedback, newCapacity);
                        Array.Resize<Boolean>(ref this.stillValidPerTileFeedback, newCapacity);
                        for (Int32 j = this.count; j < newCapacity; j++)
                        {
                            this.tileFeedbacks[j].FeedbackId = -1;
                            this.tileIndexPerTileFeedback[j] = -1;
                            this.stillValidPerTileFeedback[j] = false;
                        }
                    }
                    // The new entry's slot has FeedbackId -1, so the start pass below creates its
                    // feedback.
                    tileFeedbackIndex = this.count;
                    this.tileIndexPerTileFeedback[tileFeedbackIndex] = validTile.TileIndex;
                    this.count++;
                }
                this.stillValidPerTileFeedback[tileFeedbackIndex] = true;
                ref var tile = ref this.tileFeedbacks[tileFeedbackIndex];
                // A FimsTier of 0, 1 or 2 counts as recommended.
                tile.Recommanded = (validTile.FimsTier < 3);
                // With no selection, every tile is drawn as selected. With a selection, only the
                // matching tile is.
                tile.Selected = (selectedTileIndex == -1 || selectedTileIndex == validTile.TileIndex);
            }
            // Walks backwards so each swap-remove moves an already-checked entry from the end into
            // slot i. Example: with count 4 and entry 1 stale, count becomes 3, slot 1 receives
            // entry 3, and slot 3 is reset to -1. Removal applies to entries whose FeedbackId is
            // above zero.
            for (Int32 i = this.count - 1; i >= 0; i--)
            {
                if (!this.stillValidPerTileFeedback[i])
                {
                    ref var feedback = ref tileFeedbacks[i];
                    if (feedback.FeedbackId > 0)
                    {
                        Presentation.PresentationTileFeedbackController.StopFeedback(ref feedback.FeedbackId, 0f);
                        this.count--;

                        this.tileIndexPerTileFeedback[i] = this.tileIndexPerTileFeedback[this.count];
                        this.tileFeedbacks[i] = this.tileFeedbacks[this.count];

                        this.tileIndexPerTileFeedback[this.count] = -1;
                        this.tileFeedbacks[this.count].FeedbackId = -1;
                    }
                }
            }
            for (Int32 i = 0; i < this.count; i++)
            {
                ref var tile = ref this.tileFeedbacks[i];
                // A running feedback is restarted with Replace on its old id only when Selected or
                // Recommanded changed. Otherwise it is left as it is.
                if (tile.FeedbackId > 0)
                {
                    if (tile.LastRecommanded == tile.Recommanded && tile.LastSelected == tile.Selected)
                        continue;
                    PresentationEntityLevelBuildEnums.TileFeedback concreteFeedback;
                    // Selected and recommended gives SelectedHappiness, selected alone gives
                    // Selected, recommended alone gives Happiness, and neither gives Default.
                    if (tile.Selected)
                    {
                        concreteFeedback = tile.Recommanded ?
                            PresentationEntityLevelBuildEnums.TileFeedback.SelectedHappiness :
                            PresentationEntityLevelBuildEnums.TileFeedback.Selected;
                    }
                    else
                    {
                        concreteFeedback = tile.Recommanded ?
                            PresentationEntityLevelBuildEnums.TileFeedback.Happiness :
                            PresentationEntityLevelBuildEnums.TileFeedback.Default;
                    }
                    Int32 tileIndex = this.tileIndexPerTileFeedback[i];
                    tile.FeedbackId = Presentation.PresentationTileFeedbackController.StartFeedback(tileIndex, 0f, ref this.feedbackGroupName, concreteFeedback, PresentationTileFeedbackController.OptionsEnum.Replace, tile.FeedbackId);
                }
                else
                {
                    // No running feedback yet, so a fresh one is started, using the same mapping
                    // as above.
                    PresentationEntityLevelBuildEnums.TileFeedback concreteFeedback;
                    if (tile.Selected)
                    {
                        concreteFeedback = tile.Recommanded ?
                            PresentationEntityLevelBuildEnums.TileFeedback.SelectedHappiness :
                            PresentationEntityLevelBuildEnums.TileFeedback.Selected;
                    }
                    else
                    {
                        concreteFeedback = tile.Recommanded ?
                            PresentationEntityLevelBuildEnums.TileFeedback.Happiness :
                            PresentationEntityLevelBuildEnums.TileFeedback.Default;
                    }
                    Int32 tileIndex = this.tileIndexPerTileFeedback[i];
                    tile.FeedbackId = Presentation.PresentationTileFeedbackController.StartFeedback(tileIndex, 0f, ref this.feedbackGroupName, concreteFeedback, PresentationTileFeedbackController.OptionsEnum.None, 0);
                }
                // Remembered for the change test on the next call.
                tile.LastRecommanded = tile.Recommanded;
                tile.LastSelected = tile.Selected;
            }

            // deselect is true when a tile was selected and now a different tile, or none, is.
            // shouldFimsBePlaced is true on any change, including from none to a tile. An
            // unchanged selection still refills the buffer but does not resend it.
            Boolean deselect = this.selectedTileFeedback.TileIndex >= 0 && this.selectedTileFeedback.TileIndex != selectedTileIndex;
            Boolean shouldFimsBePlaced = this.selectedTileFeedback.TileIndex != selectedTileIndex;

            if (selectedValidTileIndex >= 0)
            {
                ref var tile = ref validTiles[selectedValidTileIndex];
                // Slot 0 receives the selected tile's own gains.
                FillFimsFeedbackToDisplay(ref tile.FimsOnTile, ref tile.PreviousFimsOnTile, selectedTileIndex, 0, districtPlacementContent, out Int32 districtPlacementContentCount);
                for (Int32 i = 0; i < this.selectedTileFeedback.ArrowFeedbackIdByDirection.Length; i++)
                {
                    // Direction i is drawn at -(i * 60) degrees, so i = 2 gives -120.
                    Int32 angle = -(i * 60);
                    Boolean isMissingFims =  false;
                    Boolean isSynergy = false;
                    // Synergies is read by the loop index, so it needs at least six entries. The
                    // neighbour check uses the synergy's own Direction.
                    ref var synergy = ref tile.Synergies[i];
                    // When GetTileIndexNeighbour returns -1, the direction is skipped entirely and
                    // any arrow already shown there stays unchanged.
                    if(WorldPosition.GetTileIndexNeighbour(selectedTileIndex, synergy.Direction) != -1)
                    {
                        DistrictPlacementEvaluation.SynergyStates synergyState = synergy.SynergyState;
                        isSynergy |= (synergyState & DistrictPlacementEvaluation.SynergyStates.Synergy) != 0;
                        isMissingFims |= (synergyState & DistrictPlacementEvaluation.SynergyStates.MissingFims) != 0;
                        isSynergy |= (synergyState & DistrictPlacementEvaluation.SynergyStates.SymmetricalSynergy) != 0;
                        isMissingFims |= (synergyState & DistrictPlacementEvaluation.SynergyStates.MissingSymetricalFims) != 0;
                        Boolean wasArrowDisplayed = this.selectedTileFeedback.ArrowFeedbackIdByDirection[i] > 0;
                        // Both flags give MissingFims, and synergy alone gives Synergy. A
                        // missing-FIMS flag without synergy still shows an arrow, drawn as
                        // ArrowNoSynergyNorFims.
                        PresentationEntityLevelBuildEnums.TileFeedback arrowFeedback = isMissingFims && isSynergy ? 
                            PresentationEntityLevelBuildEnums.TileFeedback.MissingFims : 
                            isSynergy ? PresentationEntityLevelBuildEnums.TileFeedback.Synergy : 
                            PresentationEntityLevelBuildEnums.TileFeedback.ArrowNoSynergyNorFims;
                        Boolean shouldDisplayArrow = isSynergy || isMissingFims;

                        // Arrows start or stop only on a change. Each arrow is paired with an
                        // EdgeNotGreen edge feedback at the same angle.
                        if (!wasArrowDisplayed && shouldDisplayArrow)
                        {
                            this.selectedTileFeedback.ArrowFeedbackIdByDirection[i] = Presentation.PresentationTileFeedbackController.StartFeedback(selectedTileIndex, angle, ref this.feedbackGroupName, arrowFeedback, PresentationTileFeedbackController.OptionsEnum.None, 0);
                            this.selectedTileFeedback.EdgeFeedbackIdByDirection[i] = Presentation.PresentationTileFeedbackController.StartFeedback(selectedTileIndex, angle, ref this.feedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.EdgeNotGreen, PresentationTileFeedbackController.OptionsEnum.None, 0);
                        }
                        else if (wasArrowDisplayed && !shouldDisplayArrow)
                        {
                            Presentation.PresentationTileFeedbackController.StopFeedback(ref this.selectedTileFeedback.ArrowFeedbackIdByDirection[i], 0f);
                            Presentation.PresentationTileFeedbackController.StopFeedback(ref this.selectedTileFeedback.EdgeFeedbackIdByDirection[i], 0f);
                        }
                        else if (deselect && shouldDisplayArrow)
                        {
                            // Deselect, re-create the same feedback
                            Presentation.PresentationTileFeedbackController.StopFeedback(ref this.selectedTileFeedback.ArrowFeedbackIdByDirection[i], 0f);
                            Presentation.PresentationTileFeedbackController.StopFeedback(ref this.selectedTileFeedback.EdgeFeedbackIdByDirection[i], 0f);
                            this.selectedTileFeedback.ArrowFeedbackIdByDirection[i] = Presentation.PresentationTileFeedbackController.StartFeedback(selectedTileIndex, angle, ref this.feedbackGroupName, arrowFeedback, PresentationTileFeedbackController.OptionsEnum.None, 0);
                            this.selectedTileFeedback.EdgeFeedbackIdByDirection[i] = Presentation.PresentationTileFeedbackController.StartFeedback(selectedTileIndex, angle, ref this.feedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.EdgeNotGreen, PresentationTileFeedbackController.OptionsEnum.None, 0);
                        }
                    }                  
                }
                // Slot 0 is the tile itself, so exploitation tiles need ExploitationTileCount + 1
                // slots, and 49 is the most that fits. On overflow the method returns before
                // recording the new selection and before pushing the buffer.
                if (tile.ExploitationTileCount >= districtPlacementContent.Length)
                {
                    Diagnostics.LogError("Tile as too many exploitation to feedback");
                    return;
                }
                for (int i = 0; i < tile.ExploitationTileCount; i++)
                {
                    ref var exploitationTile = ref tile.ExploitationTiles[i];
                    // Tiles with nothing now and nothing before are skipped, and their slot stays
                    // cleared.
                    if (exploitationTile.TerrainGains.IsEmpty && exploitationTile.PreviousTerrainGains.IsEmpty)
                        continue;
                    // Exploitation tile i goes to slot i + 1, after the selected tile's slot 0.
                    FillFimsFeedbackToDisplay(ref exploitationTile.TerrainGains, ref exploitationTile.PreviousTerrainGains, exploitationTile.TileIndex, i + 1, districtPlacementContent, out var count);
                }
                // Recorded after filling, so the deselect and change tests on the next call
                // compare against this tile.
                this.selectedTileFeedback.TileIndex = selectedTileIndex;
                this.selectedTileFeedback.ValidTileIndex = selectedValidTileIndex;
            }
            else if(this.selectedTileFeedback.ValidTileIndex >= 0)
            {
                // The selection went away, so every arrow and edge of the previous tile is
                // stopped.
                for (Int32 i = 0; i < this.selectedTileFeedback.ArrowFeedbackIdByDirection.Length; i++)
                {
                    if (this.selectedTileFeedback.ArrowFeedbackIdByDirection[i] > 0)
                    {
                        Presentation.PresentationTileFeedbackController.StopFeedback(ref this.selectedTileFeedback.ArrowFeedbackIdByDirection[i], 0f); 
                    }
                    if (this.selectedTileFeedback.EdgeFeedbackIdByDirection[i] > 0)
                    {
                        Presentation.PresentationTileFeedbackController.StopFeedback(ref this.selectedTileFeedback.EdgeFeedbackIdByDirection[i], 0f);
                    }
                    this.selectedTileFeedback.NumberOfFimsFeedbacksByDirection[i] = 0;
                }
                this.selectedTileFeedback.ValidTileIndex = -1;
                this.selectedTileFeedback.TileIndex = -1;
            }

            // The buffer is sent only on a selection change, stamped with the current time.
            // Nothing is sent while PresentationFimsController is null.
            if (shouldFimsBePlaced)
            {
                UpdateStartTime(districtPlacementContent, Time.time);
                Presentation.PresentationFimsController?.UpdateFIMSIDistrictPlacementFeedback(districtPlacementContent);
            }
        }

        /// <summary>
        /// Stops the whole group by name rather than each id, so the ids are then just reset to -1.
        /// The selected tile's arrays are reset only when a tile was selected.
        /// </summary>
        public void Clear()
        {
            Presentation.PresentationTileFeedbackController.Stop(ref this.feedbackGroupName, 0f);
            for (int i = 0; i < this.count; i++)
            {
                tileFeedbacks[i].FeedbackId = -1;
            }
            this.count = 0;
            if(selectedTileFeedback.TileIndex >= 0)
            {
                this.selectedTileFeedback.TileIndex = -1;
                this.selectedTileFeedback.ValidTileIndex = -1;
                for (int i = 0; i < this.selectedTileFeedback.ArrowFeedbackIdByDirection.Length; i++)
                {
                    this.selectedTileFeedback.ArrowFeedbackIdByDirection[i] = -1;
                    this.selectedTileFeedback.EdgeFeedbackIdByDirection[i] = -1;
                    this.selectedTileFeedback.NumberOfFimsFeedbacksByDirection[i] = 0;
                }
            }
        }
    }
}
