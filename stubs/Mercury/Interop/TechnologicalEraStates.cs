// Stand-in for the game's interop states of a technological era.
namespace Cyrotor.Mercury.Interop
{
	public enum TechnologicalEraStates
	{
		None = 0,
		Active = 1,
	}
}
