// Stand-in for the game's scenario settings of tutorials.
using Cyrotor.Mercury.Data.Tutorial;

namespace Cyrotor.Mercury.Data.Scenario
{
	public class TutorialSettings
	{
		public bool IsTutorialDefinitionValid(TutorialElementDefinition tutorialElementDefinition)
		{
			return tutorialElementDefinition != null;
		}
	}
}
