// Stand-in for the game's data RenderFeatures.
namespace Cyrotor.Mercury.Data
{
	public class RenderFeatures
	{
	}
}
