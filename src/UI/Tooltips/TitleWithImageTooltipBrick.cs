/*
 * Header brick that shows a title and optional artwork taken from a target that provides a title
 * and may also provide an image. A target without a title provider is rejected, and so is one with
 * neither a title nor artwork. The brick's height follows the artwork group when there is artwork
 * and the title group otherwise. An animator transition and an image effect are set from whether
 * artwork is present. Load records the title's designed line limit for use outside god mode.
 */
using Cyrotor.Graphics.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class TitleWithImageTooltipBrick : TooltipBrick
	{
		[Header("Artwork")]
		[SerializeField]
		protected UITransform artworkGroup;

		[SerializeField]
		protected UIAbstractImage artwork;

		[Header("Title")]
		[SerializeField]
		protected UITransform titleGroup;

		[SerializeField]
		protected UILabel title;

		[SerializeField]
		protected UIImageEffect titleImageEffect;

		[SerializeField]
		protected UIAnimatorComponent titleWithNoImageAnimator;

		[SerializeField]
		protected float textVerticalMargins = 12f;

		private int initialMaximumNumberOfLines;

		public override bool IsHeader
		{
			get
			{
				return true;
			}
		}

		public override void Unbind()
		{
			title.Text				= string.Empty;
			artwork.Texture			= UITexture.None;

			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);

			bool hasTitle = false;
			bool hasArtwork = false;

			ITitleProvider titleProvider = target as ITitleProvider;
			if (titleProvider != null)
			{
				hasTitle = !string.IsNullOrEmpty(titleProvider.Title);
				this.title.UITransform.VisibleSelf = hasTitle;
				if (hasTitle)
				{
					this.title.Text = titleProvider.Title;
					// God mode uses 0; otherwise the limit recorded in Load is used.
					this.title.MaximumLines = Presentation.GodMode.Enabled ? 0 : this.initialMaximumNumberOfLines;
				}
			} else
			{
				return false;
			}

			IImageProvider imageProvider = target as IImageProvider;
			if (imageProvider != null)
			{
				UITexture image = imageProvider.Image;
				hasArtwork = image.IsDefined;
				artworkGroup.VisibleSelf = hasArtwork;
				if (hasArtwork)
				{
					this.artwork.Texture = imageProvider.Image;
					if (Presentation.GodMode.Enabled && this.artwork.TextureRef.AssetPath != null)
					{
						string[] parts = this.artwork.TextureRef.AssetPath.Split(new char[]
						{
							'/'
						});
						// Appends the last segment of the texture asset path as debug text; for
						// example "Ui/Art/Castle" adds "Castle".
						this.title.Text = Utils.TextUtils.Localize(titleProvider.Title, false) + "\n" + Utils.TextUtils.DebugInfoText(parts[parts.Length - 1]);
					}
				}
			} else
			{
				this.artworkGroup.VisibleSelf = false;
			}
			// Fails only when there is neither a title nor artwork.
			if (!hasTitle && !hasArtwork)
			{
				return false;
			}

			titleGroup.VisibleSelf					= hasTitle;
			this.artworkGroup.VisibleSelf			= hasArtwork;

			PlayAnimationTransition(hasArtwork);

			titleImageEffect.enabled				= hasArtwork;

			if (hasTitle)
			{
				titleGroup.Height = title.TextHeightWithMargins + this.textVerticalMargins;
			}
			// Artwork, when present, decides the height even if there is also a title.
			UITransform.Height = (hasArtwork ? artworkGroup.Height : titleGroup.Height);
			return true;
		}

		protected override void Load()
		{
			// The animator is loaded before the base load so it is ready when Bind plays the
			// transition.
			titleWithNoImageAnimator.LoadIfNecessary();
			base.Load();

			this.initialMaximumNumberOfLines = this.title.MaximumLines;
		}

		protected override void Unload()
		{
			this.initialMaximumNumberOfLines = 0;
			base.Unload();
		}

		/// <summary>
		/// Pauses any running transition, then resets it at ratio 0 when there is artwork and at
		/// ratio 1 when there is not.
		/// </summary>
		private void PlayAnimationTransition(bool hasArtwork)
		{
			if (titleWithNoImageAnimator.InProgress)
			{
				titleWithNoImageAnimator.Pause();
			}
			titleWithNoImageAnimator.ResetAtRatio(hasArtwork ? 0 : 1);
		}
	}
}
