/*
 * Shows one persona as a card in the collection menu tables. Bind fills the labels, portrait and
 * attributes and makes the card visible. Unbind only hides the card, so its old content stays
 * until the next Bind.
 */
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class PersonaCollectionMenu_PersonaCard : Cyrotor.UI.UIComponent
	{
		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel sourceLabel;

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel nameLabel;

		[SerializeField]
		private Cyrotor.UI.Renderers.UIAbstractImage avatarImage;

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel qualityLabel;

		[SerializeField]
		private PersonaCollectionMenu_PersonaAttributesGroup attributesGroup;

		public void Bind(ref Cyrotor.Mercury.Persona.AvailablePersona availablePersona)
		{
			// The source title comes from a localization key built from the domain name; when
			// failure flags are set, an error-text prefix holding the flag value goes before it.
			sourceLabel.Text = Utils.TextUtils.Localize($"%PersonaDomain_{availablePersona.PersonaSummary.Key.Domain}Title", textMappingError: false);
			if (availablePersona.FailureFlags != 0)
			{
				sourceLabel.Text = Utils.TextUtils.ErrorText(availablePersona.FailureFlags.ToString()) + " " + sourceLabel.Text;
			}
			// Preset personae get their name through DataUtils.GetTitle, while others show the
			// name as stored.
			if (availablePersona.IsPreset)
			{
				nameLabel.Text = Utils.DataUtils.GetTitle(availablePersona.Name);
			}
			else
			{
				nameLabel.Text = availablePersona.Name.ToString();
			}
			avatarImage.Texture = availablePersona.PortraitTexture;
			// The portrait is hidden when the persona's texture is not defined.
			avatarImage.UITransform.VisibleSelf = avatarImage.TextureRef.IsDefined;
			attributesGroup.Refresh(ref availablePersona.PersonaSummary.PersonaContent);
			UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			UITransform.VisibleSelf = false;
		}

		protected override void Load()
		{
			base.Load();
			attributesGroup.Bind(qualityLabel);
		}

		protected override void Unload()
		{
			attributesGroup.Unbind();
			base.Unload();
		}
	}
}
