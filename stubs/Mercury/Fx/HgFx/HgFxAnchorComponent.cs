// Stand-in for the game's effects HgFxAnchorComponent.
namespace Cyrotor.Mercury.Fx.HgFx
{
	public class HgFxAnchorComponent
	{
	}
}
