/*
 * Parameters for the turn-end wait; the default None accepts any rotation type rather than one in
 * particular.
 */
namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor;
	using Cyrotor.Mercury.Data;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Simulation;
	using UnityEngine;

	public class PawnActionWaitTurnEndParameters : PresentationChoreographyActionParameters
	{
		public PawnRotationType RotationType;

		public PawnActionWaitTurnEndParameters(PawnRotationType rotationType = PawnRotationType.None)
		{
			RotationType = rotationType;
		}
	}
}
