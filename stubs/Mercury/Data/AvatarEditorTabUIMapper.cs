// Stand-in for the game's data AvatarEditorTabUIMapper.
namespace Cyrotor.Mercury.Data
{
	public class AvatarEditorTabUIMapper
	{
	}
}
