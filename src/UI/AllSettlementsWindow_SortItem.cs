/*
 * Represents one sort button of the settlements list. Bind stores a sort value and fills the icon,
 * colour and tooltip from that value's UI mapper, and any toggle change is forwarded through
 * Switch with that sort. The list owns the selection: it sets each button's toggle through
 * SetState.
 */
using System;
using UnityEngine;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class AllSettlementsWindow_SortItem : UIComponent
    {
        // Events
        public event Action<AllSettlementsWindow_SettlementsList.Sort> Switch;

        // Fields
        [SerializeField]
        private UIImage picto;
        [SerializeField]
        private UIToggle toggle;
        [SerializeField]
        private UITooltip tooltip;
        private AllSettlementsWindow_SettlementsList.Sort sort;


        // Properties
        public AllSettlementsWindow_SettlementsList.Sort Sort
        {
            get
            {
                return this.sort;
            }
        }


        // Methods
        public void Bind(AllSettlementsWindow_SettlementsList.Sort sort)
        {
            this.sort = sort;
            UIMapper uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(sort);
            // Without a mapper the icon is empty, the colour white and the tooltip an error text
            // naming the expected mapper, built from the prefix the Sort enum declares.
            this.picto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
            this.picto.Color = uiMapper?.Color ?? Color.white;
            this.tooltip.Message = uiMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper 'AllSettlementsSort{sort}'");
        }

        public void Unbind()
        {
            // Resets to None, the value that no button is bound to.
            this.sort = AllSettlementsWindow_SettlementsList.Sort.None;
        }

        public void SetState(bool value)
        {
            this.toggle.State = value;
        }

        protected override void Load()
        {
            this.toggle.LoadIfNecessary();

            base.Load();
            toggle.Switch += this.Toggle_Switch;
        }

        protected override void Unload()
        {
            toggle.Switch -= this.Toggle_Switch;
            base.Unload();
        }

        private void Toggle_Switch(IUIToggle source, bool state)
        {
            // The toggle's new state is ignored: the event carries the bound sort whatever the
            // state, and the list then sets every button through SetState.
            this.Switch?.Invoke(this.sort);
        }
    }
}
