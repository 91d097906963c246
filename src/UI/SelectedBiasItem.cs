/*
 * Shows one bias as a title, a picture, a tooltip and an optional quality value. It is bound
 * either from a bias definition, without quality, or from an available bias, with its quality.
 * Unbind clears all of it and hides the quality and picture.
 */
using Cyrotor.Mercury.Persona;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI {
	public class SelectedBiasItem : UIComponent {
		[UnityEngine.SerializeField]
		private UILabel titleLabel;
		[UnityEngine.SerializeField]
		private UILabel qualityLabel;
		[UnityEngine.SerializeField]
		private UIAbstractImage picto;
		[UnityEngine.SerializeField]
		private UITooltip tooltip;

		public void Unbind() {
			tooltip.Message = string.Empty;
			titleLabel.Text = string.Empty;
			qualityLabel.Text = string.Empty;
			picto.Texture = UITexture.None;

			qualityLabel.UITransform.VisibleSelf = false;
			picto.UITransform.VisibleSelf = false;
		}
		public void Bind(ref PersonaBiasDefinition personaBiasDefinition) {
			Bind(personaBiasDefinition.Name, false);
		}
		public void Bind(ref AvailableBias availableBias) {
			Bind(availableBias.ElementName, true, availableBias.BiasQuality);
		}

		/// <summary>
		/// A name with a mapper gets its localized title, picto and description. Any other name
		/// gets error text and no texture, while the picto transform is still made visible.
		/// </summary>
		private void Bind(Cyrotor.StaticString biasName, bool showQuality, int biasQuality = 0) {
			var biasMapper = Utils.DataUtils.GetUIMapper(biasName);

			if (biasMapper != null) {
				string name = Utils.TextUtils.Localize(biasMapper.Title);

				titleLabel.Text = Utils.TextUtils.Localize("%PersonaMenu_BiasCardTitle", name);
				picto.Texture = biasMapper.GetImage(DataUtils.ImageSize.Picto);
				tooltip.Message = biasMapper.Description;
			}
			else {
				titleLabel.Text = Utils.TextUtils.ErrorText(biasName.ToString());
				picto.Texture = UITexture.None;
				tooltip.Message = Utils.TextUtils.ErrorText("Missing UIMapper");
			}

			// The quality is passed as a float to the localization call, and only when it is
			// shown.
			qualityLabel.UITransform.VisibleSelf = showQuality;

			if (showQuality) {
				qualityLabel.Text = Utils.TextUtils.Localize("%PersonaMenu_BiasCardQuality", (float)biasQuality);
			}

			picto.UITransform.VisibleSelf = true;
		}
	}
}
