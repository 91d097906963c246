/*
 * Keeps one tile feedback per targetable tile around a battle unit and restarts a feedback only
 * when what it shows changes. Three parallel arrays are indexed by slot, and only the first
 * tileFeedbackCount slots are in use, while slots past it hold -1 and false. Update rebuilds the
 * set from the current targets in three passes: it marks or adds a slot for each target, removes
 * the slots that were not marked, then starts or replaces the feedback of each slot whose enemy or
 * selection state differs from what was last shown. Clear stops the whole feedback group at once
 * and empties the slots.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class BattleUnitTargetAroundFeedbacks
	{
		private int tileFeedbackCount;

		/// <summary>
		/// Tile index of each slot, searched with Array.IndexOf over the used range only, so a tile
		/// maps to at most one slot.
		/// </summary>
		private int[] tileIndexPerTileFeedback;

		/// <summary>
		/// Per-slot mark set during the current Update; the used range is cleared at the start of
		/// each call.
		/// </summary>
		private bool[] stillValidPerTileFeedback;

		private BattleUnitTargetAroundFeedbacks.BattleTargetTileFeedback[] tileFeedbacks;

		/// <summary>
		/// Group name passed to every start and stop call, which lets Clear stop all feedbacks of
		/// this instance with one call.
		/// </summary>
		private StaticString feedbackGroupName;

		public BattleUnitTargetAroundFeedbacks(StaticString feedbackGroupName, int capacity = 5)
		{
			this.feedbackGroupName = feedbackGroupName;
			this.tileFeedbacks = new BattleUnitTargetAroundFeedbacks.BattleTargetTileFeedback[capacity];
			this.tileIndexPerTileFeedback = new int[capacity];
			this.stillValidPerTileFeedback = new bool[capacity];
			// The count is still 0 here, so every slot starts empty with feedback id -1 and tile
			// -1.
			for (int i = this.tileFeedbackCount; i < capacity; i++)
			{
				this.tileFeedbacks[i].FeedbackId = -1;
				this.tileIndexPerTileFeedback[i] = -1;
				this.stillValidPerTileFeedback[i] = false;
			}
		}

		public void Clear()
		{
			// Stops by group name rather than per id, then resets only the used slots, since slots
			// past the count already hold -1.
			Presentation.PresentationTileFeedbackController.Stop(ref this.feedbackGroupName, 0f);
			for (int i = 0; i < this.tileFeedbackCount; i++)
			{
				this.tileFeedbacks[i].FeedbackId = -1;
				this.tileIndexPerTileFeedback[i] = -1;
			}
			this.tileFeedbackCount = 0;
		}

		public void Update(AvailableTargetAt[] availableTargets, int availableTargetsCount, bool allowLineOfSight, int currentCursorHighlightedTileIndex)
		{
			Array.Clear(this.stillValidPerTileFeedback, 0, this.tileFeedbackCount);
			for (int i = 0; i < availableTargetsCount; i++)
			{
				ref AvailableTargetAt availableTarget = ref availableTargets[i];
				// A tile without a valid target is kept only when line of sight is allowed, and it
				// then shows as empty.
				if (availableTarget.TargetGuid.IsValid || allowLineOfSight)
				{
					int feedbackSlot = Array.IndexOf<int>(this.tileIndexPerTileFeedback, availableTarget.TargetTileIndex, 0, this.tileFeedbackCount);
					if (feedbackSlot < 0)
					{
						if (this.tileFeedbackCount == this.tileFeedbacks.Length)
						{
							// Doubles the capacity, for example 5 to 10. A capacity of 0 would
							// stay at 0 and the write at index feedbackSlot would then throw.
							int capacity = this.tileFeedbackCount * 2;
							Array.Resize<BattleUnitTargetAroundFeedbacks.BattleTargetTileFeedback>(ref this.tileFeedbacks, capacity);
							Array.Resize<int>(ref this.tileIndexPerTileFeedback, capacity);
							Array.Resize<bool>(ref this.stillValidPerTileFeedback, capacity);
							for (int j = this.tileFeedbackCount; j < capacity; j++)
							{
								this.tileFeedbacks[j].FeedbackId = -1;
								this.tileIndexPerTileFeedback[j] = -1;
								this.stillValidPerTileFeedback[j] = false;
							}
						}
						feedbackSlot = this.tileFeedbackCount;
						this.tileIndexPerTileFeedback[feedbackSlot] = availableTarget.TargetTileIndex;
						this.tileFeedbackCount++;
					}
					this.stillValidPerTileFeedback[feedbackSlot] = true;
					this.tileFeedbacks[feedbackSlot].HasEnemy = availableTarget.TargetGuid.IsValid;
				}
			}
			// Walks backwards so the last slot, when swapped into a removed one, has already been
			// checked. Example: tiles [10, 20, 30] with slot 0 stale become [30, 20], and the
			// count drops from 3 to 2.
			for (int k = this.tileFeedbackCount - 1; k >= 0; k--)
			{
				if (!this.stillValidPerTileFeedback[k])
				{
					ref BattleUnitTargetAroundFeedbacks.BattleTargetTileFeedback staleFeedback = ref this.tileFeedbacks[k];
					// Only a slot whose feedback has been started, with an id above 0, is stopped
					// and removed.
					if (staleFeedback.FeedbackId > 0)
					{
						Presentation.PresentationTileFeedbackController.StopFeedback(ref staleFeedback.FeedbackId, 0f);
						this.tileFeedbackCount--;
						this.tileIndexPerTileFeedback[k] = this.tileIndexPerTileFeedback[this.tileFeedbackCount];
						this.tileFeedbacks[k] = this.tileFeedbacks[this.tileFeedbackCount];
						this.tileIndexPerTileFeedback[this.tileFeedbackCount] = -1;
						this.tileFeedbacks[this.tileFeedbackCount].FeedbackId = -1;
					}
				}
			}
			int highlightedSlot = Array.IndexOf<int>(this.tileIndexPerTileFeedback, currentCursorHighlightedTileIndex, 0, this.tileFeedbackCount);
			for (int l = 0; l < this.tileFeedbackCount; l++)
			{
				PresentationTileFeedbackController.OptionsEnum options = PresentationTileFeedbackController.OptionsEnum.None;
				// When the cursor is over none of these tiles, highlightedSlot is -1 and every
				// slot shows as selected; otherwise only the slot under the cursor does.
				bool isSelected = highlightedSlot < 0 || highlightedSlot == l;
				ref BattleUnitTargetAroundFeedbacks.BattleTargetTileFeedback tileFeedback = ref this.tileFeedbacks[l];
				// A started feedback is left alone if neither its enemy state nor its selection
				// changed. Otherwise it is replaced in place by passing its id with the Replace
				// option.
				if (tileFeedback.FeedbackId > 0)
				{
					if (tileFeedback.HasEnemy == tileFeedback.HadEnemy && isSelected == tileFeedback.WasSelected)
					{
						continue;
					}
					options = PresentationTileFeedbackController.OptionsEnum.Replace;
				}
				PresentationEntityLevelBuildEnums.TileFeedback tileFeedbackType;
				if (isSelected)
				{
					if (tileFeedback.HasEnemy)
					{
						tileFeedbackType = PresentationEntityLevelBuildEnums.TileFeedback.UnitRangedAttackTargetSelectedEnemy;
					}
					else
					{
						tileFeedbackType = PresentationEntityLevelBuildEnums.TileFeedback.UnitRangedAttackTargetSelectedEmpty;
					}
				}
				else if (tileFeedback.HasEnemy)
				{
					tileFeedbackType = PresentationEntityLevelBuildEnums.TileFeedback.UnitRangedAttackTargetEnemy;
				}
				else
				{
					tileFeedbackType = PresentationEntityLevelBuildEnums.TileFeedback.UnitRangedAttackTargetEmpty;
				}
				int tileIndex = this.tileIndexPerTileFeedback[l];
				// The returned id is kept, and the shown state is recorded for the comparison on
				// the next Update.
				tileFeedback.FeedbackId = Presentation.PresentationTileFeedbackController.StartFeedback(tileIndex, 0f, ref this.feedbackGroupName, tileFeedbackType, options, tileFeedback.FeedbackId);
				tileFeedback.HadEnemy = tileFeedback.HasEnemy;
				tileFeedback.WasSelected = isSelected;
			}
		}

		/// <summary>
		/// Feedback state per slot: FeedbackId is -1 until started, HasEnemy is the current state,
		/// and HadEnemy and WasSelected are what was last shown.
		/// </summary>
		private struct BattleTargetTileFeedback
		{
			public int FeedbackId;

			public bool WasSelected;

			public bool HasEnemy;

			public bool HadEnemy;
		}
	}
}
