// Stand-in for the game's AI data DebugControl.
namespace Cyrotor.Mercury.Data.AI
{
	public static class DebugControl
	{
		public enum DiplomaticAnalysisType
		{
			None = 0,
			RelationState = 1,
			RapportScore = 2,
			SuperiorityScore = 3,
		}
	}
}
