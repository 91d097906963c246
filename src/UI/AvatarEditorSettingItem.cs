/*
 * Displays one selectable avatar setting inside the avatar editor, either as a color swatch or as
 * an image tile. Bind fills the item from an avatar part record and its UI mapper. It uses the
 * part's failure flags to decide visibility, interactivity, the lock overlay, the picture and the
 * tooltip. Unbind clears all of that so the item can be reused. Load and Unload attach and detach
 * the toggle handlers. A switch is passed first to the owning group and then to the editor window,
 * and hover changes are raised again through OnMouseHoverStateChange.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor.Mercury.UI.Helpers;
	using Cyrotor.Mercury.UI.Tooltips;
	using Cyrotor.Mercury.Data;
	using Cyrotor.Mercury.Avatar;
	using Cyrotor.UI;
	using Cyrotor.UI.Text;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Binding;
	using Cyrotor.UI.Controls;
	using Cyrotor.UI.Interactables;
	using System;
	using UnityEngine;


	public class AvatarEditorSettingItem : UIComponent
	{
		[SerializeField]
		private UIToggle toggle = null;
		[SerializeField]
		private UISquircleImage image = null;
		[SerializeField]
		private UITransform lockOverlay = null;
		[SerializeField]
		private UILabel placeholderLabel = null;
		[SerializeField]
		private UITooltip tooltip = null;

		private IAvatarEditorWindow client = null;

		public UIToggle Toggle { get { return this.toggle; } }

		public DatatableElementWithByteKey SettingDefinition { get; private set; } = null;

		public AvatarEditorSettingUIMapper Mapper { get; private set; } = null;

		public event Action<bool, AvatarEditorSettingItem> OnMouseHoverStateChange;

		public bool IsColor { get { return this.SettingDefinition is AvatarColorDefinition; } }

		public IAvatarEditorSettingGroup Group { get; private set; }

		/// <summary>
		/// Writes the first two gradient keys of the swatch and assigns the array back so the
		/// gradient receives the change. A multiple-color definition that shows its secondary color
		/// gives a two-tone gradient. Any other definition sets both keys to the primary color,
		/// giving a flat swatch.
		/// </summary>
		public void ApplyAvatarColor(AvatarColorDefinition colorDefinition)
		{
			GradientColorKey[] gradientColorKeys = image.Gradient.ColorKeys;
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
			image.Gradient.ColorKeys = gradientColorKeys;
		}

		/// <summary>
		/// Writes to the toggle and the tooltip, so it runs on a loaded item. It keeps the client,
		/// the group and the part's element so that later switch events can report them.
		/// </summary>
		public void Bind(IAvatarEditorWindow client, IAvatarEditorSettingGroup group, ref AvatarManager.AvatarPartInfo avatarPart, AvatarEditorSettingUIMapper mapper, bool selected, bool stamped)
		{
			this.client = client;

			this.Group = group;
			this.SettingDefinition = avatarPart.Element;
			this.Mapper = mapper;

			this.toggle.State = selected;
			// Elements marked Hidden, or parts whose failure flags include any Visibility bit, are
			// not shown. Any nonzero failure flag, not only a visibility one, disables
			// interaction.
			bool visible = (!avatarPart.Element.Hidden && (avatarPart.FailureFlags & AvatarPartFailureFlags.Visibility) == 0);
			this.UITransform.VisibleSelf = visible;
			bool interactivity = (avatarPart.FailureFlags == AvatarPartFailureFlags.None);

			this.toggle.UITransform.InteractiveSelf = interactivity && visible;

			// An invisible item skips the lock, picture and tooltip setup, and it also gets no
			// stamp tag.
			if (visible == false)
				return;

			if (lockOverlay != null)
			{
				this.lockOverlay.VisibleSelf = !interactivity;
			}

			if (this.IsColor)
			{
				AvatarColorDefinition colorDefinition = (AvatarColorDefinition)avatarPart.Element;
				// A color swatch is drawn only while this component itself is interactive.
				this.image.enabled = UITransform.InteractiveSelf;
				this.ApplyAvatarColor(colorDefinition);
			}
			else
			{
				UITexture image = UITexture.None;

				// If the mapper has no large image, the item falls back to the mapper title. The
				// title is localized, tinted with the debug color and shown in the placeholder
				// label when that label exists.
				if (mapper.TryGetImage(DataUtils.ImageSize.Large, out image))
				{
					this.image.enabled = image.IsDefined;
					this.image.Texture = image;
					if (this.placeholderLabel != null)
						this.placeholderLabel.UITransform.VisibleSelf = false;
				}
				else
				{
					this.image.enabled = false;
					if (this.placeholderLabel != null)
					{
						this.placeholderLabel.UITransform.VisibleSelf = true;
						this.placeholderLabel.Text = Utils.TextUtils.ColorizeText(Utils.TextUtils.Localize(mapper.Title, textMappingError: false), TextUtils.DebugColorHexa);
					}
				}
			}

			if (this.tooltip != null)
			{
				// Only personality and body parts get a title and a description, and missing
				// mapper data is replaced by error text. Other parts show only the failure list in
				// the tooltip.
				if (avatarPart.Element is AvatarPersonalityDefinition || avatarPart.Element is AvatarBodyDefinition)
				{
					this.tooltipTarget.Title = mapper?.Title ?? Utils.TextUtils.ErrorText(avatarPart.Element.Name.ToString());
					this.tooltipTarget.Description = mapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper");
				}
				else
				{
					this.tooltipTarget.Title         = String.Empty;
					this.tooltipTarget.Description   = String.Empty;
				}

				this.tooltipTarget.Failures = FailureUtils.GenerateFailures(avatarPart.FailureFlags).Translate();

				this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget);
			}

			if (stamped)
			{
				// The tag is the mapper name; Unbind clears all stamp tags.
				Toggle.Stamp.AddTag(mapper.Name);
			}
		}

		/// <summary>
		/// Reverses Bind by releasing the tooltip binding, clearing the stamp tags and references,
		/// and hiding the item. After this, Toggle_OnSwitch ignores switches because client and
		/// Group are null.
		/// </summary>
		public void Unbind()
		{
			if (this.tooltip != null)
			{
				this.tooltip.Unbind();
				this.tooltipTarget.Clear();
			}

			this.toggle.Stamp.ClearTags();

			this.SettingDefinition = null;
			this.Mapper = null;
			this.Group = null;
			this.client = null;

			UITransform.VisibleSelf = false;
		}

		protected override void Load()
		{
			this.toggle.LoadIfNecessary();

			base.Load();

			this.toggle.Switch += this.Toggle_OnSwitch;
			this.toggle.MouseEnter += this.Toggle_MouseEnter;
			this.toggle.MouseLeave += this.Toggle_MouseLeave;
		}

		protected override void Unload()
		{
			this.toggle.Switch -= this.Toggle_OnSwitch;
			this.toggle.MouseEnter  -= this.Toggle_MouseEnter;
			this.toggle.MouseLeave  -= this.Toggle_MouseLeave;

			base.Unload();
		}

		private void Toggle_OnSwitch(IUIToggle toggle, bool state)
		{
			// Switches are ignored while the item is unbound or its toggle is not interactive. The
			// group is told first so it can turn off its previously selected item before the
			// window applies the new setting.
			if (this.client == null || this.Group == null || this.toggle.IsInteractive == false)
				return;

			this.Group.ChangeSetting(this);

			this.client.ChangeSetting(this.SettingDefinition);
		}

		private void Toggle_MouseEnter(IUIControl control, Vector2 pos) { this.OnMouseHoverStateChange?.Invoke(true, this); }

		private void Toggle_MouseLeave(IUIControl control, Vector2 pos) { this.OnMouseHoverStateChange?.Invoke(false, this); }

		/// <summary>
		/// One content object reused for the tooltip. Bind overwrites its fields and Unbind clears
		/// it.
		/// </summary>
		private TitleAndDescription tooltipTarget = new TitleAndDescription();
	}
}
