// Stand-in for the game's data AIDiplomaticStateConfiguration.
namespace Cyrotor.Mercury.Data.AI
{
	public class AIDiplomaticStateConfiguration
	{
		public UnityEngine.Color Color;
		public int State;
	}
}
