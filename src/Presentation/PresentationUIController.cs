/*
 * Mirrors two values from the snapshots into UI state, the local empire index and whether orders
 * can still be sent, and raises an event only when one of them actually changes. DoStart
 * subscribes to game and sandbox snapshot notifications, syncs both values once, registers the
 * controller globally and builds a resource definition table indexed by resource type. DoShutdown
 * undoes these steps and resets the luxury bounds. A game snapshot change refreshes both values,
 * while a sandbox change refreshes only the lock state.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using Cyrotor;
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;

    public class PresentationUIController : PresentationController
    {
        public event Action<int> LocalEmpireChange;

        public event Action<bool> UILockedByEndTurnChange;

        /// <summary>
        /// A byte never equals -1, so the first SynchronizeLocalEmpire call in DoStart always
        /// raises LocalEmpireChange once.
        /// </summary>
        private int localEmpireIndex = -1;

        /// <summary>
        /// Starts false, so the UI counts as locked until a sync sees the sandbox in the turn
        /// state; the first sync raises UILockedByEndTurnChange only if orders are already allowed.
        /// </summary>
        private bool canSendOrders;

        public bool IsUILockedByEndTurn   // true if it means that buildings and orders cannot be added anymore
        {
            get { return !this.canSendOrders; }
        }

        private ResourceDefinition[] resourcesDefinitions;

        /// <summary>
        /// Built by Array.AsReadOnly over resourcesDefinitions, so the Array.Clear in DoShutdown
        /// also empties what earlier readers hold through this collection.
        /// </summary>
        private ReadOnlyCollection<ResourceDefinition> readOnlyResourcesDefinition;

        public ReadOnlyCollection<ResourceDefinition> ResourcesDefinition
        {
            get { return this.readOnlyResourcesDefinition; }
        }

        /// <summary>
        /// These are -1 before the table is built and after shutdown; if no luxury definition
        /// exists, the build leaves them at int.MaxValue and int.MinValue.
        /// </summary>
        public int StartingLuxuryResourceIndex { get; private set; }
        public int EndingLuxuryResourceIndex { get; private set; }

        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();

            Snapshots.GameSnapshot.PresentationDataChanged += this.GameSnapshot_PresentationDataChanged;
            Snapshots.SandboxSnapshot.PresentationDataChanged += this.SandboxSnapshot_PresentationDataChanged;

            this.SynchronizeLocalEmpire();
            this.SynchronizeUILockedByEndTurn();

            Presentation.PresentationUIController = this;

            this.StartingLuxuryResourceIndex = -1;
            this.EndingLuxuryResourceIndex = -1;
            this.BuildResourceDefinitionsCache();

            this.OnPresentationControllerStarted();

            yield break;
        }

        public override IEnumerator DoShutdown()
        {
            Presentation.PresentationUIController = null;

            if (this.resourcesDefinitions != null)
            {
                Array.Clear(this.resourcesDefinitions, 0, this.resourcesDefinitions.Length);
                this.readOnlyResourcesDefinition = null;
            }
            this.StartingLuxuryResourceIndex = -1;
            this.EndingLuxuryResourceIndex = -1;

            this.OnPresentationControllerShutdown();

            Snapshots.GameSnapshot.PresentationDataChanged -= this.GameSnapshot_PresentationDataChanged;
            Snapshots.SandboxSnapshot.PresentationDataChanged -= this.SandboxSnapshot_PresentationDataChanged;

            yield break;
        }

        private void SandboxSnapshot_PresentationDataChanged()
        {
            this.SynchronizeUILockedByEndTurn();
        }

        private void GameSnapshot_PresentationDataChanged()
        {
            this.SynchronizeLocalEmpire();
            this.SynchronizeUILockedByEndTurn();
        }

        private void SynchronizeLocalEmpire()
        {
            // The byte is widened to int for the comparison, so values 0 to 255 all count as real
            // empire indices.
            byte empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            if (this.localEmpireIndex != empireIndex)
            {
                this.localEmpireIndex = empireIndex;
                this.LocalEmpireChange?.Invoke(this.localEmpireIndex);
            }
        }

        private void SynchronizeUILockedByEndTurn()
        {
            // Orders are allowed only while the sandbox state name equals "SandboxState_TurnMain";
            // any other name locks the UI.
            var currentCanSendOrders = Snapshots.SandboxSnapshot.PresentationData.CurrentSandboxStateName == "SandboxState_TurnMain";
            if (this.canSendOrders != currentCanSendOrders)
            {
                this.canSendOrders = currentCanSendOrders;
                this.UILockedByEndTurnChange?.Invoke(IsUILockedByEndTurn);
            }
        }

        private void BuildResourceDefinitionsCache()
        {
            var resourceDefinitions = Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.ResourceDefinition>();
            // One slot per resource type value, so every ResourceType must cast to 0..31; types
            // with no definition stay null.
            this.resourcesDefinitions = new Cyrotor.Mercury.Data.Simulation.ResourceDefinition[32];

            ResourceDefinition[] definitions = resourceDefinitions.GetValues();
            // Seeded with the extremes so Min and Max converge on the real bounds: luxury types 5,
            // 6 and 7 give 5 and 7.
            this.StartingLuxuryResourceIndex = int.MaxValue;
            this.EndingLuxuryResourceIndex = int.MinValue;
            for (int i = 0, definitionCount = definitions.Length; i < definitionCount; i++)
            {
                ResourceDefinition resourceDefinition = definitions[i];
                int resourceType = (int)resourceDefinition.ResourceType;
                // On a duplicate type the first definition keeps the slot and the later one is
                // only logged, yet it still widens the luxury bounds below.
                if (this.resourcesDefinitions[resourceType] != null)
                {
                    Diagnostics.LogError("{0} has the same resource type as {1}", new object[] { resourceDefinition.Name, this.resourcesDefinitions[resourceType].Name });
                }
                else
                {
                    this.resourcesDefinitions[resourceType] = resourceDefinition;
                }

                if (resourceDefinition is LuxuryResourceDefinition)
                {
                    this.StartingLuxuryResourceIndex = Mathf.Min(this.StartingLuxuryResourceIndex, resourceType);
                    this.EndingLuxuryResourceIndex = Mathf.Max(this.EndingLuxuryResourceIndex, resourceType);
                }
            }
            this.readOnlyResourcesDefinition = Array.AsReadOnly(this.resourcesDefinitions);
        }

        /// <summary>
        /// Checks that every slot between the bounds holds a luxury definition; bounds 5..7 with
        /// slot 6 null or non-luxury return false. With bounds left at int.MaxValue and
        /// int.MinValue the loop never runs and the result is true.
        /// </summary>
        private bool AreLuxuryResourceTypeContiguous()
        {
            for (int i = this.StartingLuxuryResourceIndex; i <= this.EndingLuxuryResourceIndex; i++)
            {
                if (!(this.resourcesDefinitions[i] is LuxuryResourceDefinition))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
