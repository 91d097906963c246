/*
 * Image row: Bind moves it under the container and sizes the child image to the entry's Width and
 * Height before applying its looked-up Texture.
 */
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CreditsScreen_Image : CreditsScreen_CreditsContentUIComponent<CreditsScreen.Image>
	{
		[Header("UI Components")]
		[SerializeField]
		private UIImage uiImage;

		public override void Bind(Transform parent, CreditsScreen.Image image)
		{
			this.transform.parent = parent;
			uiImage.UITransform.Width = image.Width;
			uiImage.UITransform.Height = image.Height;
			uiImage.Texture = image.Texture;
		}

	}
}
