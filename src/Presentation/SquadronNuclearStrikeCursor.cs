/*
 * Drives the nuclear strike cursor. It picks one eligible unit from the snapshot's SquadronActions
 * slot 6, preferring the highest LeaderPriority, and takes that unit's StrikeRadius. While the
 * hovered tile is a target, a circle of that radius is painted. A target with failure flags opens
 * a declare-war modal aimed at the empire that owns targetedEntityGuid, found as a district or
 * else as an army. When no unit is eligible, activation or a snapshot change backs the cursor out.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class SquadronNuclearStrikeCursor : BaseSquadronDamageCursor
	{
		public override SquadronActionType GetSquadronActionType()
		{
			return SquadronActionType.LaunchNuclearStrike;
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			// A radius of 0 means no unit was chosen, so the overlay is left alone and only the
			// base runs.
			if (this.NuclearStrikeRadius > 0)
			{
				this.DisplayPositionsDebug(false);
				this.DisplayPositionsDebug(true);
				if (this.IsTargetAtPosition(newPosition))
				{
					Color color = new Color(0.5f, 0.5f, 1f, 0.5f);
					// The static CircleWorldArea is shared by every instance and refilled on each
					// call; positions outside the world are skipped.
					SquadronNuclearStrikeCursor.circleWorldArea.Update(newPosition, this.NuclearStrikeRadius);
					List<WorldPosition> positions = SquadronNuclearStrikeCursor.circleWorldArea.Positions;
					for (int i = positions.Count - 1; i >= 0; i--)
					{
						WorldPosition worldPosition = positions[i];
						if (worldPosition.IsWorldPositionValid())
						{
							this.terrainDebuggingService.SetHexagonColor(this.debugLayerID, worldPosition.ToHexagonOffsetCoords(), color);
						}
					}
				}
			}
			base.OnPositionChanged(newPosition, oldPosition);
		}

		protected override void ActivateCursor(SimulationEntityGUID squadronGuid)
		{
			base.ActivateCursor(squadronGuid);
			this.DisplayPositionsDebug(true);
			if (!this.TrySetNextAvailableUnit())
			{
				this.Back();
			}
		}

		protected override void SquadronCursorSnapshot_PresentationDataChanged()
		{
			base.SquadronCursorSnapshot_PresentationDataChanged();
			// Unlike the missile cursor, every snapshot change re-picks the unit and backs out
			// when none is left.
			if (!this.TrySetNextAvailableUnit())
			{
				this.Back();
			}
		}

		protected override void OnStrikeOrderCompleted()
		{
			// Only a voice is played here; the unit stays selected and the base handler always
			// runs.
			if (this.strikeOrderTicket != null && this.strikeOrderTicket.Result == PostOrderResponse.Processed)
			{
				this.SelectedPresentationSquadron.PlayUnitVoice(UnitVoiceKey.OrderDamagePlanet);
			}
			base.OnStrikeOrderCompleted();
		}

		protected override bool IsTargetAtPosition(int tileIndex, out SquadronActionFailureFlags squadronActionFailureFlags, ref SimulationEntityGUID targetGUID)
		{
			SquadronActionInfo squadronActionInfo = Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[6];
			targetGUID = SimulationEntityGUID.Zero;
			for (int i = squadronActionInfo.ValidTargetsCount - 1; i >= 0; i--)
			{
				if (squadronActionInfo.ValidPositions[i] == tileIndex)
				{
					squadronActionFailureFlags = squadronActionInfo.TargetsFailureFlags[i];
					targetGUID = squadronActionInfo.ValidTargets[i];
					// Like the missile cursor, any listed tile counts as a target; its failure
					// flags are passed on so a war declaration can be offered.
					return true;
				}
			}
			// Unlisted tiles, including negative indices, give NoTargets.
			squadronActionFailureFlags = SquadronActionFailureFlags.NoTargets;
			return false;
		}

		protected override Order CreateOrder()
		{
			return new OrderNuclearStrike((ulong)this.EntityGUID, (ulong)this.UnitGUID, this.worldPosition.ToTileIndex());
		}

		protected override void SendOrderOrOpenWarModal(SquadronActionFailureFlags failureFlags)
		{
			// Reset on each call so the accept handler declares war only for an empire found in
			// this call.
			this.targetedEmpireIndex = -1;
			if (failureFlags != SquadronActionFailureFlags.None)
			{
				BombardmentCursorHelper.WorkingStringBuilder.Clear();
				BombardmentCursorHelper.WorkingStringBuilder.AppendString(TextUtils.Localize("%ModalConfirmDeclareWarAndOrderDescription", false));
				this.SetTargetedEmpireIndex();
				BaseArmyCursor.FillDeclarWarDescription(BombardmentCursorHelper.WorkingStringBuilder, this.targetedEmpireIndex);
				this.declareWarMessage.Description = BombardmentCursorHelper.WorkingStringBuilder.ToString();
				MessageModalWindow.ShowMessage(ref this.declareWarMessage);
				return;
			}
			this.SendStrikeOrder();
		}

		/// <summary>
		/// Chooses the eligible unit with the highest LeaderPriority, breaking ties toward the GUID
		/// that compares smaller. Example: priorities A=2, B=3, C=3 with C's GUID below B's: A
		/// replaces the -1 start, B beats A, and C ties B and wins on GUID. The helper is always
		/// told 1, never a count.
		/// </summary>
		protected bool TrySetNextAvailableUnit()
		{
			this.UnitGUID = SimulationEntityGUID.Zero;
			this.NuclearStrikeRadius = 0;
			SquadronCursorSnapshot.Data presentationData = Snapshots.SquadronCursorSnapshot.PresentationData;
			int bestIndex = -1;
			int bestPriority = -1;
			SimulationEntityGUID bestGuid = SimulationEntityGUID.Zero;
			SimulationEntityGUID[] availableUnits = presentationData.SquadronActions[6].AvailableUnits;
			int availableUnitsCount = presentationData.SquadronActions[6].AvailableUnitsCount;
			if (availableUnitsCount > 0)
			{
				for (int i = 0; i < this.UnitCount; i++)
				{
					ref UnitInfo unitInfo = ref presentationData.UnitInfo[i];
					if (Array.IndexOf<SimulationEntityGUID>(availableUnits, unitInfo.SimulationEntityGUID, 0, availableUnitsCount) >= 0 && (this.SelectedUnitCount <= 0 || Array.IndexOf<SimulationEntityGUID>(this.SelectedUnits, unitInfo.SimulationEntityGUID, 0, this.SelectedUnitCount) >= 0))
					{
						int priority = (int)unitInfo.LeaderPriority;
						// A higher priority always wins; an equal one wins only when the current
						// best GUID compares greater.
						if (priority >= bestPriority && (priority != bestPriority || bestGuid.CompareTo(unitInfo.SimulationEntityGUID) > 0))
						{
							bestIndex = i;
							bestPriority = priority;
							bestGuid = unitInfo.SimulationEntityGUID;
						}
					}
				}
			}
			// With no eligible unit, UnitGUID stays Zero and the radius stays 0, and the helper is
			// not notified.
			if (bestIndex < 0)
			{
				return false;
			}
			this.UnitGUID = bestGuid;
			ref UnitInfo bestUnitInfo = ref presentationData.UnitInfo[bestIndex];
			this.NuclearStrikeRadius = (int)bestUnitInfo.StrikeRadius;
			BombardmentCursorHelper.SquadronNuclearStrikeCursor_NextAvailableUnitChanged(1);
			return true;
		}

		protected override bool MessageModalWindow_AcceptDeclareWarAndPostOrder()
		{
			if (this.targetedEmpireIndex >= 0)
			{
				OrderDeclareAnyWar order = new OrderDeclareAnyWar
				{
					OtherEmpireIndex = Snapshots.DiplomaticSnapshot.PresentationData.GetDiplomaticGroupLeaderEmpireIndex(this.targetedEmpireIndex)
				};
				SandboxManager.PostOrder(order);
			}
			this.SendStrikeOrder();
			return true;
		}

		private void SetTargetedEmpireIndex()
		{
			int empireIndex = -1;
			// A non-negative district index means the target is a district; otherwise it is looked
			// up as an army.
			int districtIndex = Snapshots.GameSnapshot.PresentationData.GetDistrictIndex((ulong)this.targetedEntityGuid);
			if (districtIndex >= 0)
			{
				empireIndex = Snapshots.GameSnapshot.PresentationData.DistrictInfo.Data[districtIndex].EmpireIndex;
			}
			else
			{
				int indexForArmy = Snapshots.GameSnapshot.PresentationData.GetIndexForArmy((ulong)this.targetedEntityGuid);
				empireIndex = Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[indexForArmy].EmpireIndex;
			}
			this.targetedEmpireIndex = empireIndex;
		}

		public int NuclearStrikeRadius;

		private int targetedEmpireIndex;

		private static CircleWorldArea circleWorldArea = new CircleWorldArea();
	}
}
