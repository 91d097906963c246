/*
 * Base class for alterations, which are reactions bound to one Mecanim event type through
 * EventToRespondTo. A non-serialized flag records whether the alteration has loaded. LoadIFN and
 * UnloadIFN call the virtual Load or Unload only when the flag calls for it, so repeated calls do
 * nothing. Subclasses override Load and Unload to prepare or free their own data and must call the
 * base versions so the flag stays correct. StartEvent is the abstract entry point that runs when
 * the event fires.
 */
using System;
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Animation
{
    [Serializable]
    public abstract class Alteration : Cyrotor.Mercury.Data.World.Alteration
    {
        #region Fields, Properties

        /// <summary>
        /// AlterationController uses this value as the slot index for the alteration, and it
        /// accepts only values from 1 to 9.
        /// </summary>
        public MecanimEvent.AlterationType EventToRespondTo = default;
        public bool Verbose = false;

        /// <summary>
        /// Not serialized, so it is not saved with the asset and starts false for each new
        /// instance.
        /// </summary>
        [NonSerialized]
        private bool loaded = false;

        public bool Loaded
        {
            get { return loaded; }
        }

        #endregion Fields, Properties


        #region Public API

        public void LoadIFN()
        {
            if (!loaded)
                Load();
        }

        public void UnloadIFN()
        {
            if (loaded)
                Unload();
        }

        /// <summary>
        /// The alteration is notified that a Mecanim event it needs occured.
        /// </summary>
        /// <param name="executionMode"></param>
        /// <param name="controller"></param>
        /// <param name="interpreter"></param>
        /// <param name="mecanimEvent"></param>
        /// <param name="mecanimEventAndTimingInfo"></param>
        public abstract void StartEvent(MecanimEvent.ExecutionMode executionMode, AlterationController controller, MecanimEventInterpreter interpreter,
            MecanimEvent mecanimEvent, ref MecanimEventData.MecanimEventAndTimingInfo mecanimEventAndTimingInfo);

        #endregion Public API


        #region Private and Protected Methods

        /// <summary>
        /// Overrides should call this, because it is the only place the flag becomes true; a
        /// LoadIFN whose override skips it will run Load again on the next call.
        /// </summary>
        protected virtual bool Load()
        {
            loaded = true;
            return true;
        }

        protected virtual void Unload()
        {
            loaded = false;
        }

        protected string BaseDebugString(AlterationController controller, MecanimEventInterpreter interpreter,
            MecanimEvent mecanimEvent, ref MecanimEventData.MecanimEventAndTimingInfo mecanimEventAndTimingInfo)
        {
            // Stays "Unknown" when the interpreter has no MecanimEventData to resolve the state
            // hash into a name.
            string clipName = "Unknown";
            if (interpreter.MecanimEventData != null)
            {
                clipName = interpreter.MecanimEventData.GetStateNameFromStateHash(mecanimEventAndTimingInfo.FullPathHash);
            }

            return string.Format("{0} ({1}) triggered by animation {2} in object {3}",
                this.name, this.GetType(), clipName, controller.name);
        }

        #endregion Private and Protected Methods
    }
}
