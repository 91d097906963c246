/*
 * A toggle that stands for one empire, drawn with that empire's gradient. A switch of the toggle
 * raises Switch with the bound empire index and the new state, and SetState sets the toggle from
 * code.
 */
using System;

using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class BombardmentAftermathScreen_EmpireBlip : UIComponent
    {
        [SerializeField]
        private UIAbstractImage background;
        [SerializeField]
        private UIToggle toggle;

        public event Action<int, bool> Switch;

        /// <summary>
        /// -1 marks the blip as unbound. Bind sets it and Unbind resets it.
        /// </summary>
        private int empireIndex = -1;

        public void Bind(int empireIndex)
        {
            this.empireIndex = empireIndex;

            // The background gradient is filled as non-anonymous for the bound empire.
            this.SetGradient(this.empireIndex);
        }

        public void Unbind()
        {
            this.empireIndex = -1;
        }

        public bool IsBoundTo(int empireIndex)
        {
            return this.empireIndex == empireIndex;
        }

        public void SetState(bool state)
        {
            this.toggle.State = state;
        }

        protected override void Load()
        {
            this.toggle.LoadIfNecessary();

            base.Load();

            this.toggle.Switch += this.Toggle_Switch;
        }

        protected override void Unload()
        {
            this.toggle.Switch -= this.Toggle_Switch;

            base.Unload();
        }

        private void SetGradient(int empireIndex)
        {
            Utils.GameUtils.FillEmpireGradient(empireIndex, this.background.Gradient, isAnonymous: false);
        }

        private void Toggle_Switch(IUIToggle toggle, bool state)
        {
            // Listeners get the stored empire index, which is -1 after Unbind.
            this.Switch?.Invoke(this.empireIndex, state);
        }
    }
}
