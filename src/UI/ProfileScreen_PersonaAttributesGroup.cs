/*
 * Extends the shared persona attributes group with profile-screen behaviour. HighlightGroup marks
 * one attribute group with a style tag. RefreshQuality writes cost labels and a total after the
 * base refresh. The style listeners are reloaded after the base Load and unloaded before the base
 * Unload.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ProfileScreen_PersonaAttributesGroup : AbstractPersonaAttributesGroup
	{
		public void HighlightGroup(OutgameUtils.PersonaAttributeType type)
		{
			// Tags are cleared first, so at most one group is highlighted; a type outside the
			// three cases leaves no tag and removes the highlight.
			this.styleListeners.ClearTags(false, false);
			switch (type)
			{
			case OutgameUtils.PersonaAttributeType.Archetype:
				this.styleListeners.AddTag(StyleAdditionalTagsIdentifiers.Archetype, true, false);
				break;
			case OutgameUtils.PersonaAttributeType.Bias:
				this.styleListeners.AddTag(StyleAdditionalTagsIdentifiers.Bias, true, false);
				break;
			case OutgameUtils.PersonaAttributeType.Strength:
				this.styleListeners.AddTag(StyleAdditionalTagsIdentifiers.Strength, true, false);
				break;
			}
			this.styleListeners.ApplyTags(false);
		}

		protected override void Load()
		{
			base.Load();
			this.styleListeners.Reload();
		}

		protected override void Unload()
		{
			this.styleListeners.Unload();
			base.Unload();
		}

		protected override void RefreshQuality(int biasesValue, int strengthsValue)
		{
			// The base refresh runs first, and these labels are then written on top of it.
			base.RefreshQuality(biasesValue, strengthsValue);
			// The archetype cost always shows as free.
			this.archetypeValueLabel.Text = "%FreeCost";
			// A zero value shows the free text; otherwise a points line is shown, for example 4
			// under the "+ {0} PTS" format gives "+ 4 PTS".
			if (biasesValue == 0)
			{
				this.biasValueLabel.Text = "%FreeCost";
			}
			else
			{
				this.biasValueLabel.Text = Utils.TextUtils.StartLocalize("%PersonaMenu_BiasCardQuality", 1).AddParam(biasesValue.ToString(), (float)biasesValue, true).Translate("+ {0} PTS");
			}
			if (strengthsValue == 0)
			{
				this.strengthValueLabel.Text = "%FreeCost";
			}
			else
			{
				this.strengthValueLabel.Text = Utils.TextUtils.StartLocalize("%PersonaMenu_BiasCardQuality", 1).AddParam(strengthsValue.ToString(), (float)strengthsValue, true).Translate("+ {0} PTS");
			}
			// The total is the plain sum, for example biases 4 and strengths 6 give 10, formatted
			// by FormatAmount.
			int totalQuality = biasesValue + strengthsValue;
			this.personaQualityValueLabel.Text = Utils.FormatUtils.FormatAmount(totalQuality, false);
		}

		[Space(1f)]
		[Header("ProfileScreen specifics")]
		[SerializeField]
		private StyleAdditionalTagListeners styleListeners;

		[SerializeField]
		private UILabel personaQualityValueLabel;

		[SerializeField]
		private UILabel archetypeValueLabel;

		[SerializeField]
		private UILabel biasValueLabel;

		[SerializeField]
		private UILabel strengthValueLabel;
	}
}
