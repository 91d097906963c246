/*
 * Keeps a list of presentation artillery strikes in step with the artillery strike report
 * snapshot. DoStart subscribes to snapshot data changes and to one presentation change, then
 * registers this controller globally. Each snapshot pass adds a strike for each unseen report in a
 * low enough state. Each update synchronizes every strike and drops any whose GUID has become
 * zero. Strike action events are relayed through ArtilleryStrikeActionExecuted, and the two
 * schedule methods fire the launch or impact action once while the strike's flag stays set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>Used to handle the lifetime and decisions of provided objects.</summary>
	public class PresentationArtilleryStrikeController : PresentationController
	{
		public event Action ArtilleryStrikesCollectionChanged;
		public event Action<PresentationArtilleryStrike> ArtilleryStrikeActionExecuted;

		public List<PresentationArtilleryStrike> ArtilleryStrikes
		{
			get { return this.artilleryStrikes; }
		}

		public override IEnumerator DoStart()
		{
			this.OnPresentationControllerStarting();

			// Snapshots subscriptions
			Snapshots.ArtilleryStrikeReportSnapshot.PresentationDataChanged += this.ArtilleryStrikeReportSnapshot_PresentationDataChanged;

			// Events subscriptions

			Presentation.PresentationChange += this.Presentation_PresentationChange;

			// Data initializations
			Presentation.PresentationArtilleryStrikeController = this;

			this.OnPresentationControllerStarted();

			yield break;
		}

		public override IEnumerator DoShutdown()
		{
			// Global data
			Presentation.PresentationArtilleryStrikeController = null;

			this.OnPresentationControllerShutdown();

			// Snapshots unsubscriptions
			Snapshots.ArtilleryStrikeReportSnapshot.PresentationDataChanged -= this.ArtilleryStrikeReportSnapshot_PresentationDataChanged;

			yield break;
		}

		public bool TryGetArtilleryStrike(SimulationEntityGUID artilleryStrikeGuid, out PresentationArtilleryStrike presentationArtilleryStrikeReport)
		{
			// Linear search by GUID, so the cost grows with the number of live strikes; returns
			// the first match.
			int count = this.artilleryStrikes.Count;
			for (int index = 0; index < count; index++)
			{
				if (this.artilleryStrikes[index].ArtilleryStrikeGUID == artilleryStrikeGuid)
				{
					presentationArtilleryStrikeReport = this.artilleryStrikes[index];
					return true;
				}
			}

			presentationArtilleryStrikeReport = null;
			return false;
		}

		public void ScheduleArtilleryStrikeProjectileLaunch(PresentationArtilleryStrike artilleryStrike, float delay)
		{
			// The flag is set only after the action has been called or queued, so an immediate
			// launch runs before the strike is marked as scheduled.
			if (artilleryStrike.FxScheduled != true)
			{
				// A zero or negative delay runs the launch action at once instead of queuing it.
				if (delay > 0.0f)
				{
					this.DelayCall(artilleryStrike.ArtilleryStrikeProjectileLaunchAction, delay);
				}
				else
				{
					artilleryStrike.ArtilleryStrikeProjectileLaunchAction();
				}

				artilleryStrike.FxScheduled = true;
			}
		}

		public void ScheduleArtilleryStrikeHit(PresentationArtilleryStrike artilleryStrike, float delay)
		{
			// Same guard as the launch path, using the separate hit flag, so launch and impact are
			// each scheduled independently.
			if (artilleryStrike.HitScheduled != true)
			{
				if (delay > 0.0f)
				{
					this.DelayCall(artilleryStrike.ArtilleryStrikeProjectileImpactAction, delay);
				}
				else
				{
					artilleryStrike.ArtilleryStrikeProjectileImpactAction();
				}

				artilleryStrike.HitScheduled = true;
			}
		}

		internal override void OnUpdate()
		{
			if (this.status != PresentationControllerStatusEnum.Started)
			{
				return;
			}

			// Walks backwards so that RemoveAt does not shift strikes that have not been visited
			// yet.
			for (int index = this.artilleryStrikes.Count - 1; index >= 0; index--)
			{
				PresentationArtilleryStrike artilleryStrike = this.artilleryStrikes[index];
				artilleryStrike.Synchronize();

				// A strike whose GUID reads zero after Synchronize is treated as finished and
				// removed.
				if (artilleryStrike.ArtilleryStrikeGUID == (SimulationEntityGUID)0UL)
				{
					// Unsubscribes before removal so the dropped strike no longer reaches
					// ArtilleryStrikeActionExecuted.
					artilleryStrike.ActionExecuted -= ArtilleryStrikeReport_ArtilleryStrikeReportActionExecuted;
					this.artilleryStrikes.RemoveAt(index);
					this.ArtilleryStrikesCollectionChanged?.Invoke();
				}
			}
		}

		private void Presentation_PresentationChange(PresentationChangeEventArgs eventArgs)
		{
			// Handles only the first presentation change, then pulls the snapshot once so that
			// reports already present are picked up without waiting for a data change.
			Presentation.PresentationChange -= this.Presentation_PresentationChange;

			this.ArtilleryStrikeReportSnapshot_PresentationDataChanged();
		}

		private void ArtilleryStrikeReport_ArtilleryStrikeReportActionExecuted(PresentationArtilleryStrike presentationArtilleryStrikeReport)
		{
			this.ArtilleryStrikeActionExecuted?.Invoke(presentationArtilleryStrikeReport);
		}

		private void ArtilleryStrikeReportSnapshot_PresentationDataChanged()
		{
			int count = Snapshots.ArtilleryStrikeReportSnapshot.PresentationData.ArtilleryStrikeReportCount;
			for (int index = 0; index < count; index++)
			{
				ArtilleryStrikeReport artilleryStrikeReport = Snapshots.ArtilleryStrikeReportSnapshot.PresentationData[index];
				// Only reports with a state value of 5 or below that are not yet tracked create a
				// strike, which keeps snapshot passes from adding duplicates.
				if ((int)artilleryStrikeReport.SimulationArtilleryStrikeState <= 5 && 
				    this.TryGetArtilleryStrike(artilleryStrikeReport.ArtilleryStrikeGUID, out _) != true)
				{
					PresentationArtilleryStrike presentationArtilleryStrike = new PresentationArtilleryStrike(artilleryStrikeReport);
					this.artilleryStrikes.Add(presentationArtilleryStrike);

					presentationArtilleryStrike.ActionExecuted += this.ArtilleryStrikeReport_ArtilleryStrikeReportActionExecuted;
					this.ArtilleryStrikesCollectionChanged?.Invoke();
				}
			}
		}

		private List<PresentationArtilleryStrike> artilleryStrikes = new List<PresentationArtilleryStrike>();
	}
}
