// Stand-in for the game's interop type PollutionSnapshot.PollutionParticipant.
namespace Cyrotor.Mercury.Interop
{
	public partial class PollutionSnapshot
	{
		public struct PollutionParticipant
		{
			public int EmpireIndex;

			public Cyrotor.FixedPoint PollutionNet;

			public Cyrotor.FixedPoint PollutionStock;
		}
	}
}
