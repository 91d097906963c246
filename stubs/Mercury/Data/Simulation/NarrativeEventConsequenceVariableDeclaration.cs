// Stand-in for the game's data NarrativeEventConsequenceVariableDeclaration.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarrativeEventConsequenceVariableDeclaration
	{
		public string VariableName;
	}
}
