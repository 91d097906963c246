// Stand-in for the game's data TextGameOptionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.GameOptions
{
	public class TextGameOptionDefinition : DatatableElement
	{
		public string BlackList;
		public string WhiteList;
	}
}
