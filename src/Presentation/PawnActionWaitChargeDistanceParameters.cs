/*
 * Holds the defender and the distance before the path end at which PawnActionWaitChargeDistance
 * stops waiting.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitChargeDistanceParameters : PresentationChoreographyActionParameters
	{
		public PresentationPawn Defender;
		public float TriggerChargeDistance;
		
		public PawnActionWaitChargeDistanceParameters(PresentationPawn defender, float triggerChargeDistance)
		{
			Defender = defender;
			TriggerChargeDistance = triggerChargeDistance;
		}
	}
}
