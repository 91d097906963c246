/*
 * Posts start and stop audio events for unit movement and turret azimuth rotation, chosen per
 * presentation unit definition. Load registers the module as the single static Instance and
 * subscribes to runtime changes. The lookup tables are built from the inspector arrays when the
 * runtime executes and are emptied when it terminates. Release unsubscribes and clears Instance.
 * The two handlers can only find events between an Execute and the next Terminate, because the
 * tables are null outside that window.
 */
#region Using Statements

    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Cyrotor;
    using Cyrotor.Wwise.Audio;
    using Cyrotor.Wwise.Components;
    using Cyrotor.Mercury.Data.World;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Framework;
    using Cyrotor.Framework.Runtime;


#endregion Using Statements


namespace Cyrotor.Mercury.Audio
{
    internal class UnitAudioModule : AudioModule
    {
        #region Fields And Properties

        /// <summary>
        /// Set at the end of a successful Load and reset by Release. A second module that finds it
        /// already set ends its own Load early.
        /// </summary>
        public static UnitAudioModule Instance;

        [SerializeField]
        private UnitAudioEvent[] movementAudioEvents;
        [SerializeField]
        private UnitAudioEvent[] azimutRotationAudioEvents;

        /// <summary>
        /// Null until the first RuntimeChangeAction.Execute and again after Terminate.
        /// </summary>
        private Dictionary<PresentationUnitDefinition, StartStopEventReferences> movementEventsDictionary;
        private Dictionary<PresentationUnitDefinition, StartStopEventReferences> azimutRotationEventsDictionary;

        private IAudioService audioService;
        private IRuntimeService runtimeService;

        #endregion Fields And Properties


        #region Public Methods

        public bool OnPawnMovementChanged(PresentationPawn pawn, bool started)
        {
            // The null-conditional chain returns false for a missing pawn, unit or definition. A
            // false result means that no event was posted.
            if (pawn?.PresentationUnit?.PresentationUnitDefinition == null)
                return false;
            if (!movementEventsDictionary.TryGetValue(pawn.PresentationUnit.PresentationUnitDefinition, out var startStopEventReferences))
                return false;
            // The started flag chooses between the start and stop event of the pair.
            var audioEventHandle = started ? startStopEventReferences.StartEventReference.Value : startStopEventReferences.StopEventReference.Value;
            if (audioEventHandle == null)
                return false;
            // The event is posted on the audio entity of the pawn's main sub-pawn.
            audioService.PostEvent(audioEventHandle, pawn.MainSubPawn.AudioEmitter.AudioEntityGUID);
            return true;
        }

        public bool OnAzimutRotationChanged(PresentationPawn pawn, bool started)
        {
            // Uses the same lookup and start/stop choice as movement, but reads the rotation
            // table.
            if (!azimutRotationEventsDictionary.TryGetValue(pawn.PresentationUnit.PresentationUnitDefinition, out var startStopEventReferences))
                return false;
            var audioEventHandle = started ? startStopEventReferences.StartEventReference.Value : startStopEventReferences.StopEventReference.Value;
            // Rotation entries are stored even without events, so a missing handle is caught here
            // at post time.
            if (audioEventHandle == null)
                return false;
            audioService.PostEvent(audioEventHandle, pawn.MainSubPawn.AudioEmitter.AudioEntityGUID);
            return true;
        }

        #endregion Public Methods


        #region AudioModule Overrides

        protected override IEnumerator Load(IAudioService audioService)
        {
            // A duplicate module logs an error and stops before it subscribes or takes the audio
            // service, which leaves the first instance in place.
            if (Instance != null)
            {
                Diagnostics.LogError("There can only be one instance of UnitAudioModule");
                yield break;
            }

            this.audioService = audioService;

            // A missing runtime service throws before Instance is set, so the module stays
            // unregistered.
            this.runtimeService = Services.GetService<IRuntimeService>();
            if (this.runtimeService == null)
            {
                throw new MissingServiceException(typeof(IRuntimeService));
            }

            // From this subscription on, runtime Execute and Terminate drive LoadData and
            // UnloadData.
            this.runtimeService.RuntimeChange += IRuntimeService_RuntimeChange;

            Instance = this;
        }

        protected override void Release()
        {
            // Undoes the steps of Load; it expects Load to have set runtimeService.
            Instance = null;

            this.runtimeService.RuntimeChange -= IRuntimeService_RuntimeChange;

            this.runtimeService = null;
            this.audioService = null;
        }

