// Stand-in for the game's data TutorialElementDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TutorialElementDefinition : DatatableElement
	{
	}
}
