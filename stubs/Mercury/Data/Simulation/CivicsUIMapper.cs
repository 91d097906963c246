// Stand-in for the game's data CivicsUIMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CivicsUIMapper : Cyrotor.UI.UIMapper
	{
		public bool Deprecated;
		public int X;
		public int Y;
	}
}
