// Stand-in for the game's data FameRewardReference.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public struct FameRewardReference
	{
		public DatatableElementReference DefinitionReference;
		public bool UseCustomGain;
		public int CustomGain;
	}
}
