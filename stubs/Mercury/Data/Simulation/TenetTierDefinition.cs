// Stand-in for the game's data TenetTierDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class TenetTierDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference FollowersThresholdRpnReference;
		public int Tier;
	}
}
