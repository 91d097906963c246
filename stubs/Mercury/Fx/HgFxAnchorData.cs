// Stand-in for the game's effects HgFxAnchorData.
namespace Cyrotor.Mercury.Fx
{
	public struct HgFxAnchorData
	{
	}
}
