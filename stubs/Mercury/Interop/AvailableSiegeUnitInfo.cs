// Stand-in for the game's interop type AvailableSiegeUnitInfo.
namespace Cyrotor.Mercury.Interop
{
	public struct AvailableSiegeUnitInfo
	{
		public Cyrotor.StaticString UnitDefinitionName;
	}
}
