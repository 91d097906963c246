// Stand-in for the game's data VisualFx.
namespace Cyrotor.Mercury.Data
{
	public class VisualFx
	{
	}
}
