/*
 * Tab header that owns a content panel given in LoadTab. A left click calls Select, which raises
 * Selected, shows the content and plays the animator forward. Unselect hides the content and plays
 * the animator backward. LoadTab must come before Select or Unselect, because both dereference the
 * stored content.
 */
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
    public class LobbySlot_SettingsPanel_TabItem : Cyrotor.UI.UIComponent
    {
        [UnityEngine.SerializeField]
        private UIButton button = default;
        [UnityEngine.SerializeField]
        private UIImage underline = default;
        [UnityEngine.SerializeField]
        private UIAnimatorComponent animator = default;
        private Cyrotor.UI.UITransform tabContent = default;

        #region Events

        public event System.Action<LobbySlot_SettingsPanel_TabItem> Selected;

        #endregion

        public void LoadTab(Cyrotor.UI.UITransform tabContent)
        {
            this.tabContent = tabContent;
            button.LeftClick += Button_LeftClick;
        }

        public void UnloadTab()
        {
            button.LeftClick -= Button_LeftClick;
            tabContent = null;
        }

        /// <summary>
        /// Make a enabled item disabled
        /// Called when another item got selected
        /// </summary>
        public void Unselect()
        {
            this.tabContent.UITransform.VisibleSelf = false;
            // While on screen, the animator is paused, reversed and replayed, so it runs back from
            // its current point. Off screen, it jumps straight to the start without animating.
            if (UITransform.VisibleGlobally)
            {
                animator.Pause();
                animator.IsReversed = true;
                animator.Play();
            }
            else
            {
                animator.ResetToBeginning(true);
            }
        }

        public void Select()
        {
            // Listeners run before this tab's content becomes visible.
            Selected?.Invoke(this);

            this.tabContent.UITransform.VisibleSelf = true;

            if (UITransform.VisibleGlobally)
            {
                animator.Pause();
                animator.IsReversed = false;
                animator.Play();
            }
            else
            {
                // Off screen, the animator snaps to its end, so the tab already looks selected
                // when it appears.
                animator.ResetToEnd(true);
            }
        }

        #region User interface events

        private void Button_LeftClick(IUIButton button)
        {
            Select();
        }

        #endregion
    }
}
