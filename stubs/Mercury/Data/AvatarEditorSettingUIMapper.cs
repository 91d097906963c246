// Stand-in for the game's data AvatarEditorSettingUIMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class AvatarEditorSettingUIMapper : DatatableElement
	{
	}
}
