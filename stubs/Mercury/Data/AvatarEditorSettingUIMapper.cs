// Stand-in for the game's data AvatarEditorSettingUIMapper.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class AvatarEditorSettingUIMapper : Cyrotor.UI.UIMapper
	{

		public bool TryGetImage(object arg0, out Cyrotor.UI.UITexture arg1)
		{
			arg1 = default;
			return default;
		}
	}
}
