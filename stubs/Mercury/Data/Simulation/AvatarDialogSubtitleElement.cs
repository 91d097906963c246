// Stand-in for the game's data AvatarDialogSubtitleElement.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class AvatarDialogSubtitleElement : Cyrotor.Mercury.Data.SubtitleElement
	{
	}
}
