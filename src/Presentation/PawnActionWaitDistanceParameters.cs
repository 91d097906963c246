/*
 * Input for PawnActionWaitDistance: two transforms whose positions are compared by straight-line
 * distance, the threshold, and whether to stop when the pawn stops moving.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	internal class PawnActionWaitDistanceParameters : PresentationChoreographyActionParameters
	{
		public Transform Transform1;
		public Transform Transform2;
		public float Distance;
		public bool StopIfNotMoving;
		
		public PawnActionWaitDistanceParameters(Transform transform1, Transform transform2, float distance, bool stopIfNotMoving)
		{
			Transform1 = transform1;
			Transform2 = transform2;
			Distance = distance;
			StopIfNotMoving = stopIfNotMoving;
		}
	}
}
