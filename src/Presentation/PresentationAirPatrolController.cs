/*
 * Keeps the air formations, one per squadron GUID, and drives them from the presentation update
 * loop. DoStart registers the controller on the shared Presentation object and DoShutdown clears
 * it, so other presentation code reaches formations through
 * Presentation.PresentationAirPatrolController. Formations are created or reused by squadron GUID,
 * initialized on each create call, and released and removed by GUID. OnUpdate and OnLateUpdate
 * forward to every formation only while the controller status is Started. A private restore path
 * rebuilds a formation for an air strike's attacking squadron with a given status.
 */
namespace Cyrotor.Mercury.Presentation
{
	using System.Collections.Generic;
	using UnityEngine;
	using Cyrotor;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Sandbox;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.Mercury.Terrain;
	using Cyrotor.Mercury.UI;
	using Hexagon;
	using Cyrotor.UI;
	using Cyrotor.Graphics.Trackers;

	public class PresentationAirPatrolController : PresentationController
	{
		public override System.Collections.IEnumerator DoStart()
		{
			OnPresentationControllerStarting();
			Presentation.PresentationAirPatrolController = this;
			OnPresentationControllerStarted();
			yield break;
		}

		public override System.Collections.IEnumerator DoShutdown()
		{
			Presentation.PresentationAirPatrolController = null;
			OnPresentationControllerShutdown();
			yield break;
		}

		#region PresentationAirFormation Getters
		/// <summary>
		/// Linear search by squadron GUID that returns the first match;
		/// CreatePresentationAirFormation relies on this to reuse an entry instead of adding a
		/// second one for the same squadron.
		/// </summary>
		public bool TryGetPresentationAirFormation(SimulationEntityGUID squadronGUID, out PresentationAirFormation presentationAirFormation)
		{
			for (int i = 0, count = this.presentationAirFormations.Count; i < count; i++)
			{
				if (this.presentationAirFormations[i].SquadronGuid == squadronGUID)
				{
					presentationAirFormation = this.presentationAirFormations[i];
					return true;
				}
			}
			presentationAirFormation = null;
			return false;
		}

		public PresentationAirFormation CreatePresentationAirFormation(SimulationEntityGUID squadronGUID)
		{
			var squadron = Presentation.PresentationEntityFactoryController.GetSquadron(squadronGUID);
			PresentationAirFormation presentationAirFormation = null;
			if (this.TryGetPresentationAirFormation(squadronGUID, out presentationAirFormation) == false)
			{
				presentationAirFormation = new PresentationAirFormation(squadronGUID);
				this.presentationAirFormations.Add(presentationAirFormation);
			}
			// Runs on both new and reused formations, so calling create again for the same
			// squadron reinitializes the existing formation rather than adding a duplicate.
			presentationAirFormation.InitializePresentationAirFormation();
			return presentationAirFormation;
		}

		/// <summary>
		/// Does nothing when no formation matches the GUID; otherwise the formation releases its
		/// own resources before it is taken out of the list.
		/// </summary>
		public void ReleasePresentationAirFormation(SimulationEntityGUID squadronGUID)
		{
			PresentationAirFormation presentationAirFormation = null;
			if (this.TryGetPresentationAirFormation(squadronGUID, out presentationAirFormation) == false)
			{
				return;
			}
			presentationAirFormation.Release();
			this.presentationAirFormations.Remove(presentationAirFormation);
		}
		#endregion

		internal override void OnUpdate()
		{
			// Formations are ticked only while the controller status is Started, so nothing is
			// forwarded before start completes or after shutdown.
			if (status != PresentationControllerStatusEnum.Started)
				return;
			var cachedPresentationAirFormations = this.presentationAirFormations;
			for (int i = 0, count = cachedPresentationAirFormations.Count; i < count; i++)
			{
				cachedPresentationAirFormations[i].OnUpdate();
			}
		}

		internal override void OnLateUpdate()
		{
			if (status != PresentationControllerStatusEnum.Started)
				return;
			var cachedPresentationAirFormations = this.presentationAirFormations;
			for (int i = 0, count = cachedPresentationAirFormations.Count; i < count; i++)
			{
				cachedPresentationAirFormations[i].OnLateUpdate();
			}
		}

		private List<PresentationAirFormation> presentationAirFormations = new List<PresentationAirFormation>();

		/// <summary>
		/// Returns silently when the air strike report is unknown or its attacking squadron no
		/// longer exists. Unlike CreatePresentationAirFormation, the new formation only gets the
		/// given status and is not passed through InitializePresentationAirFormation.
		/// </summary>
		private void RestorePresentationAirFormation(SimulationEntityGUID airStrikeGUID, PresentationAirFormation.Status status)
		{
			PresentationAirStrike presentationAirStrike;
			if (!Presentation.PresentationAirStrikeReportController.TryGetAirStrike(airStrikeGUID, out presentationAirStrike))
			{
				return;
			}

			var attackingSquadronGuid = presentationAirStrike.Attacker.MainEntityGUID;
			PresentationSquadron squadron = Presentation.PresentationEntityFactoryController.GetSquadron(attackingSquadronGuid);
			if (squadron == null)
			{
				return;
			}

			PresentationAirFormation presentationAirFormation = null;
			if (!this.TryGetPresentationAirFormation(attackingSquadronGuid, out presentationAirFormation))
			{
				presentationAirFormation = new PresentationAirFormation(attackingSquadronGuid);
				presentationAirFormation.CurrentStatus = status;
				this.presentationAirFormations.Add(presentationAirFormation);
			}
			else
			{
				// An existing formation for the squadron is left untouched, including its status;
				// this branch only logs.
				Cyrotor.Diagnostics.LogError("RestorePresentationAirFormation tried to create an existing AirFormation!");
			}
		}
	}
}
