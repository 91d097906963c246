// Stand-in for the game's terrain renderer ConstHexBufferProvider.
namespace Cyrotor.Mercury.Terrain
{
	public class ConstHexBufferProvider
	{
	}
}
