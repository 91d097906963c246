// Stand-in for the game's data AvatarDialogSubtitleElement.
namespace Cyrotor.Mercury.Data.UI
{
	public class AvatarDialogSubtitleElement
	{
	}
}
