using System;

namespace Cyrotor.Mercury.Animation
{
	/// <summary>
	/// What a pawn's model holds, as far as its animation and choreography care.
	/// </summary>
	[Flags]
	public enum PawnContentFlags
	{
		None = 0,

		/// <summary>
		/// The pawn carries a long weapon (a spear, a pike).
		/// </summary>
		LongWeapon = 1 << 0,

		/// <summary>
		/// The pawn shoots on a curved trajectory (a bow), so targets raise their shields upward.
		/// </summary>
		CurvedTrajectory = 1 << 1,

		/// <summary>
		/// The pawn carries a shield.
		/// </summary>
		Shield = 1 << 2,

		/// <summary>
		/// The pawn fights (as opposed to the servants of a pawn made of several).
		/// </summary>
		Fighter = 1 << 3,

		/// <summary>
		/// The pawn plays its animations in step with the other pawns.
		/// </summary>
		FrameSync = 1 << 4
	}
}
