// Stand-in for the game's data TileFeedbackDefinition.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class TileFeedbackDefinition
	{
	}
}
