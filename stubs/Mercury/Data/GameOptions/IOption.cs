// Stand-in for the game's data IOption.
namespace Cyrotor.Mercury.Data.GameOptions
{
	public interface IOption<T>
	{
	}
}
