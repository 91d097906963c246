// Stand-in for the game's data CircleWorldArea.
namespace Cyrotor.Mercury.Data.Audio
{
	public class CircleWorldArea
	{
		public dynamic Positions;

		public void Update(object arg0, int arg1)
		{
		}
	}
}
