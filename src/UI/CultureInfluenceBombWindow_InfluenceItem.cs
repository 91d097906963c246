/*
 * One entry in the influence panel: an icon tinted with the interface color for the given index,
 * and the influence ratio formatted with zero decimals.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Utils = Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class CultureInfluenceBombWindow_InfluenceItem : UIComponent
    {
        #region Fields

        [UnityEngine.SerializeField] private UIImage picto = null;
        [UnityEngine.SerializeField] private UILabel label = null;

        
        #endregion

        #region Public Methods

        /// <summary>
        /// The window passes a belief index here, which GameUtils resolves to an icon and color.
        /// </summary>
        public void Refresh(int empireIndex, FixedPoint influenceRatio)
        {
            this.picto.Texture = Utils.GameUtils.GetEmpireIcon(empireIndex);
            this.picto.Color = Utils.GameUtils.GetEmpireColor(empireIndex, EmpireColor.Interface);
            this.label.Text = influenceRatio.Format(0, true);
        }

        #endregion
    }
}
