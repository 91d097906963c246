// Stand-in for the game's data CircleWorldArea.
namespace Cyrotor.Mercury.Data.Audio
{
	public class CircleWorldArea
	{
	}
}
