// Stand-in for the game's data AvatarDialogSubtitleElement.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.UI
{
	public class AvatarDialogSubtitleElement : OdinDatatableElement
	{
	}
}
