using System;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Wwise.Components;

namespace Cyrotor.Mercury.Animation
{
    /// <summary>
    /// Dispatches animation events to one alteration per type. Events this controller has no
    /// alteration for bubble up to the nearest controller among its ancestors.
    /// </summary>
    [Serializable]
    public class AlterationController : Cyrotor.Framework.Behaviour
    {
        #region Fields, Properties

        [NonSerialized]
        private Alteration[]             alterationsByType       = new Alteration[10];
        [NonSerialized]
        private PresentationPawn         pawn                    = null;
        [NonSerialized]
        private PresentationSubPawn      subPawn                 = null;
        [NonSerialized]
        private AudioEmitter[]           audioEmitters           = null;
        [NonSerialized]
        private AlterationController     controllerInParent      = null;
        [NonSerialized]
        private bool loaded = false;

        public PresentationPawn Pawn
        {
            get { return pawn; }
        }

        public PresentationSubPawn SubPawn
        {
            get { return subPawn; }
        }

        public AudioEmitter[] AudioEmitters
        {
            get { return audioEmitters; }
        }

        #endregion Fields, Properties


        #region Public API

        public void LoadIFN()
        {
            if (!loaded)
                Load();
        }

        /// <summary>
        /// Register an alteration on this controller's set of local alterations.
        /// NOTA BENE: This only adds the alteration to the set, it does not load it.
        /// </summary>
        /// <param name="alteration"></param>
        public void AddAlteration(Alteration alteration)
        {
            // Values of 0 or less and 10 or more are ignored silently. A later alteration of the
            // same type replaces the earlier one.
            if ((0 < (int)alteration.EventToRespondTo) && ((int)alteration.EventToRespondTo < 10))
            {
                alterationsByType[(int)alteration.EventToRespondTo] = alteration;
            }
        }

        // Common API.
        public void NotifyAlteration(MecanimEvent.ExecutionMode executionMode, MecanimEventInterpreter interpreter,
            MecanimEvent mecanimEvent, ref MecanimEventData.MecanimEventAndTimingInfo mecanimEventAndTimingInfo)
        {
            // Bubbles up only when this controller did not handle the event, so the nearest
            // matching alteration wins.
            if (TryConsumeAlteration(executionMode, interpreter, mecanimEvent, ref mecanimEventAndTimingInfo))
            {
                if (controllerInParent != null)
                    controllerInParent.NotifyAlteration(executionMode, interpreter, mecanimEvent, ref mecanimEventAndTimingInfo);
            }
        }

        #endregion Public API


        #region Private and Protected Methods

        private void Load()
        {
            pawn             = this.SafeGetComponentInParent<PresentationPawn>();
            subPawn          = this.SafeGetComponentInParent<PresentationSubPawn>();
            // Emitters are taken from this object only, not from its parents.
            audioEmitters = transform.GetComponents<AudioEmitter>();

            // Loads the parent first so the chain is ready before events bubble upward.
            controllerInParent = this.SafeGetComponentInParent<AlterationController>();
            if (controllerInParent != null)
                controllerInParent.LoadIFN();

            // Let the individual alterations lazy load themselves
            loaded = true;
        }

        /// <summary>
        /// Get the closest parent object with a given component.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private T SafeGetComponentInParent<T>() where T : UnityEngine.Behaviour
        {
            for (var parentTransform = transform; parentTransform != null; parentTransform = parentTransform.parent)
            {
                var component = parentTransform.GetComponent<T>();
                // Skips this object so the search for a parent controller does not return itself.
                if ((component != null) && (component != (UnityEngine.Object)this))
                    return component;
            }

            return default(T);
        }

        /// <summary>
        /// Use the ALREADY LOADED local alteration for a given event, if it exists in our SET of alterations.
        /// NOTA BENE: We don't load an individual alteration that is not already loaded as part of the SET.
        /// </summary>
        /// <param name="executionMode"></param>
        /// <param name="interpreter"></param>
        /// <param name="mecanimEvent"></param>
        /// <param name="mecanimEventAndTimingInfo"></param>
        /// <returns></returns>
        private bool TryConsumeAlteration(MecanimEvent.ExecutionMode executionMode, MecanimEventInterpreter interpreter,
            MecanimEvent mecanimEvent, ref MecanimEventData.MecanimEventAndTimingInfo mecanimEventAndTimingInfo)
        {
            if ((alterationsByType == null) || (alterationsByType.Length == 0))
            {
                return true; // We haven't finished loading - let our parents try triggering an event.
            }

            // There is no range check; a type of 10 or more would throw here.
            int typeIndex = (int)mecanimEvent.Alteration.AlterationType;
            if (alterationsByType[typeIndex] == null)
            {
                return true; // We have no such local alteration - let our parents figure something out.
            }

            // We have a loaded alteration for this event - trigger it and don't go through with the parent checks.
            alterationsByType[typeIndex].StartEvent(executionMode, this, interpreter, mecanimEvent, ref mecanimEventAndTimingInfo);
            // False stops the bubbling.
            return false;
        }

        #endregion Private and Protected Methods
    }
}
