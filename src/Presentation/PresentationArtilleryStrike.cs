/*
 * Plays one artillery strike on the presentation side by replaying the actions of its simulation
 * report in order. Each Synchronize call fetches the report again by guid and executes the next
 * actions until the strike sits in Preparation waiting on a battle. Each action updates
 * CurrentArtilleryStrikeState and raises ActionExecuted. Loaded posts a start acknowledgement.
 * Bombing plays the bombard animation and has the artillery strike controller schedule projectile
 * launch and impact. The impact posts a result acknowledgement and applies health. Reaching
 * Finished, or losing the report, resets the strike through Destroy, which zeroes its guid.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationArtilleryStrike
	{
		public SimulationEntityGUID ArtilleryStrikeGUID;

		public SimulationEntityGUID AttackerArmyGUID;

		public SimulationEntityGUID AttackerUnitGUID;

		public SimulationEntityGUID BattleGUID;

		public BattleReportAction BattleReportAction;

		public int TargetTileIndex;

		public int OriginTileIndex;

		public BattleReportAction ArtilleryStrikeBattleReportAction;

		public PresentationArtilleryStrikeStatus CurrentArtilleryStrikeState = PresentationArtilleryStrikeStatus.Invalid;

		/// <summary>
		/// Index of the last executed report action; -1 means none yet, so the first Synchronize
		/// starts at action 0.
		/// </summary>
		public int CurrentActionIndex = -1;

		/// <summary>
		/// Set at construction for strikes that belong to a battle; while true,
		/// IsWaitingForActionEnd holds the strike at Preparation.
		/// </summary>
		public bool WaitingForBattleAction;

		public bool FxScheduled;

		public bool HitScheduled;

		/// <summary>
		/// Bound in the constructor and handed to the artillery strike controller, which decides
		/// when launch and impact run.
		/// </summary>
		public Action ArtilleryStrikeProjectileLaunchAction;

		public Action ArtilleryStrikeProjectileImpactAction;

		private OrderArtilleryStrikeStartAcknowledge orderArtilleryStrikeStartAcknowledge;

		private OrderArtilleryStrikeResultAcknowledge orderArtilleryStrikeResultAcknowledge;

		private ArtilleryStrikeReport artilleryStrikeReport;

		/// <summary>
		/// Filled by PrepareArtilleryStrikeFX and read later by TriggerArtilleryStrikeFX when the
		/// delayed launch fires.
		/// </summary>
		private ArtilleryStrikeProjectileData projectileData;

		/// <summary>
		/// Reads the report last fetched by Synchronize, not the BattleGUID field set in the
		/// constructor.
		/// </summary>
		public bool IsBattleArtilleryStrike => artilleryStrikeReport.BattleGUID != SimulationEntityGUID.Zero;

		public event Action<PresentationArtilleryStrike> ActionExecuted;

		public PresentationArtilleryStrike(ArtilleryStrikeReport report)
		{
			ArtilleryStrikeGUID = report.ArtilleryStrikeGUID;
			AttackerArmyGUID = report.AttackerArmyGUID;
			AttackerUnitGUID = report.AttackerUnitGUID;
			BattleGUID = report.BattleGUID;
			OriginTileIndex = report.OriginTileIndex;
			TargetTileIndex = report.TargetTileIndex;
			WaitingForBattleAction = report.BattleGUID != SimulationEntityGUID.Zero;
			FxScheduled = false;
			HitScheduled = false;
			// Both orders are built once and reused; their EmpireIndex is rewritten from the
			// current local empire just before each post.
			orderArtilleryStrikeStartAcknowledge = new OrderArtilleryStrikeStartAcknowledge(ArtilleryStrikeGUID, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			orderArtilleryStrikeResultAcknowledge = new OrderArtilleryStrikeResultAcknowledge(ArtilleryStrikeGUID, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			ArtilleryStrikeProjectileLaunchAction = TriggerArtilleryStrikeFX;
			ArtilleryStrikeProjectileImpactAction = OnProjectileImpact;
		}

		public void Synchronize()
		{
			// A strike that reached Finished is torn down on the next call, so callers can see the
			// Finished state until then.
			if (CurrentArtilleryStrikeState == PresentationArtilleryStrikeStatus.Finished)
			{
				Destroy();
				return;
			}
			// If the snapshot no longer holds this guid, the strike is torn down the same way.
			if (!Snapshots.ArtilleryStrikeReportSnapshot.PresentationData.TryGetArtilleryStrikeReport(ArtilleryStrikeGUID, ref artilleryStrikeReport))
			{
				Destroy();
				return;
			}
			// isWaiting is rechecked after each action, so a Preparation action can stop the loop
			// at once. Example: with CurrentActionIndex -1 and four actions whose second is
			// Preparation in a battle strike, actions 0 and 1 run and the loop stops; a later call
			// resumes at action 2 once waiting ends.
			for (bool isWaiting = IsWaitingForActionEnd(); CurrentActionIndex < artilleryStrikeReport.ArtilleryStrikeActionCount - 1 && !isWaiting; isWaiting = IsWaitingForActionEnd())
			{
				ArtilleryStrikeReportAction artilleryStrikeReportAction = artilleryStrikeReport[CurrentActionIndex + 1];
				CurrentActionIndex++;
				ExecuteAction(artilleryStrikeReportAction);
				if (this.ActionExecuted != null)
				{
					this.ActionExecuted(this);
				}
			}
		}

		public bool IsWaitingForActionEnd()
		{
			// Only the Preparation state can hold the loop: it waits while WaitingForBattleAction
			// is set, or while the battle order at the report's BattleOrderIndex is
			// WaitingForBattleEnd.
			if (CurrentArtilleryStrikeState == PresentationArtilleryStrikeStatus.Preparation)
			{
				if (WaitingForBattleAction)
				{
					return true;
				}
				int battleOrderIndex = artilleryStrikeReport.BattleOrderIndex;
				// A BattleOrderIndex of zero or below skips the battle order lookup.
				if (battleOrderIndex > 0 && Snapshots.BattleReportSnapshot.PresentationData.BattleOrderInfo.Data[battleOrderIndex].BattleOrderStatus == BattleOrderStatus.WaitingForBattleEnd)
				{
					return true;
				}
			}
			return false;
		}

		public override string ToString()
		{
			return "PresentationArtilleryStrike #" + ArtilleryStrikeGUID.ToString();
		}

		private void ExecuteAction(ArtilleryStrikeReportAction artilleryStrikeReportAction)
		{
			switch (artilleryStrikeReportAction.Type)
			{
			case ArtilleryStrikeReportActionTypes.Loaded:
				OnArtilleryStrikeLoaded(artilleryStrikeReportAction);
				break;
			case ArtilleryStrikeReportActionTypes.Preparation:
				OnArtilleryStrikePreparation(artilleryStrikeReportAction);
				break;
			case ArtilleryStrikeReportActionTypes.Bombing:
				OnArtilleryStrikeBombing(artilleryStrikeReportAction);
				break;
			case ArtilleryStrikeReportActionTypes.Result:
				OnArtilleryStrikeResult(artilleryStrikeReportAction);
				break;
			case ArtilleryStrikeReportActionTypes.ResultAcknowledge:
				OnArtilleryStrikeResultAcknowledge(artilleryStrikeReportAction);
				break;
			case ArtilleryStrikeReportActionTypes.Ended:
				OnArtilleryStrikeEnded(artilleryStrikeReportAction);
				break;
			// Any action type not listed throws ArgumentOutOfRangeException, which leaves
			// Synchronize through the exception.
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		private void OnArtilleryStrikeLoaded(ArtilleryStrikeReportAction action)
		{
			CurrentArtilleryStrikeState = PresentationArtilleryStrikeStatus.Started;
			// Health overrides are set here only for strikes outside a battle.
			if (BattleGUID == SimulationEntityGUID.Zero)
			{
				int artilleryStrikeEntityCount = action.ArtilleryStrikeEntityInfo.Length;
				for (int i = 0; i < artilleryStrikeEntityCount; i++)
				{
					ref ArtilleryStrikeReportEntityInfo entityInfo = ref action.ArtilleryStrikeEntityInfo[i];
					if (!(entityInfo.EntityGuid == SimulationEntityGUID.Zero))
					{
						PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(entityInfo.EntityGuid);
						// An override of zero or more is treated as already set and left alone; a
						// negative value, such as the -1 written in OnProjectileImpact, means no
						// override, so the army shows the HealthRatio given by this Loaded action.
						if (!(army == null) && !(army.HealthRatioOverride >= 0f))
						{
							army.HealthRatioOverride = (float)entityInfo.HealthRatio;
						}
					}
				}
			}
			orderArtilleryStrikeStartAcknowledge.EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			SandboxManager.PostOrder(orderArtilleryStrikeStartAcknowledge);
		}

		private void OnArtilleryStrikePreparation(ArtilleryStrikeReportAction action)
		{
			CurrentArtilleryStrikeState = PresentationArtilleryStrikeStatus.Preparation;
			ArmyBombardCursor armyBombardCursor = Presentation.PresentationCursorController.CurrentCursor as ArmyBombardCursor;
			// Only one cursor is refreshed: an active bombard cursor returns early, otherwise an
			// active external support cursor is refreshed.
			if (armyBombardCursor != null)
			{
				armyBombardCursor.ForcePreviewRefresh();
				return;
			}
			BattleReportExternalSupportCursor battleReportExternalSupportCursor = Presentation.PresentationCursorController.CurrentCursor as BattleReportExternalSupportCursor;
			if (battleReportExternalSupportCursor != null)
			{
				battleReportExternalSupportCursor.ForcePreviewRefresh();
			}
		}

		private void OnArtilleryStrikeBombing(ArtilleryStrikeReportAction action)
		{
			CurrentArtilleryStrikeState = PresentationArtilleryStrikeStatus.Bombing;
			// timeBeforeProjectileImpact stays 0 when the visuals are skipped, so the hit is then
			// scheduled with no delay.
			TriggerArtilleryStrikeVisuals(out var timeBeforeProjectileImpact);
			Presentation.PresentationArtilleryStrikeController.ScheduleArtilleryStrikeHit(this, timeBeforeProjectileImpact);
		}

		private void OnArtilleryStrikeResult(ArtilleryStrikeReportAction action)
		{
			CurrentArtilleryStrikeState = PresentationArtilleryStrikeStatus.Result;
		}

		private void OnArtilleryStrikeResultAcknowledge(ArtilleryStrikeReportAction action)
		{
			CurrentArtilleryStrikeState = PresentationArtilleryStrikeStatus.ResultAcknowledge;
		}

		private void OnArtilleryStrikeEnded(ArtilleryStrikeReportAction action)
		{
			CurrentArtilleryStrikeState = PresentationArtilleryStrikeStatus.Finished;
		}

		private void Destroy()
		{
			CurrentArtilleryStrikeState = PresentationArtilleryStrikeStatus.Destroyed;
			ArtilleryStrikeProjectileImpactAction = null;
			ArtilleryStrikeGUID = SimulationEntityGUID.Zero;
		}

		private void TriggerArtilleryStrikeVisuals(out float timeBeforeProjectileImpact)
		{
			timeBeforeProjectileImpact = 0f;
			PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(AttackerArmyGUID);
			// Visuals are skipped unless the attacker army exists, has positive health, still
			// stands on the origin tile, is not locked by a battle, and has a loaded unit whose
			// definition has ability tag 16 set.
			if (army == null || army.GetHealthRatio() <= FixedPoint.Zero || army.WorldPosition.ToTileIndex() != OriginTileIndex || army.IsLockedByBattle || army.PresentationUnit == null || !army.PresentationUnit.IsLoaded || !army.PresentationUnit.UnitDefinition.TagAsAbilities[16])
			{
				return;
			}
			TriggerBombardAnimation(army);
			PrepareArtilleryStrikeFX(out var flightDuration, out var triggerDelay);
			Presentation.PresentationArtilleryStrikeController.ScheduleArtilleryStrikeProjectileLaunch(this, triggerDelay);
			// Impact time is launch delay plus flight time; a 0.6 s trigger delay and a 1.4 s
			// flight give a hit 2.0 s after bombing starts.
			timeBeforeProjectileImpact = triggerDelay + flightDuration;
		}

		private void TriggerBombardAnimation(PresentationArmy army)
		{
			// The pawn grid is turned to face the hex direction of the target, then every pawn's
			// attack state machine is put straight into a simple attack.
			WorldPosition a = new WorldPosition(TargetTileIndex);
			int hexagonAngleToPosition = army.WorldPosition.GetHexagonAngleToPosition(a);
			army.PresentationUnit.FlipPawnsGrid(hexagonAngleToPosition, FormationMoveBehaviour.Teleport, true, true, null, 5f);
			int count = army.PresentationUnit.Pawns.Count;
			for (int i = 0; i < count; i++)
			{
				army.PresentationUnit.Pawns[i].AttackFSM.TeleportToSimpleAttack();
			}
		}

		private void PrepareArtilleryStrikeFX(out float flightDuration, out float triggerDelay)
		{
			PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(AttackerArmyGUID);
			// Only the first pawn's main sub-pawn supplies the projectile, launch bones and attack
			// timing.
			PresentationPawn presentationPawn = army.PresentationUnit.Pawns[0];
			ProjectileAsset secondProjectile = presentationPawn.MainSubPawn.SecondProjectile;
			// Without a second projectile both outputs are 0 and projectileData is left as it was.
			if (secondProjectile == null)
			{
				flightDuration = 0f;
				triggerDelay = 0f;
				return;
			}
			MecanimEvent simpleAttackMecanimEvent = presentationPawn.MainSubPawn.SimpleAttackMecanimEvent;
			MecanimEventInterpreter mecanimEventInterpreter = presentationPawn.MainSubPawn.MecanimEventInterpreter;
			TRS positionBoneTRS = presentationPawn.MainSubPawn.GetBoneTRS(simpleAttackMecanimEvent.ParentNameToLaunchVFXPosition);
			Vector3 positionToLaunchVFX = simpleAttackMecanimEvent.PositionToLaunchVFX;
			TRS rotationBoneTRS = presentationPawn.MainSubPawn.GetBoneTRS(simpleAttackMecanimEvent.ParentNameToLaunchVFXRotation);
			Vector3 forwardToLaunchVFX = simpleAttackMecanimEvent.ForwardToLaunchVFX;
			Vector3 upToLaunchVFX = simpleAttackMecanimEvent.UpToLaunchVFX;
			// The launch point is the event's offset placed by the position bone, then brought
			// into the non-cyclic range using the world width so it matches the target taken from
			// ToVector3NoCyclicity.
			Vector3 position = positionBoneTRS.Transform(positionToLaunchVFX);
			position = TerrainHexagonMath.RemoveCyclicity(Snapshots.WorldSnapshot.PresentationData.WorldWidth, position);
			Vector3 direction = rotationBoneTRS.TransformNormal(forwardToLaunchVFX);
			Vector3 up = presentationPawn.transform.up;
			Vector3 targetTilePosition = new WorldPosition(TargetTileIndex).ToVector3NoCyclicity(true);
			float speed = secondProjectile.Speed;
			Vector3 targetPosition = targetTilePosition;
			Cyrotor.Hexagon.OffsetCoords offsetCoords = TerrainHexagonMath.PlanePositionToOffsetHex(targetTilePosition.ToXZVector2());
			float shoreElevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(TerrainHexagonMath.ShoreElevationStep);
			float elevation = Presentation.WorldMapProvider.WorldMapElevationProvider.GetElevation(offsetCoords);
			bool isLake = Presentation.WorldMapProvider.WorldMapTerrainTypeProvider.IsLake(offsetCoords);
			// The impact material is water when the target hex lies below shore elevation or is a
			// lake, otherwise ground; what gets stored is that material's hash code.
			int integer = ((elevation < shoreElevation || isLake) ? ((object)ProjectileAsset.WaterMaterial).GetHashCode() : ((object)ProjectileAsset.GroundMaterial).GetHashCode());
			// Straight-line time at constant speed: 20 units to the target at speed 10 give a
			// flight of 2 s.
			flightDuration = (position - targetPosition).magnitude / speed;
			// The launch waits until the attack clip reaches the event's normalized time: 0.3 of a
			// 2 s clip gives 0.6 s.
			triggerDelay = simpleAttackMecanimEvent.NormalizedTime * presentationPawn.MainSubPawn.SimpleAttackClipDuration;
			projectileData.Projectile = secondProjectile;
			projectileData.StartPosition = position;
			projectileData.Direction = direction;
			projectileData.Up = up;
			projectileData.TargetPosition = targetPosition;
			projectileData.FlightDuration = flightDuration;
			projectileData.ImpactMaterialHash = integer;
			projectileData.TrajectoryType = PresentationProjectileManager.ProjectileTrajectory.Ballistics;
		}

		private void OnProjectileImpact()
		{
			// The result acknowledgement is posted on every impact, before any health handling.
			orderArtilleryStrikeResultAcknowledge.EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			SandboxManager.PostOrder(orderArtilleryStrikeResultAcknowledge);
			Presentation.PresentationBattleReportController.TryGetBattle(artilleryStrikeReport.BattleGUID, out var presentationBattle);
			// In a battle, the stored ArtilleryStrikeBattleReportAction is passed by reference to
			// the battle's OnStrikeHit and army health is left to the battle.
			if (presentationBattle != null)
			{
				presentationBattle.OnStrikeHit(ref ArtilleryStrikeBattleReportAction);
				return;
			}
			// Outside a battle, health comes from the first Bombing action; if there is none, no
			// army is touched.
			int bombingActionIndex = -1;
			int artilleryStrikeActionCount = artilleryStrikeReport.ArtilleryStrikeActionCount;
			for (int i = 0; i < artilleryStrikeActionCount; i++)
			{
				if (artilleryStrikeReport[i].Type == ArtilleryStrikeReportActionTypes.Bombing)
				{
					bombingActionIndex = i;
					break;
				}
			}
			int entityInfoCount = ((bombingActionIndex >= 0) ? artilleryStrikeReport[bombingActionIndex].ArtilleryStrikeEntityInfo.Length : 0);
			for (int j = 0; j < entityInfoCount; j++)
			{
				ref ArtilleryStrikeReportEntityInfo entityInfo = ref artilleryStrikeReport[bombingActionIndex].ArtilleryStrikeEntityInfo[j];
				PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(entityInfo.EntityGuid);
				if (!(army == null))
				{
					// When the army's live HealthRatio already equals the reported value, the
					// override is cleared with -1; otherwise the reported value is shown through
					// the override.
					if (army.ArmyInfo.HealthRatio == entityInfo.HealthRatio)
					{
						army.HealthRatioOverride = -1f;
					}
					else
					{
						army.HealthRatioOverride = (float)entityInfo.HealthRatio;
					}
				}
			}
		}

		private void TriggerArtilleryStrikeFX()
		{
			// Uses the data cached by PrepareArtilleryStrikeFX, so it must run after that method
			// for this strike.
			PresentationProjectileManager.Instance.LaunchProjectile(projectileData.Projectile, projectileData.StartPosition, projectileData.Direction, projectileData.Up, projectileData.TargetPosition, projectileData.FlightDuration, projectileData.ImpactMaterialHash, projectileData.TrajectoryType);
		}
	}
}
