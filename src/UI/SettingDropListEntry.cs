/*
 * One item in a setting drop list: it resolves a title and a description for a value and shows
 * them in its label and tooltip. A UI mapper found for the value takes priority. Otherwise both
 * texts come from localization keys built from the setting name and the value.
 */
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SettingDropListEntry : UIBehaviour
	{
		[SerializeField]
		private UILabel label;

		[SerializeField]
		private UITooltip tooltip;

		public string Title { get; private set; }

		public string Description { get; private set; }

		public void Bind(StaticString settingName, string value)
		{
			if (Utils.DataUtils.TryGetUIMapper(new StaticString(value), out var uiMapper))
			{
				Title = uiMapper.Title;
				Description = uiMapper.Description;
			}
			else
			{
				// For example, setting "Foo" and value "Bar" look up "%FooBarTitle" and
				// "%FooBarDescription". The raw value is passed to the title lookup, and an empty
				// string to the description lookup.
				Title = UIServiceAccessManager.LocalizationService.Localize($"%{settingName}{value}Title", value);
				Description = UIServiceAccessManager.LocalizationService.Localize($"%{settingName}{value}Description", string.Empty);
			}
			label.Text = Title;
			tooltip.Message = Description;
		}

		public void Unbind()
		{
			label.Text = null;
			tooltip.Message = null;
			Description = string.Empty;
			Title = string.Empty;
		}
	}
}
