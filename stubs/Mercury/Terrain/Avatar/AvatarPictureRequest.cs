// Stand-in for the terrain renderer's request for a picture of an avatar; nothing renders, so the picture never gets ready.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarPictureRequest
	{
		public AvatarPictureRequest(string name, AvatarDepictionDirector director, ref AvatarSummary summary, UnityEngine.Texture background, UnityEngine.Vector2Int pictureSize, UnityEngine.Rect pictureRect)
		{
			this.Name = name;
			this.Director = director;
			this.Summary = summary;
			this.Background = background;
			this.PictureSize = pictureSize;
			this.PictureRect = pictureRect;
			this.Guid = Cyrotor.Framework.Guid.NewGuid();
		}

		public Cyrotor.Framework.Guid Guid;

		public string Name { get; private set; }

		public AvatarDepictionDirector Director { get; private set; }

		public AvatarSummary Summary;

		public UnityEngine.Texture Background { get; private set; }

		public UnityEngine.Vector2Int PictureSize { get; private set; }

		public UnityEngine.Rect PictureRect { get; private set; }

		public UnityEngine.Texture GetTexture(object context, out bool isTextureReady)
		{
			isTextureReady = false;
			return null;
		}
	}
}
