/*
 * One era button: Bind stores its era index, sets a localized tooltip naming the era, and shows
 * the button only if the era displays any technology items. Every switch of the inner toggle is
 * raised again as Switch, carrying that index. Unbind hides the button and unbinds the tooltip.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TechnologyScreen_EraToggle : UIComponent
	{
		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UITooltip tooltip;

		/// <summary>
		/// Stays -1 until Bind; the era header ignores switches that carry a negative index.
		/// </summary>
		private int index = -1;

		public event Action<int, bool> Switch;

		public bool State
		{
			get
			{
				return toggle.State;
			}
			set
			{
				toggle.State = value;
			}
		}

		public void Bind(TechnologyScreen.TechnologicalEraPosition eraInfo, int index)
		{
			string title = Utils.DataUtils.GetLocalizedTitle(eraInfo.EraDefinitionName);
			this.index = index;
			tooltip.Message = Utils.TextUtils.Localize("%TechnologyScreenEraButtonsDescription", title);
			UITransform.VisibleSelf = (eraInfo.DisplayedTechnologyItems > 0);
		}

		public void Unbind()
		{
			UITransform.VisibleSelf = false;
			tooltip.Unbind();
		}

		public void Refresh(TechnologicalEraInfo eraInfo) {
			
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

		private void Toggle_Switch(IUIToggle source, bool value)
		{
			Switch?.Invoke(index, value);
		}
	}
}
