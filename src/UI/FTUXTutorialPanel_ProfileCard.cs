/*
 * One selectable card for a first-time profile. Bind fills the title, artwork, glow and background
 * color from the profile's enum UI mapper, and writes a description from the config's tutorial
 * settings. It also keeps the profile and the screen, so that switching the toggle calls
 * SetProfile.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class FTUXTutorialPanel_ProfileCard : UIComponent
	{
		public FTUXScreen.Profiles Profile
		{
			get
			{
				return this.profile;
			}
		}

		public bool State
		{
			get
			{
				return this.toggle.State;
			}
			set
			{
				this.toggle.State = value;
			}
		}

		public void Bind(FTUXScreen.Profiles profile, ref FTUXScreen.ProfileConfig config, IFTUXScreen client)
		{
			this.profile = profile;
			// Without a mapper, the title becomes error text built from the enum name. Artwork and
			// glow stay UITexture.None and are hidden, and the background color is left unchanged.
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(profile);
			UITexture artworkTexture = UITexture.None;
			UITexture glowTexture = UITexture.None;
			if (enumUIMapper != null)
			{
				this.title.Text = enumUIMapper.Title;
				artworkTexture = enumUIMapper.GetImage(Helpers.DataUtils.ImageSize.TutorialProfile);
				glowTexture = enumUIMapper.GetImage(Helpers.DataUtils.ImageSize.TutorialProfileGlow);
				this.descriptionBackground.Color = enumUIMapper.Color;
			}
			else
			{
				this.title.Text = TextUtils.ErrorText(profile.ToString());
			}
			// A tutorial level of 0 is treated the same as tutorials being off. Example: tutorials
			// on at level 2 localizes %SystemSettingGameplayTutorialLevel2Title and passes it as
			// the one parameter of the card description.
			if (config.IsTutorialEnabled && config.TutorialLevel != 0)
			{
				string loc = TextUtils.Localize(string.Format("%SystemSettingGameplayTutorialLevel{0}Title", config.TutorialLevel), false);
				this.description.Text = TextUtils.StartLocalize("%FTUXScreenTutorialProfileCardDescription", 1).AddParam(loc, false).Translate("Activate the " + loc + " tutorial setting.", TextContextLocalizationModes.Default);
			}
			else
			{
				this.description.Text = TextUtils.StartLocalize("%FTUXScreenTutorialProfileCardNoTutorialDescription", 0).Translate("Disable tutorials.", TextContextLocalizationModes.Default);
			}
			this.artwork.Texture = artworkTexture;
			// Each image is shown only when its texture is defined.
			this.artwork.UITransform.VisibleSelf = artworkTexture.IsDefined;
			this.artworkGlow.Texture = glowTexture;
			this.artworkGlow.UITransform.VisibleSelf = glowTexture.IsDefined;
			this.client = client;
		}

		public void Unbind()
		{
			this.client = null;
			// Invalid marks the card as unbound. The text and images it shows are left as they
			// are.
			this.profile = FTUXScreen.Profiles.Invalid;
		}

		protected override void Load()
		{
			this.toggle.LoadIfNecessary();
			base.Load();
			this.toggle.Switch += this.Toggle_Switch;
		}

		protected override void Unload()
		{
			this.toggle.Switch -= this.Toggle_Switch;
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// Any switch, on or off, asks the screen to select this card's profile.
			this.client.SetProfile(this.profile);
		}

		[SerializeField]
		private UIImage artwork;

		[SerializeField]
		private UIImage artworkGlow;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UIAbstractImage descriptionBackground;

		[SerializeField]
		private UILabel description;

		[SerializeField]
		private UIToggle toggle;

		private FTUXScreen.Profiles profile = FTUXScreen.Profiles.Invalid;

		private IFTUXScreen client;
	}
}
