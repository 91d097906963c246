/*
 * Shows an avatar editor tab, either as a plain information tab or as a toggle that switches the
 * window to the tab at its Index. BindBasic sets the icon, the tooltip and whether a color swatch
 * is shown. RefreshInteractivity later rewrites the tooltip with failure text and controls the
 * lock icon. Whether client is set separates the two modes: only toggle tabs forward switches and
 * use the description as their tooltip.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor.Mercury.Avatar;
	using Cyrotor.Mercury.UI.Helpers;
	using Cyrotor.Mercury.Data;
	using Cyrotor.UI;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Binding;
	using Cyrotor.UI.Text;
	using Cyrotor.UI.Interactables;
	using System;
	using UnityEngine;


	public class AvatarEditorTabToggle : UIComponent
	{
		[SerializeField]
		private UIToggle toggle = null;

		[SerializeField]
		private UILabel label = null;

		[SerializeField]
		private UIImage image = null;

		[SerializeField]
		private UITransform swatchColorGroup = null;

		[SerializeField]
		private UISquircleImage swatchColor = null;

		[SerializeField]
		private UITooltip tooltip = null;

		[SerializeField]
		private UITransform lockTransform;

		private IAvatarEditorWindow client = null;
		private AvatarEditorTabUIMapper tabUIMapper = null;

		public UIToggle Toggle { get { return this.toggle; } }

		/// <summary>
		/// The position passed back to the window's ChangeTab; Unbind resets it to 0.
		/// </summary>
		public int Index { get; private set; }

		/// <summary>
		/// Bind the Tab to display the information/characteristics about the player avatar
		/// </summary>
		public void BindAsInformation(AvatarEditorTabUIMapper mapper)
		{
			// client stays null, so switches are ignored and the tooltip shows the title.
			this.BindBasic(mapper, isToggle: false);
		}

		public void BindAsToggle(IAvatarEditorWindow client, AvatarEditorTabUIMapper mapper, int index, bool stamped)
		{
			this.client = client;
			this.Index = index;
			this.BindBasic(mapper, isToggle: true);
			// tabUIMapper is assigned inside BindBasic, so this line has to come after that call.
			this.label.Text = this.tabUIMapper.Title;

			if(stamped)
			{
				this.Toggle.Stamp.AddTag(this.tabUIMapper.Name);
			}
		}

		public void Unbind()
		{
			if (this.tooltip != null)
				this.tooltip.Message = string.Empty;

			this.tabUIMapper = null;

			this.toggle.Stamp.ClearTags();

			this.Index = 0;
			this.client = null;
		}

		/// <summary>
		/// Reads tabUIMapper, so it runs after a bind. With no failures the tooltip goes back to
		/// the bound text. Otherwise it shows the localized title on one line, followed by the
		/// translated failures in the error color, built on a shared string builder.
		/// </summary>
		public void RefreshInteractivity(bool interactivity, UIFailureFlags failures)
		{
			if (this.tooltip != null)
			{
				if (failures == UIFailureFlags.None)
				{
					var isToggle = client != null;
					this.tooltip.Message = isToggle ? this.tabUIMapper.Description : this.tabUIMapper.Title;
				}
				else
				{
					this.tooltip.Message =
							Utils.GameUtils.StringBuilder.Clear().
									AppendLine(Utils.TextUtils.Localize(this.tabUIMapper.Title)).
									Append(failures.GenerateFailures().Translate(useErrorColor: true)).
									ToString();
				}
			}

			if (this.lockTransform != null)
			{
				// The lock icon appears only when the failures equal Edition exactly; any
				// combination of flags leaves it hidden.
				this.lockTransform.VisibleSelf = failures == UIFailureFlags.Edition;
			}
			UITransform.InteractiveSelf = interactivity;
		}

		/// <summary>
		/// Shows the large image from the given setting's mapper. With no mapper it logs a warning
		/// and keeps the current image.
		/// </summary>
		public void ApplyAvatarSetting(DatatableElementWithByteKey settingDefinition)
		{
			var mapper = Utils.DataUtils.GetUIMapper<AvatarEditorSettingUIMapper>(settingDefinition.Name);
			if (mapper == null)
			{
				Diagnostics.LogWarning($"Missing ui mapper for {settingDefinition.Name}.");
				return;
			}

			this.image.Texture = mapper.GetImage(DataUtils.ImageSize.Large);
		}

		/// <summary>
		/// Applies the same two-key gradient update as the setting items, here to the tab's swatch.
		/// </summary>
		public void ApplyAvatarColor(AvatarColorDefinition colorDefinition)
		{
			GradientColorKey[] gradientColorKeys = this.swatchColor.Gradient.ColorKeys;
			
			if (colorDefinition is AvatarMultipleColorDefinition multipleColorDefinition && multipleColorDefinition.ShowSecondaryColor())
			{
				gradientColorKeys[0].color = multipleColorDefinition.Color;
				gradientColorKeys[1].color = multipleColorDefinition.SecondaryColor;
			}
			else
			{
				gradientColorKeys[0].color = colorDefinition.Color;
				gradientColorKeys[1].color = colorDefinition.Color;
			}

			this.swatchColor.Gradient.ColorKeys = gradientColorKeys;
		}

		protected override void Load()
		{
			toggle.LoadIfNecessary();

			base.Load();

			toggle.Switch += this.Toggle_OnSwitch;
		}

		protected override void Unload()
		{
			toggle.Switch -= this.Toggle_OnSwitch;

			base.Unload();
		}

		private void BindBasic(AvatarEditorTabUIMapper mapper, bool isToggle)
		{
			this.tabUIMapper = mapper;

			this.image.Texture = this.tabUIMapper.GetImage(DataUtils.ImageSize.Small);

			if (this.tooltip != null)
			{
				this.tooltip.Message = isToggle ? this.tabUIMapper.Description : this.tabUIMapper.Title;
			}

			bool displayColorSwatch = false;
			// The swatch group is shown if any of the tab's categories is a color category; the
			// loop stops at the first match.
			for(int index = 0, count = mapper.Categories.Length; index < count; index ++)
			{
				var category = mapper.Categories[index];
				
				if(OutgameUtils.PlayerProfile.IsAvatarEditorColorCategory(category))
				{
					displayColorSwatch = true;
					break;
				}
			}
			this.swatchColorGroup.VisibleSelf = displayColorSwatch;
		}

		private void Toggle_OnSwitch(IUIToggle toggle, bool state)
		{
			if (this.client == null)
				return;

			this.client.ChangeTab(this.Index, false);
		}
	}
}
