/*
 * Carries the chain RLUDS timeline that PawnActionUpdateChainRLUDSChoreography plays and removes
 * events from.
 */
using Cyrotor.Mercury.Sandbox;
using UnityEngine;
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionUpdateChainRLUDSChoreographyParameters : PresentationChoreographyActionParameters
	{
		public ChainRLUDSTimeline Timeline;
		
		public PawnActionUpdateChainRLUDSChoreographyParameters(ref ChainRLUDSTimeline timeline)
		{
			Timeline = timeline;
		}
	}
}
