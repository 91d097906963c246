// Stand-in for the game's data AvatarEditorSettingUIMapper.
namespace Cyrotor.Mercury.Data
{
	public class AvatarEditorSettingUIMapper
	{
	}
}
