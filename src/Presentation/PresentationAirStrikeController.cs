/*
 * Mirrors the simulation's air strike reports as a list of PresentationAirStrike objects and
 * advances them each frame. New reports come in through the snapshot's data-changed event and
 * through one extra pass on the first presentation change. Each report not yet tracked becomes a
 * strike whose ActionExecuted is forwarded as AirStrikeActionExecuted. OnUpdate synchronizes and
 * updates every strike, then drops those whose guid has become Zero. AirStrikesCollectionChanged
 * is raised on each addition or removal, and the lookups find strikes by guid, target position,
 * attacker unit or defender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationAirStrikeController : PresentationController
	{
		private List<PresentationAirStrike> airStrikes = new List<PresentationAirStrike> { };

		public List<PresentationAirStrike> AirStrikes => airStrikes;

		public override IEnumerator DoStart()
		{
			OnPresentationControllerStarting();
			Snapshots.AirStrikeReportSnapshot.PresentationDataChanged += AirStrikeReportSnapshot_PresentationDataChanged;
			// The handler unsubscribes itself on its first call, so it only ever runs one extra
			// sync of the snapshot.
			Presentation.PresentationChange += Presentation_PresentationChange;
			// Registering here makes this controller reachable as
			// PresentationAirStrikeReportController; DoShutdown clears it again.
			Presentation.PresentationAirStrikeReportController = this;
			OnPresentationControllerStarted();
			yield break;
		}

		public override IEnumerator DoShutdown()
		{
			Snapshots.AirStrikeReportSnapshot.PresentationDataChanged -= AirStrikeReportSnapshot_PresentationDataChanged;
			Presentation.PresentationAirStrikeReportController = null;
			OnPresentationControllerShutdown();
			yield break;
		}

		public event Action AirStrikesCollectionChanged;

		public event Action<PresentationAirStrike> AirStrikeActionExecuted;

		/// <summary>
		/// Linear scan by guid; the out value is null when no tracked strike matches.
		/// </summary>
		public bool TryGetAirStrike(SimulationEntityGUID airStrikeGuid, out PresentationAirStrike presentationAirStrikeReport)
		{
			int count = airStrikes.Count;
			for (int i = 0; i < count; i++)
			{
				if (airStrikes[i].AirStrikeGuid == airStrikeGuid)
				{
					presentationAirStrikeReport = airStrikes[i];
					return true;
				}
			}
			presentationAirStrikeReport = null;
			return false;
		}

		public PresentationAirStrike GetAirStrikeAt(WorldPosition worldPosition)
		{
			int count = airStrikes.Count;
			for (int i = 0; i < count; i++)
			{
				// The <= comparison relies on the status enum's declared order: only strikes at
				// Preparation or an earlier state match, so strikes already past preparation are
				// ignored.
				if (airStrikes[i].CurrentAirStrikeState <= PresentationAirStrikeStatus.Preparation && airStrikes[i].TargetPosition == worldPosition)
				{
					return airStrikes[i];
				}
			}
			return null;
		}

		public PresentationAirStrike GetAirStrikeFromAttackerUnit(PresentationAirUnit airUnit)
		{
			int count = airStrikes.Count;
			for (int i = 0; i < count; i++)
			{
				PresentationAirStrike presentationAirStrike = airStrikes[i];
				// Uses the same state filter as GetAirStrikeAt and returns the first pending
				// strike that lists this air unit among its attackers, or null.
				if (presentationAirStrike.CurrentAirStrikeState <= PresentationAirStrikeStatus.Preparation && presentationAirStrike.ContainsAttackerAirUnitWithGUID(airUnit.SimulationEntityGuid))
				{
					return airStrikes[i];
				}
			}
			return null;
		}

		public PresentationAirStrike GetAirStrike(SimulationEntityGUID airStrikeGuid)
		{
			int count = airStrikes.Count;
			for (int i = 0; i < count; i++)
			{
				if (airStrikes[i].AirStrikeGuid == airStrikeGuid)
				{
					return airStrikes[i];
				}
			}
			return null;
		}

		public bool IsAirStrikeInProgress(SimulationEntityGUID battleGUID)
		{
			for (int airStrikeIndex = airStrikes.Count - 1; airStrikeIndex >= 0; airStrikeIndex--)
			{
				// The given guid is matched against the defender's MainEntityGUID, not the
				// strike's own guid, and a strike counts only while below Finished and not
				// WaitingForBattleAction.
				if (airStrikes[airStrikeIndex].Defender.MainEntityGUID == battleGUID && airStrikes[airStrikeIndex].CurrentAirStrikeState < PresentationAirStrikeStatus.Finished && !airStrikes[airStrikeIndex].WaitingForBattleAction)
				{
					return true;
				}
			}
			return false;
		}

		public void ScheduleAirStrikeHit(PresentationAirStrike airStrike, float delay)
		{
			// StrikeScheduled turns repeat calls into no-ops, so the impact action runs at most
			// once per strike even if this is called again on later frames.
			if (!airStrike.StrikeScheduled)
			{
				// A delay of zero or less runs the impact at once instead of going through the
				// base controller's DelayCall.
				if (delay > 0f)
				{
					DelayCall(airStrike.AirStrikeProjectileImpactAction, delay);
				}
				else
				{
					airStrike.AirStrikeProjectileImpactAction();
				}
				airStrike.StrikeScheduled = true;
			}
		}

		internal override void OnUpdate()
		{
			if (status != PresentationControllerStatusEnum.Started)
			{
				return;
			}
			// Walking backwards lets RemoveAt drop the current entry without shifting strikes not
			// yet visited.
			int airStrikeIndex = airStrikes.Count - 1;
			while (airStrikeIndex >= 0)
			{
				PresentationAirStrike presentationAirStrike = airStrikes[airStrikeIndex];
				presentationAirStrike.Synchronize();
				presentationAirStrike.OnUpdate();
				// A Zero guid after Synchronize and OnUpdate marks a finished strike; its handler
				// is detached before removal so the dropped object no longer feeds
				// AirStrikeActionExecuted.
				if (presentationAirStrike.AirStrikeGuid == SimulationEntityGUID.Zero)
				{
					presentationAirStrike.ActionExecuted -= AirStrikeReport_AirStrikeReportActionExecuted;
					airStrikes.RemoveAt(airStrikeIndex);
					if (this.AirStrikesCollectionChanged != null)
					{
						this.AirStrikesCollectionChanged();
					}
				}
				airStrikeIndex--;
			}
		}

		internal override void OnLateUpdate()
		{
			if (status == PresentationControllerStatusEnum.Started)
			{
				int count = airStrikes.Count;
				for (int i = 0; i < count; i++)
				{
					airStrikes[i].OnLateUpdate();
				}
			}
		}

		private void Presentation_PresentationChange(PresentationChangeEventArgs e)
		{
			Presentation.PresentationChange -= Presentation_PresentationChange;
			AirStrikeReportSnapshot_PresentationDataChanged();
		}

		private void AirStrikeReport_AirStrikeReportActionExecuted(PresentationAirStrike presentationAirStrikeReport)
		{
			if (this.AirStrikeActionExecuted != null)
			{
				this.AirStrikeActionExecuted(presentationAirStrikeReport);
			}
		}

		private void AirStrikeReportSnapshot_PresentationDataChanged()
		{
			int airStrikeReportCount = Snapshots.AirStrikeReportSnapshot.PresentationData.AirStrikeReportCount;
			for (int i = 0; i < airStrikeReportCount; i++)
			{
				AirStrikeReport report = Snapshots.AirStrikeReportSnapshot.PresentationData[i];
				// Reports past Finished are skipped, and the guid check keeps a report seen on
				// several snapshot changes from being added twice.
				if (report.SimulationAirStrikeState <= AirStrikeStatus.Finished && !TryGetAirStrike(report.AirStrikeGuid, out var _))
				{
					PresentationAirStrike presentationAirStrike = new PresentationAirStrike(report);
					airStrikes.Add(presentationAirStrike);
					presentationAirStrike.ActionExecuted += AirStrikeReport_AirStrikeReportActionExecuted;
					if (this.AirStrikesCollectionChanged != null)
					{
						this.AirStrikesCollectionChanged();
					}
				}
			}
		}
	}
}
