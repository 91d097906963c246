// Stand-in for the game's interop enum ArtificialWonderStatuses.
namespace Cyrotor.Mercury.Interop
{
	public enum ArtificialWonderStatuses
	{
		None = 0,
		Obtained = 1,
		Complete = 2,
	}
}
