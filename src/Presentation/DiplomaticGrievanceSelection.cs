/*
 * Pairs an empire index with a grievance index; None sets both to -1.
 */
namespace Cyrotor.Mercury.Presentation
{
	public struct DiplomaticGrievanceSelection
	{
		public int EmpireIndex;
		public int GrievanceIndex;
		public static DiplomaticGrievanceSelection None = new DiplomaticGrievanceSelection() { EmpireIndex = -1, GrievanceIndex = -1 };
    }
}
