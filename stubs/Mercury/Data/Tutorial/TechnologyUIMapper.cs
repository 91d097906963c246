// Stand-in for the game's data TechnologyUIMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TechnologyUIMapper : Cyrotor.UI.UIMapper
	{
		public string Description;
		public int TechTreeX;
		public int TechTreeY;
		public string Title;
	}
}
