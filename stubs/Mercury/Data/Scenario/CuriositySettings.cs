// Stand-in for the game's scenario settings of curiosities.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class CuriositySettings
	{
		public bool IsCuriosityValid(StaticString curiosityName)
		{
			return true;
		}
	}
}
