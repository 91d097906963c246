// Stand-in for the game's data GameOptionDefinition.
using Cyrotor.Framework.Options;

namespace Cyrotor.Mercury.Data.GameOptions
{
	public class GameOptionDefinition : OptionDefinition
	{
		public Cyrotor.Mercury.Data.GameOptions.OptionConstraint[] Constraints;
		public byte Key;
	}
}
