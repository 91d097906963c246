/*
 * Shows an empire's icon over its gradient background. Bind chooses the icon from the empire
 * index, army flags and anonymity, and fills the gradient using the same anonymity setting. Unbind
 * resets the index to -1 and the picto to white, and IsBoundTo compares the stored index.
 */
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class BombardmentAftermathScreen_EmpireMacaroon : UIComponent
    {
        [SerializeField]
        private UIAbstractImage background;
        [SerializeField]
        private UIImage picto;

        private int empireIndex = -1;

        public void Bind(int empireIndex, ArmyFlags armyFlags = ArmyFlags.None, bool isAnonymous = false)
        {
            this.empireIndex = empireIndex;

            this.picto.Texture = Utils.GameUtils.GetEmpireIcon(empireIndex, armyFlags, isAnonymous);
            this.SetGradient(empireIndex, isAnonymous);
        }

        public void Unbind()
        {
            this.empireIndex = -1;

            this.picto.Texture = UITexture.White;
        }

        public bool IsBoundTo(int empireIndex)
        {
            return this.empireIndex == empireIndex;
        }

        private void SetGradient(int empireIndex, bool isAnonymous)
        {
            Utils.GameUtils.FillEmpireGradient(empireIndex, this.background.Gradient, isAnonymous);
        }
    }
}
