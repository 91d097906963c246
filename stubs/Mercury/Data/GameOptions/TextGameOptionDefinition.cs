// Stand-in for the game's data TextGameOptionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.GameOptions
{
	public class TextGameOptionDefinition : GameOptionDefinition
	{
		public string BlackList;
		public string WhiteList;
	}
}
