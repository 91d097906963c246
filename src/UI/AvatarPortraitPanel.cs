/*
 * Shows the avatar portrait of one major empire and remembers the bound index so callers can read
 * it back; EmpireIndex is -1 while nothing is bound.
 */
using Cyrotor.Mercury.UI.Renderers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{

    public class AvatarPortraitPanel : UIShowable
    {
        #region State

        public int EmpireIndex
        {
            get { return this.lastEmpireIndex; }
        }

        #endregion

        #region Fields

        #region Serialized

        [UnityEngine.SerializeField]
        private AvatarPortraitRenderer avatarPortraitRenderer;

        #endregion

        #region Private and Protected

        private int lastEmpireIndex = -1;

        #endregion

        #endregion

        #region Public API

        public void Bind(int majorEmpireIndex)
        {
            this.lastEmpireIndex = majorEmpireIndex;
            this.avatarPortraitRenderer.Bind(majorEmpireIndex);
            this.Show();
        }

        public void Unbind()
        {
            // The panel is hidden with no transition before the renderer is unbound, and the index
            // is reset to -1 afterwards.
            this.Hide(instant: true);
            this.avatarPortraitRenderer.Unbind();
            this.lastEmpireIndex = -1;
        }
        #endregion
    }
}
