/*
 * Gives battle preview units the lowest audio score in every case, ignoring camera, visibility and
 * selection.
 */
namespace Cyrotor.Mercury.Audio
{
	using Mercury.Presentation;
	using Cyrotor.AI.Heuristics;
	using UnityEngine;
	using UnityEngine.Scripting;
	
	[RequireComponent(typeof(PresentationBattlePreviewUnit))]
	public class BattlePreviewUnitAudioScaleMaster : AudioScaleMaster<PresentationBattlePreviewUnit>
	{
		protected override HeuristicFloat ComputeAudioScore(ref AudioScoreHelper.SharedContext sharedContext)
		{
			return AudioScoreHelper.LowestScore;
		}
	}
}
