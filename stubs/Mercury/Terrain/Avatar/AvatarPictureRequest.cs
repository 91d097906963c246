// Stand-in for the game's terrain renderer AvatarPictureRequest.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarPictureRequest
	{
		public Cyrotor.Framework.Guid Guid;

		public UnityEngine.RenderTexture GetTexture(object arg0, out bool arg1)
		{
			arg1 = default;
			return default;
		}
	}
}
