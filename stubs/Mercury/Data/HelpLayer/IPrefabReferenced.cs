// Stand-in for the game's data IPrefabReferenced.
using Cyrotor.UI;

namespace Cyrotor.Mercury.Data.HelpLayer
{
	public interface IPrefabReferenced
	{
		Framework.Guid PrefabGuid { get; }

		PrefabReference Prefab { get; }
	}
}
