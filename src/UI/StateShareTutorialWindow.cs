/*
 * Tutorial window for state sharing; its Continue button records in the application registry that
 * the tutorial was acknowledged, then closes the window.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.Framework;
    using Cyrotor.UI;
    using Cyrotor.UI.Interactables;

    public class StateShareTutorialWindow : IntrusiveWindow
    {
        [UnityEngine.SerializeField]
        private UIButton continueButton;

        /// <summary>
        /// The exit input closes the window without writing the registry flag, so only Continue
        /// records acknowledgement.
        /// </summary>
        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }

            if (inputEvent.IsExitEvent())
            {
                this.RequestClosure();
                return true;
            }

            return false;
        }

        protected override void Bind(ref IntrusiveData data)
        {

        }

        protected override void Unbind()
        {

        }

        protected override void Load()
        {
            this.continueButton.LoadIfNecessary();

            base.Load();

            this.continueButton.LeftClick += this.ContinueButton_LeftClick;
        }

        protected override void Unload()
        {
            this.continueButton.LeftClick -= this.ContinueButton_LeftClick;

            base.Unload();
        }

        private void ContinueButton_LeftClick(IUIButton source)
        {
            // The flag is written before closure is requested.
            Application.Registry.SetValue<bool>(Mercury.Registers.StadiaStateShareTutorialAcknowledged, true);
            this.RequestClosure();
        }
    }
}
