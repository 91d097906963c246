// Stand-in for the game's data ICharacterPalette.
namespace Cyrotor.Mercury.Data.Presentation
{
	public interface ICharacterPalette
	{
	}
}