        #endregion AudioModule Overrides


        #region Private Methods

        private void LoadData()
        {
            // PawnDefinition Movement
            movementEventsDictionary = new Dictionary<PresentationUnitDefinition, StartStopEventReferences>();

            // Dictionary.Add throws if the same definition appears in two entries.
            for (int i = movementAudioEvents.Length - 1; i >= 0; i--)
            {
                // Static strings are initialized before the reference resolves its datatable
                // element.
                movementAudioEvents[i].DefinitionReference.InitializeStaticStrings();
                var presentationUnitDefinition = movementAudioEvents[i].DefinitionReference.GetDatatableElement<PresentationUnitDefinition>();

                // Entries that lack a definition, a start event or a stop event are logged and
                // skipped, so every stored movement pair has both events.
                if (presentationUnitDefinition == null)
                {
                    Diagnostics.LogError($"Missing PresentationUnitDefinition for movementAudioEvent at index: '{i}'. Check the UnitAudioModule in the Mercury Main scene.");
                    continue;
                }
                if (movementAudioEvents[i].StartEventReference.Value == null)
                {
                    Diagnostics.LogError($"Missing StartEventReference for movementAudioEvent of PresentationUnitDefinition: '{presentationUnitDefinition.Name}' at index: '{i}'. Check the UnitAudioModule in the Mercury Main scene.");
                    continue;
                }
                if (movementAudioEvents[i].StopEventReference.Value == null)
                {
                    Diagnostics.LogError($"Missing StopEventReference for movementAudioEvent of PresentationUnitDefinition: '{presentationUnitDefinition.Name}' at index: '{i}'. Check the UnitAudioModule in the Mercury Main scene.");
                    continue;
                }

                movementEventsDictionary.Add(presentationUnitDefinition, new StartStopEventReferences(movementAudioEvents[i].StartEventReference, movementAudioEvents[i].StopEventReference));
            }

            // PawnDefinition AzimutRotation
            azimutRotationEventsDictionary = new Dictionary<PresentationUnitDefinition, StartStopEventReferences>();

            for (int i = azimutRotationAudioEvents.Length - 1; i >= 0; i--)
            {
                azimutRotationAudioEvents[i].DefinitionReference.InitializeStaticStrings();
                var presentationUnitDefinition = azimutRotationAudioEvents[i].DefinitionReference.GetDatatableElement<PresentationUnitDefinition>();

                // Rotation entries are checked only for a definition, and no error is logged when
                // it is missing.
                if (presentationUnitDefinition == null)
                    continue;

                azimutRotationEventsDictionary.Add(presentationUnitDefinition, new StartStopEventReferences(azimutRotationAudioEvents[i].StartEventReference, azimutRotationAudioEvents[i].StopEventReference));
            }
        }

        private void UnloadData()
        {
            // PawnDefinition Movement
            movementEventsDictionary.Clear();
            // From here until the next Execute, the handlers have no tables to search.
            movementEventsDictionary = null;

            // PawnDefinition AzimutRotation
            azimutRotationEventsDictionary.Clear();
            azimutRotationEventsDictionary = null;
        }

        #endregion Private Methods


        #region Events Handling

        private void IRuntimeService_RuntimeChange(object sender, RuntimeChangeEventArgs e)
        {
            // Runtime actions other than Execute and Terminate are ignored.
            switch (e.Action)
            {
                case RuntimeChangeAction.Execute:
                    LoadData();
                    break;
                case RuntimeChangeAction.Terminate:
                    UnloadData();
                    break;
            }
        }

        #endregion Events Handling


        #region SubTypes

        /// <summary>
        /// One inspector row that links a unit definition reference to its start and stop event
        /// references.
        /// </summary>
        [System.Serializable]
        private struct UnitAudioEvent
        {
            [DatatableElementReference(typeof(PresentationUnitDefinition))]
            public DatatableElementReference DefinitionReference;
            public AudioEventHandleReference StartEventReference;
            public AudioEventHandleReference StopEventReference;
        }

        /// <summary>
        /// The start and stop references stored in the lookup tables for one definition.
        /// </summary>
        private struct StartStopEventReferences
        {
            public AudioEventHandleReference StartEventReference;
            public AudioEventHandleReference StopEventReference;

            public StartStopEventReferences(AudioEventHandleReference startEventReference, AudioEventHandleReference stopEventReference)
            {
                this.StartEventReference = startEventReference;
                this.StopEventReference = stopEventReference;
            }
        }

        #endregion SubTypes
    }
}
