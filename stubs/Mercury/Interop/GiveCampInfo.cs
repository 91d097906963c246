// Stand-in for the game's interop type GiveCampInfo.
namespace Cyrotor.Mercury.Interop
{
	public struct GiveCampInfo
	{
		public int SettlementInfoIndex;

		public Cyrotor.Mercury.Simulation.FailureFlags FailureFlags;
	}
}
