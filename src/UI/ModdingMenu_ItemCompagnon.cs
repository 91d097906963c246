/*
 * Shows the module details a row carries: title, thumbnail or type pictogram, type tag with
 * tooltip, and load-order position. Bind sets everything that depends only on the module, using
 * the UI mapper for its runtime type and its thumbnail. Refresh only updates the position label,
 * and Unbind has nothing to undo.
 */
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ModdingMenu_ItemCompagnon : UIComponent
    {
		#region Fields

		[SerializeField] private UIAbstractImage artwork = null;
		[SerializeField] private UIImage artworkRuntimeTypePicto = null;
		[SerializeField] private UILabel title = null;
		[SerializeField] private UILabel index = null;

		[SerializeField] private UIImage tagRuntimeTypePicto = null;
		[SerializeField] private UILabel tagRuntimeTypeLabel = null;
		[SerializeField] private UITooltip tagRuntimeTypeTooltip = null;

        #endregion

        #region Methods (exposed)

        public void Bind(ref ModdingMenu.ModuleInfo moduleInfo)
        {
			UIMapper uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(moduleInfo.RuntimeModuleType);
			// A type with no mapper falls back to UITexture.None for both pictograms.
			UITexture runtimeTypePicto = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;

			// Title / Thumbnail
			this.title.Text = moduleInfo.RuntimeModuleInfo.Name.ToString();

			Framework.Runtime.RuntimeModule runtimeModule = moduleInfo.RuntimeModuleInfo.RuntimeModule;

			// Without a thumbnail the artwork is blacked out and the type pictogram is shown over
			// it; with one, the thumbnail is drawn with a white tint and the pictogram hidden.
			if (runtimeModule.UIThumbnail.Guid.IsNull)
            {
				this.artworkRuntimeTypePicto.UITransform.VisibleSelf = true;
				this.artworkRuntimeTypePicto.Texture = runtimeTypePicto;

				this.artwork.Color = Color.black;
				this.artwork.Texture = UITexture.None;
			}
			else
            {
				this.artworkRuntimeTypePicto.UITransform.VisibleSelf = false;

				this.artwork.Texture = new UITexture(runtimeModule.UIThumbnail.Guid, default(UITextureFlags), default(UITextureColorFormat), runtimeModule.UIThumbnail.Value);
				this.artwork.Color = Color.white;
			}

			// Tag
			this.tagRuntimeTypePicto.Texture = runtimeTypePicto;

			// With no mapper the tag shows the raw enum name and the tooltip shows an error
			// message naming the missing mapper.
			if (uiMapper != null)
			{
				this.tagRuntimeTypeLabel.Text = uiMapper.Title;
				this.tagRuntimeTypeTooltip.Message = uiMapper.Description;
			}
			else
			{
				this.tagRuntimeTypeLabel.Text = moduleInfo.RuntimeModuleType.ToString();
				this.tagRuntimeTypeTooltip.Message = TextUtils.ErrorText($"Missing UIMapper 'RuntimeModuleType{moduleInfo.RuntimeModuleType}'");
			}
        }

		public void Unbind()
        {
        }

		public void Refresh(ref ModdingMenu.ModuleInfo moduleInfo)
        {
			// The loading index is zero-based and shown one-based, so 0 displays "1"; a negative
			// index hides the label and leaves its old text.
			bool loadingIndexIsVisible = (moduleInfo.LoadingIndex >= 0);
			this.index.UITransform.VisibleSelf = loadingIndexIsVisible;

			if (loadingIndexIsVisible)
            {
				this.index.Text = (moduleInfo.LoadingIndex + 1).ToString();
            }
        }

		#endregion
	}
}
