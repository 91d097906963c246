// Stand-in for the game's data CivicsUIMapper.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class CivicsUIMapper
	{
	}
}
