/*
 * Drives one tab of the battle army screen. Bind takes the label and tooltip from the mode's enum
 * UI mapper and stores a callback, and every switch of the toggle reports the bound mode through
 * that callback. Unbind clears the callback and puts the mode back to Count.
 */
using System;
using static Cyrotor.Mercury.Presentation.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class BattleArmyScreen_TabItem : UIComponent
	{
		[SerializeField]
		private UILabel label;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UITooltip tooltip;

		private Action<BattleArmyScreenMode> onSwitch;

		public UIMapper UIMapper { get; private set; }

		/// <summary>
		/// Count marks a tab with no bound mode; Unbind sets it again.
		/// </summary>
		public BattleArmyScreenMode CurrentMode { get; private set; } = BattleArmyScreenMode.Count;


		public void SetState(bool state)
		{
			toggle.State = state;
		}

		public void Bind(BattleArmyScreenMode mode, Action<BattleArmyScreenMode> callback)
		{
			UIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(mode);
			// Without a mapper the label falls back to the enum name and the tooltip shows error
			// text.
			label.Text = (UIMapper?.Title ?? mode.ToString());
			tooltip.Message = (UIMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper"));
			CurrentMode = mode;
			onSwitch = callback;
		}

		public void Unbind()
		{
			onSwitch = null;
			CurrentMode = BattleArmyScreenMode.Count;
		}

		public void RefreshTitle(string title)
		{
			label.Text = title;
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

		/// <summary>
		/// The interaction is reported to the tutorial controller first; the callback gets the
		/// bound mode whatever the new toggle state is, and gets nothing after Unbind.
		/// </summary>
		private void Toggle_Switch(IUIToggle source, bool state)
		{
			PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
			onSwitch?.Invoke(CurrentMode);
		}
	}
}
