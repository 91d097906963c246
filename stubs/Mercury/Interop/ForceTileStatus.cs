// Stand-in for the game's interop type ForceTileStatus.
namespace Cyrotor.Mercury.Interop
{
	public struct ForceTileStatus
	{
		public Cyrotor.Mercury.Simulation.VisibilityStatus Status;

		public int TileIndex;

		public int EmpireIndex;

		public ForceTileStatus(Cyrotor.Mercury.Simulation.VisibilityStatus status, int tileIndex, int empireIndex)
		{
			this.Status = status;
			this.TileIndex = tileIndex;
			this.EmpireIndex = empireIndex;
		}
	}
}
