/*
 * Shows one empire's colour and icon behind a toggle, and reports the bound empire index whenever
 * that toggle switches. Load fills the icon array from the pictos group and subscribes to the
 * toggle's Switch event, and Unload undoes both. A Bind made before Load therefore colours the
 * background but updates no icons.
 */
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EndGameStatisticsPanel_EmpireToggle : UIComponent
    {
        [SerializeField]
        private RoundBackgroundWidget background = null;
        [SerializeField]
        private UITransform playerPictosGroup = null;
        [NonSerialized]
        private UIAbstractImage[] playerPictos = null;
        [SerializeField]
        private UIToggle toggle = null;
        /// <summary>
        /// -1 means unbound, and Unbind restores it. A switch while unbound raises SwitchOn with
        /// -1.
        /// </summary>
        private int empireIndex = -1;
        public event Action<int> SwitchOn;
        public int EmpireIndex
        {
            get
            {
                return this.empireIndex;
            }
        }

        public void Bind(int empireIndex)
        {
            this.empireIndex = empireIndex;
            this.background.BackgroundColor = GameUtils.GetEmpireColor(empireIndex); 

            UITexture empireIcon = GameUtils.GetEmpireIcon(empireIndex);
            // playerPictos is null before Load and after Unload, so in those cases the loop does
            // nothing.
            int i = (this.playerPictos != null) ? this.playerPictos.Length : 0;
            for (int j = 0; j < i; j++){
                // Every icon gets the same texture, and all of them are hidden when the empire has
                // no defined icon.
                this.playerPictos[j].Texture = empireIcon;
                ((Behaviour)this.playerPictos[j]).enabled = empireIcon.IsDefined;
            }
        }

        public void Unbind()
        {
            this.empireIndex = -1;
        }

        public void SetState(bool value)
        {
            this.toggle.State = value;
        }

        protected override void Load()
        {
            ((UIBehaviour)this.toggle).LoadIfNecessary();
            base.Load();

            this.playerPictos = ((Component)this.playerPictosGroup).GetComponentsInChildren<UIAbstractImage>();
            this.toggle.Switch += new Action<Cyrotor.UI.Interactables.IUIToggle, bool>(this.Toggle_Switch);
        }

        protected override void Unload()
        {
            this.toggle.Switch -= new Action<Cyrotor.UI.Interactables.IUIToggle, bool>(this.Toggle_Switch);
            this.playerPictos = null;
            base.Unload();
        }

        private void Toggle_Switch(IUIToggle source, bool state)
        {
            // SwitchOn fires on every switch, whether the toggle turns on or off, and the new
            // state is not passed on.
            if (this.SwitchOn != null)
            {
                this.SwitchOn(this.empireIndex);
            }
        }
    }
}
