/*
 * Parameters for the tag wait: which state tag to look for, on which sub-pawns, with what
 * capability and match mode.
 */
namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor;
	using Cyrotor.Mercury.Data.World;
	using Cyrotor.Mercury.UI;
	using Cyrotor.UI;
	using UnityEngine;

	public class PawnActionWaitStateWithTagParameters : PresentationChoreographyActionParameters
	{
		public int TagID;
		public PresentationSubPawn[] SubPawns;
		/// <summary>
		/// Passed alongside SubPawns rather than taken from the array's length.
		/// </summary>
		public int SubPawnsCount;
		public PawnAnimationCapability RequiredCapability;
		public TagMatchType Flag;
		public bool TimeOut;
		public bool IdIsTag;
		/// <summary>
		/// The field initializers are always replaced, since the only constructor assigns every
		/// field; the real defaults are its optional arguments.
		/// </summary>
		public bool AllSubPawns = true;

		public PawnActionWaitStateWithTagParameters(int tagID, PresentationSubPawn[] subPawns, int subPawnsCount, PawnAnimationCapability requiredCapability, TagMatchType flag = TagMatchType.CurrentState, bool timeOut = false, bool idIsTag = true, bool allSubPawns = true)
		{
			TagID = tagID;
			SubPawns = subPawns;
			SubPawnsCount = subPawnsCount;
			RequiredCapability = requiredCapability;
			Flag = flag;
			TimeOut = timeOut;
			IdIsTag = idIsTag;
			AllSubPawns = allSubPawns;
		}
	}
}
