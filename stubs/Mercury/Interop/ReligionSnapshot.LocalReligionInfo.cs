// Stand-in for the game's interop type ReligionSnapshot.LocalReligionInfo.
namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionSnapshot
	{
		public struct LocalReligionInfo
		{
			public int ReligionIndex;

			public bool IsInReformation;

			public int ReformationRemainingTurns;

			public Cyrotor.FixedPoint FollowersCountInLocalEmpire;

			public int FollowersThresholdToNextTenet;
		}
	}
}
