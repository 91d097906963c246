// Stand-in for the game's data AvatarEditorTabUIMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class AvatarEditorTabUIMapper : Cyrotor.UI.UIMapper
	{
		public Cyrotor.Mercury.Data.AvatarEditorSettingCategory[] Categories;
	}
}
