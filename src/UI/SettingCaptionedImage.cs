/*
 * A setting row that shows an image chosen by setting name, with a caption holding the row's
 * tooltip description.
 */
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SettingCaptionedImage : SettingItem
	{
		[SerializeField]
		private UIImage image;

		[SerializeField]
		private UILabel descriptionLabel;

		internal override void Bind(StaticString name, SettingsPanel settingsPanel)
		{
			// Must run first: base.Bind sets the mapper and fills tooltipTarget.Description, and
			// both are read on the next two lines.
			base.Bind(name, settingsPanel);
			descriptionLabel.Text = tooltipTarget.Description;
			image.Texture = mapper.GetImage(name);
		}

		protected override string ComputeSpecificDescription()
		{
			return string.Empty;
		}
	}
}
