/*
 * One entry of the filter list. Bind looks up the UI mapper for an UnlockCategory: for a specific
 * category it shows a tinted picto and a tooltip, and for All it shows a text title with the
 * mapper's description. It then stores the category and shows the item. Toggle switches are raised
 * again as ToggleSwitch with that category, while the focus events are wired straight to the inner
 * toggle.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TechnologyScreen_FilterItem : UIComponent
	{
		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UITooltip tooltip;

		/// <summary>
		/// Holds -1 cast to the enum until Bind stores the real category; Unbind sets it to None.
		/// </summary>
		private UnlockCategory unlockCategory = (UnlockCategory)(-1);

		public event Action<UnlockCategory, bool> ToggleSwitch;

		/// <summary>
		/// Add and remove go straight to the toggle, so handlers end up subscribed on the toggle
		/// itself.
		/// </summary>
		public event Action<IUIControl> FocusGain
		{
			add
			{
				toggle.FocusGain += value;
			}
			remove
			{
				toggle.FocusGain -= value;
			}
		}

		public event Action<IUIControl> FocusLoss
		{
			add
			{
				toggle.FocusLoss += value;
			}
			remove
			{
				toggle.FocusLoss -= value;
			}
		}

		public UnlockCategory UnlockCategory
		{
			get
			{
				return unlockCategory;
			}
		}

		public bool State
		{
			get
			{
				return toggle.State;
			}
		}

		public void Bind(UnlockCategory unlockCategory)
		{
			UIMapper uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(unlockCategory);
			// A specific category shows only the picto, and All shows only the title text.
			if (unlockCategory != UnlockCategory.All)
			{
				// With no mapper the picto gets no texture and a white tint, and the tooltip uses
				// error text built from the category name.
				picto.Texture = (uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None);
				picto.Color = ((uiMapper != null) ? uiMapper.Color : Color.white);
				picto.UITransform.VisibleSelf = true;
				tooltip.Message = Utils.TextUtils.Localize("%TechnologyScreenFilterToggleDescription", uiMapper?.Title ?? Utils.TextUtils.ErrorText(unlockCategory.ToString()));
				title.enabled = false;
			} else {
				title.Text = (uiMapper?.Title ?? Utils.TextUtils.ErrorText(unlockCategory.ToString()));
				title.enabled = true;
				// The All item's tooltip uses the mapper's description instead of the filter
				// tooltip text.
				tooltip.Message = (uiMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper for '{unlockCategory}'"));
				picto.UITransform.VisibleSelf = false;
			}
			this.unlockCategory = unlockCategory;
			UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			UITransform.VisibleSelf = false;
			// The item is hidden and its category reset, but the toggle state is left as it is.
			unlockCategory = UnlockCategory.None;
		}

		public void SetState(bool value)
		{
			toggle.State = value;
		}

		protected override void Load()
		{
			toggle.LoadIfNecessary();
			base.Load();
			toggle.Switch += Toggle_Switch;
		}

		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			ToggleSwitch?.Invoke(unlockCategory, state);
		}
	}
}
