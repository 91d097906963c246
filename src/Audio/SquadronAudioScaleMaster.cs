/*
 * Gives squadrons the lowest audio score in every case, ignoring camera, visibility and selection.
 */
namespace Cyrotor.Mercury.Audio
{
	using Mercury.Presentation;
	using Cyrotor.AI.Heuristics;
	using UnityEngine;
	using UnityEngine.Scripting;
	
	[RequireComponent(typeof(PresentationSquadron))]
	public class SquadronAudioScaleMaster : AudioScaleMaster<PresentationSquadron>
	{
		protected override HeuristicFloat ComputeAudioScore(ref AudioScoreHelper.SharedContext sharedContext)
		{
			return AudioScoreHelper.LowestScore;
		}
	}
}
