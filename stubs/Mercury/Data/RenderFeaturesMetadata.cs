// Stand-in for the game's data RenderFeaturesMetadata.
namespace Cyrotor.Mercury.Data
{
	public class RenderFeaturesMetadata
	{
	}
}
