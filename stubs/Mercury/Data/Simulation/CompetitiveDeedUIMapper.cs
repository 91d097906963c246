// Stand-in for the game's data CompetitiveDeedUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CompetitiveDeedUIMapper : Cyrotor.UI.UIMapper
	{
		public string TitleSpecified;
		public string DescriptionSpecified;
		public bool GroupedUntilWon;
		public Cyrotor.UI.Audio.AudioController ImmersiveAudioController = new Cyrotor.UI.Audio.AudioController();
	}
}
