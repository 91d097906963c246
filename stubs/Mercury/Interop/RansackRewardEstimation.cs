// Stand-in for the game's interop estimation of a ransack reward.
namespace Cyrotor.Mercury.Interop
{
	public struct RansackRewardEstimation
	{
		public Cyrotor.FixedPoint Minimum;

		public Cyrotor.FixedPoint Maximum;
	}
}
