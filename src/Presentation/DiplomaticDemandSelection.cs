/*
 * Pairs an empire index with a demand index; None sets both to -1.
 */
namespace Cyrotor.Mercury.Presentation
{
	public struct DiplomaticDemandSelection
	{
		public int EmpireIndex;
		public int DemandIndex;
        public static DiplomaticDemandSelection None = new DiplomaticDemandSelection() { EmpireIndex = -1, DemandIndex = -1 };
    }
}
