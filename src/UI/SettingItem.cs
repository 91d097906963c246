/*
 * Base for every setting row. Bind resolves a prefixed name, a UI mapper, a title and a base
 * description. The tooltip stays bound to one shared TitleAndDescription object that
 * RefreshTooltipTarget rewrites in place whenever the description, the custom text or the
 * interactivity changes. Subclasses add their own line to the description through
 * ComputeSpecificDescription.
 */
using Cyrotor.Extensions;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public abstract class SettingItem : UIControl
	{
		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UITooltip tooltip;

		[System.NonSerialized]
		private string title;

		[System.NonSerialized]
		private string description;

		[System.NonSerialized]
		private string customDescription;

		[System.NonSerialized]
		private UIFailureFlags failureFlags;

		protected UIMapper mapper;

		/// <summary>
		/// The tooltip is bound to this one instance in Load. Replacing the object instead of
		/// mutating it would leave the tooltip showing stale text.
		/// </summary>
		[System.NonSerialized]
		protected TitleAndDescription tooltipTarget = new TitleAndDescription();

		public new bool Visible
		{
			get
			{
				return ((UIComponent)this).UITransform.VisibleSelf;
			}
			set
			{
				((UIComponent)this).UITransform.VisibleSelf = value;
			}
		}

		public UITooltip Tooltip => tooltip;

		protected StaticString LongName { get; set; }

		protected SettingsPanel SettingsPanel { get; private set; }

		public virtual void SetInteractive(bool value, UIFailureFlags failureFlags = UIFailureFlags.None)
		{
			((UIComponent)this).UITransform.InteractiveSelf = value;
			// Failure flags are kept only while the row is non-interactive. Enabling the row
			// always drops them.
			this.failureFlags = ((!value) ? failureFlags : UIFailureFlags.None);
			RefreshTooltipTarget();
		}

		public void SetCustomDescription(string customDescription)
		{
			this.customDescription = customDescription;
			RefreshTooltipTarget();
		}

		internal virtual void Bind(StaticString name, SettingsPanel settingsPanel)
		{
			LongName = new StaticString($"{settingsPanel.SettingNamePrefix}{name}");
			mapper = Utils.DataUtils.GetUIMapper(LongName);
			// Without a mapper, the raw prefixed name becomes the title and the description is
			// empty.
			title = ((mapper != null) ? mapper.Title : LongName.ToString());
			description = ((mapper != null) ? mapper.Description : string.Empty);
			titleLabel.Text = title;
			SettingsPanel = settingsPanel;
			RefreshTooltipTarget();
		}

		internal virtual void Unbind()
		{
			SettingsPanel = null;
			titleLabel.Text = null;
			title = string.Empty;
			description = string.Empty;
			customDescription = string.Empty;
		}

		protected override void Load()
		{
			((UIBehaviour)tooltip).LoadIfNecessary();
			base.Load();
			tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget, null);
		}

		protected override void Unload()
		{
			tooltip.Unbind(true);
			base.Unload();
		}

		protected abstract string ComputeSpecificDescription();

		protected void RefreshTooltipTarget()
		{
			tooltipTarget.Title = string.Empty;
			tooltipTarget.Description = ComputeDescription();
			// Both conditions are checked, so failures appear only when flags are set and the row
			// is currently non-interactive.
			if (failureFlags != 0 && !((UIComponent)this).UITransform.InteractiveSelf)
			{
				tooltipTarget.Failures = FailureUtils.GenerateFailures(failureFlags).Translate(false);
			}
			else
			{
				tooltipTarget.Failures = string.Empty;
			}
		}

		private string ComputeDescription()
		{
			// A non-empty custom text replaces the whole computed description, including the
			// subclass line.
			if (!string.IsNullOrEmpty(customDescription))
			{
				return customDescription;
			}
			// This builder is shared through Utils.GameUtils, so it is cleared first and read back
			// before this method returns.
			Utils.GameUtils.StringBuilder.Clear();
			Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.Localize(description, false));
			string text = ComputeSpecificDescription();
			if (!string.IsNullOrEmpty(text))
			{
				// The subclass text goes on its own line under the localized base description, and
				// is added only when it is non-empty.
				Utils.GameUtils.StringBuilder.AppendInNewLine(text, "\n");
			}
			return Utils.GameUtils.StringBuilder.ToString();
		}
	}
}
