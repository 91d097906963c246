// Stand-in for the game's scenario settings of religions.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class ReligionSettings
	{
		public bool EnableReligionCreation = true;

		public bool EnableReligionPropagation = true;

		public bool EnableReformation = true;
	}
}
