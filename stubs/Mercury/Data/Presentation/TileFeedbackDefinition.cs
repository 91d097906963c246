// Stand-in for the game's data TileFeedbackDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Presentation
{
	public class TileFeedbackDefinition : DatatableElement
	{
	}
}
