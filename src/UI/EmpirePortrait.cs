/*
 * Shows an empire's icon on its primary color, with an optional Unknown style tag. Bind must come
 * first, since it sets the index that Refresh reads; Unbind only resets that index to -1 and
 * leaves the drawn visuals as they are.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
    public class EmpirePortrait : UIComponent
    {
        #region Const

        private static readonly StaticString UnknownTag = new StaticString("Unknown");

        #endregion

        #region State

        public int EmpireIndex { get; private set; }

        #endregion

        #region Fields

        #region Serialized

        [UnityEngine.SerializeField]
        private UIAbstractImage background;

        [UnityEngine.SerializeField]
        private UIImage picto;

        [UnityEngine.SerializeField]
        private StyleAdditionalTagListeners styleTagsListeners;

        #endregion

        #endregion

        #region Public API

        public void Bind(
            int empireIndex)
        {
            this.EmpireIndex = empireIndex;
            ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
            this.background.Color = empireInfo.PrimaryColor;
        }

        public void Unbind() => this.EmpireIndex = -1;

        public void Refresh(bool isUnknown = false)
        {
            // The icon is read again from the bound index on each refresh.
            this.picto.Texture = Utils.GameUtils.GetEmpireIcon(this.EmpireIndex);

            RefreshStyleTags(isUnknown);
        }

        #endregion

        #region Private

        private void RefreshStyleTags(bool isUnknown)
        {
            // Clearing first and then applying in every case keeps the Unknown tag from persisting
            // when Refresh is later called with isUnknown false.
            this.styleTagsListeners.ClearTags();

            if (isUnknown)
            {
                this.styleTagsListeners.AddTag(UnknownTag);
            }

            this.styleTagsListeners.ApplyTags();
        }
        #endregion
    }
}
