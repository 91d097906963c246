// Stand-in for the game's data UIMapperType.
namespace Cyrotor.Mercury.Data
{
	public enum UIMapperType
	{
		None = 0,
	}
}
