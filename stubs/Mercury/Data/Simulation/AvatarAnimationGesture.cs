// Stand-in for the game's data AvatarAnimationGesture.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class AvatarAnimationGesture
	{
		public enum Enum
		{
			None = 0,
			Rejoice_Start = 1,
			Emote1 = 2,
		}
	}
}
