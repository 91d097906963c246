// Stand-in for the game's data IPrefabReferenced.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public interface IPrefabReferenced
	{
	}
}
