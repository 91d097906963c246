/*
 * Editor-created Unity asset holding two turn-count settings, each defaulting to two.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	[CreateAssetMenu(fileName = "PresentationTutorialControllerSettings", menuName = "Mercury/Production/PresentationTutorialController settings", order = 3)]
	public class PresentationTutorialControllerSettings : ScriptableObject
	{
		public int TurnBeforeReminder = 2;

		public int TurnBetweenTutorialsPerDomain = 2;
	}
}
