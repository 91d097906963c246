/*
 * Presents the summary shown when a state share ends: the local user's name and fame beside the
 * publisher's, and completion counts for memory, challenge and archaeology events. All values are
 * read from the share snapshot each time the window begins to show, not from the bind data. The
 * Continue button, the exit input and a confirmed quit all go through Acknowledge, which
 * acknowledges the end-of-share mandatory if one is found and requests closure. A confirmed quit
 * then also posts a change to the out-of-game runtime state and hides the window at once.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.Framework;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Runtime;
    using Cyrotor.Mercury.UI.Helpers;
    using Cyrotor.UI;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Renderers;
    using Framework.Runtime;

    public class EndOfStateShareWindow : IntrusiveWindow
    {
        [UnityEngine.SerializeField]
        private UIButton continueButton;
        [UnityEngine.SerializeField]
        private UIButton quitButton;
        [UnityEngine.SerializeField]
        private UILabel stateShareSubscriberFameScore;
        [UnityEngine.SerializeField]
        private UILabel stateSharePublisherFameScore;
        [UnityEngine.SerializeField]
        private UILabel stateShareSubscriberName;
        [UnityEngine.SerializeField]
        private UILabel stateSharePublisherName;
        [UnityEngine.SerializeField]
        private EndOfStateShareStatItem stateShareStatMemory;
        [UnityEngine.SerializeField]
        private EndOfStateShareStatItem stateShareStatChallenge;
        [UnityEngine.SerializeField]
        private EndOfStateShareStatItem stateShareStatArchaeology;

        /// <summary>
        /// The base window gets the first chance at the input. An exit event is handled exactly
        /// like Continue and consumed; any other input returns false so it can go on to other
        /// handlers.
        /// </summary>
        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }

            if (inputEvent.IsExitEvent())
            {
                this.Acknowledge();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Nothing is taken from the intrusive data, since OnBeginShow fills every label from the
        /// snapshot.
        /// </summary>
        protected override void Bind(ref IntrusiveData data)
        {

        }

        protected override void Unbind()
        {

        }

        /// <summary>
        /// The buttons are loaded, if needed, before the base load and get their click handlers
        /// after it; Unload detaches the handlers in the opposite order before the base unload.
        /// </summary>
        protected override void Load()
        {
            this.continueButton.LoadIfNecessary();
            this.quitButton.LoadIfNecessary();

            base.Load();

            this.continueButton.LeftClick += this.ContinueButton_LeftClick;
            this.quitButton.LeftClick += this.QuitButton_LeftClick;
        }

        protected override void Unload()
        {
            this.quitButton.LeftClick -= this.QuitButton_LeftClick;
            this.continueButton.LeftClick -= this.ContinueButton_LeftClick;

            base.Unload();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // The snapshot is read again on every show, so a second showing reflects the latest
            // share data rather than values kept from the last one.
            var stateShareSnapshot = Snapshots.StateShareSnapshot;

            var presentationData = stateShareSnapshot.PresentationData;

            // The subscriber side uses the application's user name, while the publisher's name and
            // fame both come from the presentation data.
            this.stateShareSubscriberName.Text = Application.UserName;
            this.stateShareSubscriberFameScore.Text = presentationData.Fame.ToString();

            this.stateSharePublisherName.Text = presentationData.PublisherName;
            this.stateSharePublisherFameScore.Text = presentationData.PublisherFame.ToString();

            var subscriberEvents = presentationData.SubscriberEvents;
            var subscriberEventsCount = subscriberEvents.Length;

            // All three tallies start at Count 0 and Total 0, so a category with no events ends at
            // 0 of 0 and its row hides itself.
            StateShareEventCompletionStat StateShareStatMemory = default;
            StateShareEventCompletionStat StateShareStatChallenge = default;
            StateShareEventCompletionStat StateShareStatArchaeology = default;

            // Each event adds one to its category's Total and, when Complete, one to its Count;
            // events of any other category are skipped. Example: memory complete, memory
            // incomplete, challenge complete gives memory 1 of 2, challenge 1 of 1 and archaeology
            // 0 of 0.
            for (int i = 0; i < subscriberEventsCount; i++)
            {
                // The loop is bounded by Length, not by the size of Data.
                ref var subscriberEvent = ref subscriberEvents.Data[i];
                if (subscriberEvent.Category == SharedStateEventDefinition.Category.Memory)
                {
                    StateShareStatMemory.Total++;
                    if (subscriberEvent.Complete)
                    {
                        StateShareStatMemory.Count++;
                    }
                }
                else if (subscriberEvent.Category == SharedStateEventDefinition.Category.Challenge)
                {
                    StateShareStatChallenge.Total++;
                    if (subscriberEvent.Complete)
                    {
                        StateShareStatChallenge.Count++;
                    }
                }
                else if (subscriberEvent.Category == SharedStateEventDefinition.Category.Archaeology)
                {
                    StateShareStatArchaeology.Total++;
                    if (subscriberEvent.Complete)
                    {
                        StateShareStatArchaeology.Count++;
                    }
                }
            }

            // Titles are passed as localization keys; each item formats its own count text.
            this.stateShareStatMemory.Bind("%StateShareStatMemoryTitle", StateShareStatMemory.Count, StateShareStatMemory.Total);
            this.stateShareStatChallenge.Bind("%StateShareStatChallengeTitle", StateShareStatChallenge.Count, StateShareStatChallenge.Total);
            this.stateShareStatArchaeology.Bind("%StateShareStatArchaeologyTitle", StateShareStatArchaeology.Count, StateShareStatArchaeology.Total);
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);
        }

        private void ContinueButton_LeftClick(IUIButton source)
        {
            this.Acknowledge();
        }

        /// <summary>
        /// Quitting asks for confirmation first: Cancel has no callback, and only Ok runs
        /// QuitToMainMenu.
        /// </summary>
        private void QuitButton_LeftClick(IUIButton source)
        {
            MessageModalWindow.ShowMessage(new MessageModalWindow.Message
            {
                Title = "%EndOfStateShareQuitToMainMenuButtonTitle",
                Description = "%EndOfStateShareQuitToMainMenuConfirmDescription",
                Buttons = new MessageBoxButton.Data[]
                {
                    new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
                    new MessageBoxButton.Data(MessageBox.Choice.Ok,
                        () =>
                        {
                            return this.QuitToMainMenu();
                        }, false)
                }
            });
        }

        /// <summary>
        /// Acknowledgement comes first, so the mandatory is marked and closure requested before the
        /// runtime leaves the game. The window is then hidden with the instant flag set, and true
        /// is returned as the Ok callback's result.
        /// </summary>
        private bool QuitToMainMenu()
        {
            this.Acknowledge();

            var runtimeStateService = Services.GetService<IRuntimeService>();

            runtimeStateService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame));

            WindowsUtils.HideWindow(this, true);

            return true;
        }

        /// <summary>
        /// When no end-of-share mandatory is found the null-conditional call does nothing, but
        /// closure is still requested.
        /// </summary>
        private void Acknowledge()
        {
            // Mandatory
            var mandatories = WindowsUtils.MandatoriesController;

            var mandatory = mandatories.FindMandatory<MandatoryEndOfStateShare>();
            mandatory?.Acknowledge();

            this.RequestClosure();
        }

        /// <summary>
        /// Tally for one category: Count holds the completed events, Total all of them.
        /// </summary>
        private struct StateShareEventCompletionStat
        {
            public int Count;
            public int Total;
        }
    }
}
