/*
 * Scores a battle unit's audibility from where it is relative to the camera and how it relates to
 * the focused battle and the selection. A unit with no battle, or on a tile that is not visible,
 * gets the lowest score. Otherwise the score starts at 0.5, takes a distance penalty, and is then
 * adjusted for focus, selection and participation before being clamped to 0–1.
 */
namespace Cyrotor.Mercury.Audio
{
	using Interop;
	using Mercury.Presentation;
	using Simulation;
	using Cyrotor.AI.Heuristics;
	using UnityEngine;
	using UnityEngine.Scripting;
	
	[RequireComponent(typeof(PresentationBattleUnit))]
	public class BattleUnitAudioScaleMaster : AudioScaleMaster<PresentationBattleUnit>
	{
		protected override HeuristicFloat ComputeAudioScore(ref AudioScoreHelper.SharedContext sharedContext)
		{
			if (context.PresentationBattle == null)
			{
				return AudioScoreHelper.LowestScore;
			}
			Vector3 position = contextTransform.position;
			if (!AudioScoreHelper.IsVisible(ref position))
			{
				return AudioScoreHelper.LowestScore;
			}
			HeuristicFloat heuristicFloat = new HeuristicFloat(HeuristicFloat.Type.ValueBased, 0.5f, sharedContext.NoAudioScoreDebug);
			if (AudioScoreHelper.IsInViewport(ref position, ref sharedContext, out var viewportPosition))
			{
				HeuristicFloat onScreenPenalty = new HeuristicFloat(HeuristicFloat.Type.ValueBased, 0f, sharedContext.NoAudioScoreDebug);
				// The on-screen penalty is -0.5 × d², where d is the distance to the focal point
				// normalized to the screen. For example, d = 0.6 gives -0.18, and it never goes
				// below -0.5.
				onScreenPenalty.Add(AudioScoreHelper.GetFrustumNormalizedDistanceFromCameraFocalPoint(ref position, ref sharedContext));
				onScreenPenalty.Power(2f);
				onScreenPenalty.Multiply(-0.5f);
				heuristicFloat.Boost(onScreenPenalty);
			}
			else
			{
				HeuristicFloat offScreenPenalty = new HeuristicFloat(HeuristicFloat.Type.ValueBased, 0f, sharedContext.NoAudioScoreDebug);
				// The off-screen penalty is -0.5 × (d² + 1) with d normalized to the map, which
				// ranges from -0.5 to -1, so an off-screen unit is penalized at least as much as
				// any on-screen one.
				offScreenPenalty.Add(AudioScoreHelper.GetWorldNormalizedDistanceFromCameraFocalPoint(ref position, ref sharedContext));
				offScreenPenalty.Power(2f);
				offScreenPenalty.Add(1f);
				offScreenPenalty.Multiply(-0.5f);
				heuristicFloat.Boost(offScreenPenalty);
			}
			if (AudioScoreHelper.IsBattleFocused(context.PresentationBattle))
			{
				if (AudioScoreHelper.IsUnitSelected(context))
				{
					heuristicFloat.Boost(0.4f);
				}
				// Targeting and being targeted are exclusive here: a unit with a target gets 0.8,
				// and only a unit without one can get 0.6.
				if (context.TargetUnit != null)
				{
					heuristicFloat.Boost(0.8f);
				}
				else if (context.TargetedByUnit != null)
				{
					heuristicFloat.Boost(0.6f);
				}
			}
			else
			{
				if (AudioScoreHelper.IsAnythingSelected())
				{
					heuristicFloat.Boost(-0.7f);
				}
				else
				{
					heuristicFloat.Boost(-0.4f);
				}

				// Battles the local empire takes no part in are pushed further down.
				if (context.PresentationBattle.GetRoleFor(AudioScoreHelper.LocalEmpireIndex) == BattleGroupRoleType.None)
				{
					heuristicFloat.Boost(-0.8f);
				}
			}
			heuristicFloat.Clamp01();
			return heuristicFloat;
		}
	}
}
