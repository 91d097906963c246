// Stand-in for the maker's UI image base: holds its texture, colour and gradient.
using UnityEngine;

namespace Cyrotor.UI.Renderers
{
	public abstract class UIAbstractImage : UIRenderer
	{
		private UITexture texture;

		private UIGradient gradient;

		public UITexture Texture
		{
			get
			{
				return this.texture;
			}

			set
			{
				this.texture = value;
			}
		}

		public UITexture TextureRef
		{
			get
			{
				return this.texture;
			}
		}

		public bool IsDefined
		{
			get
			{
				return this.texture.IsDefined;
			}
		}

		public Color Color { get; set; } = Color.white;

		public UIGradient Gradient
		{
			get
			{
				if (this.gradient == null)
				{
					this.gradient = new UIGradient();
				}

				return this.gradient;
			}

			set
			{
				this.gradient = value;
			}
		}
	}
}
