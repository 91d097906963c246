using System;
using Cyrotor;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Keeps one tile highlight per target tile around a battle unit. Three parallel arrays share
	/// one slot index, and only the first tileFeedbackCount slots are live.
	/// </summary>
	public class BattleUnitTargetAroundFeedbacks
	{
		private int tileFeedbackCount;

		private int[] tileIndexPerTileFeedback;

		private bool[] stillValidPerTileFeedback;

		private BattleUnitTargetAroundFeedbacks.BattleTargetTileFeedback[] tileFeedbacks;

		private StaticString feedbackGroupName;

		public BattleUnitTargetAroundFeedbacks(StaticString feedbackGroupName, int capacity = 5)
		{
			this.feedbackGroupName = feedbackGroupName;
			this.tileFeedbacks = new BattleUnitTargetAroundFeedbacks.BattleTargetTileFeedback[capacity];
			this.tileIndexPerTileFeedback = new int[capacity];
			this.stillValidPerTileFeedback = new bool[capacity];
			// tileFeedbackCount is still 0 here, so every slot starts empty with FeedbackId -1 and
			// tile index -1.
			for (int i = this.tileFeedbackCount; i < capacity; i++)
			{
				this.tileFeedbacks[i].FeedbackId = -1;
				this.tileIndexPerTileFeedback[i] = -1;
				this.stillValidPerTileFeedback[i] = false;
			}
		}

		public void Clear()
		{
			// Stops every feedback in the group at once, so the loop below only resets the
			// bookkeeping.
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
			// Clears the validity flags of the live slots only. Any slot not flagged again during
			// this pass is dropped below.
			Array.Clear(this.stillValidPerTileFeedback, 0, this.tileFeedbackCount);
			for (int i = 0; i < availableTargetsCount; i++)
			{
				ref AvailableTargetAt ptr = ref availableTargets[i];
				// Empty tiles are highlighted only when line of sight is allowed. Tiles with an
				// enemy are always highlighted.
				if (ptr.TargetGuid.IsValid || allowLineOfSight)
				{
					int num = Array.IndexOf<int>(this.tileIndexPerTileFeedback, ptr.TargetTileIndex, 0, this.tileFeedbackCount);
					if (num < 0)
					{
						if (this.tileFeedbackCount == this.tileFeedbacks.Length)
						{
							// Doubles the capacity, for example 5 to 10. A capacity of 0 would
							// stay at 0 and the write at index num would then throw.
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
						num = this.tileFeedbackCount;
						this.tileIndexPerTileFeedback[num] = ptr.TargetTileIndex;
						this.tileFeedbackCount++;
					}
					this.stillValidPerTileFeedback[num] = true;
					this.tileFeedbacks[num].HasEnemy = ptr.TargetGuid.IsValid;
				}
			}
			// Walks backwards so that moving the last live slot into slot k never skips an
			// unchecked slot.
			for (int k = this.tileFeedbackCount - 1; k >= 0; k--)
			{
				if (!this.stillValidPerTileFeedback[k])
				{
					ref BattleUnitTargetAroundFeedbacks.BattleTargetTileFeedback ptr2 = ref this.tileFeedbacks[k];
					// A stale slot whose FeedbackId is not above 0 is neither removed nor stopped,
					// so it stays live.
					if (ptr2.FeedbackId > 0)
					{
						Presentation.PresentationTileFeedbackController.StopFeedback(ref ptr2.FeedbackId, 0f);
						this.tileFeedbackCount--;
						this.tileIndexPerTileFeedback[k] = this.tileIndexPerTileFeedback[this.tileFeedbackCount];
						this.tileFeedbacks[k] = this.tileFeedbacks[this.tileFeedbackCount];
						this.tileIndexPerTileFeedback[this.tileFeedbackCount] = -1;
						this.tileFeedbacks[this.tileFeedbackCount].FeedbackId = -1;
					}
				}
			}
			// -1 when the cursor is not over a target tile. In that case every tile counts as
			// selected.
			int num2 = Array.IndexOf<int>(this.tileIndexPerTileFeedback, currentCursorHighlightedTileIndex, 0, this.tileFeedbackCount);
			for (int l = 0; l < this.tileFeedbackCount; l++)
			{
				PresentationTileFeedbackController.OptionsEnum options = PresentationTileFeedbackController.OptionsEnum.None;
				bool flag = num2 < 0 || num2 == l;
				ref BattleUnitTargetAroundFeedbacks.BattleTargetTileFeedback ptr3 = ref this.tileFeedbacks[l];
				if (ptr3.FeedbackId > 0)
				{
					// Skips the restart when neither the enemy state nor the selection state
					// changed since the last start.
					if (ptr3.HasEnemy == ptr3.HadEnemy && flag == ptr3.WasSelected)
					{
						continue;
					}
					// An existing feedback is swapped in place instead of being stopped and
					// started again.
					options = PresentationTileFeedbackController.OptionsEnum.Replace;
				}
				PresentationEntityLevelBuildEnums.TileFeedback tileFeedbackType;
				if (flag)
				{
					if (ptr3.HasEnemy)
					{
						tileFeedbackType = PresentationEntityLevelBuildEnums.TileFeedback.UnitRangedAttackTargetSelectedEnemy;
					}
					else
					{
						tileFeedbackType = PresentationEntityLevelBuildEnums.TileFeedback.UnitRangedAttackTargetSelectedEmpty;
					}
				}
				else if (ptr3.HasEnemy)
				{
					tileFeedbackType = PresentationEntityLevelBuildEnums.TileFeedback.UnitRangedAttackTargetEnemy;
				}
				else
				{
					tileFeedbackType = PresentationEntityLevelBuildEnums.TileFeedback.UnitRangedAttackTargetEmpty;
				}
				int tileIndex = this.tileIndexPerTileFeedback[l];
				ptr3.FeedbackId = Presentation.PresentationTileFeedbackController.StartFeedback(tileIndex, 0f, ref this.feedbackGroupName, tileFeedbackType, options, ptr3.FeedbackId);
				// Records the state that was shown, so the next Update can detect changes.
				ptr3.HadEnemy = ptr3.HasEnemy;
				ptr3.WasSelected = flag;
			}
		}

		private struct BattleTargetTileFeedback
		{
			public int FeedbackId;

			public bool WasSelected;

			public bool HasEnemy;

			public bool HadEnemy;
		}
	}
}
