// Stand-in for the game's data TechnologyUIMapper.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TechnologyUIMapper
	{
	}
}
