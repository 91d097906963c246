/*
 * Generic base for mandatory actions that list the local empire's idle entities from a snapshot
 * array and cycle the selection through them. Subclasses supply the array, the idle test and what
 * selecting does. RefreshData rebuilds the GUID list only when the local empire index or the
 * array's frame differs from the cached pair, so refreshing unchanged data reuses the list.
 * Activate moves round-robin from the last selected GUID to the next one. InvalidateFrames resets
 * the cached pair so the next RefreshData rebuilds.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public abstract class MandatoryIdleEntityInfo<T> : Mandatory where T: struct, IInfoWithSimulationEntityGUID
    {
        /// <summary>
        /// GUIDs that passed IsIdle at the last rebuild; its length is also what GetCount and
        /// GetDescription report.
        /// </summary>
        protected ListOfStruct<SimulationEntityGUID> idleEntitiesGuid = new ListOfStruct<SimulationEntityGUID>();

        /// <summary>
        /// Set to -1 by InvalidateFrames so the next RefreshData sees a mismatch and rebuilds.
        /// </summary>
        protected int lastSyncEmpireIndex = -1;

        protected int entityInfosFrame = -1;

        /// <summary>
        /// Lets Activate resume after the entity it selected last time instead of always starting
        /// at the first.
        /// </summary>
        private SimulationEntityGUID lastSelectedEntityGuid = SimulationEntityGUID.Zero;
        protected abstract ref ArrayWithFrame<T> FindEntityArray();

        protected abstract bool IsIdle(ref T entityInfo);

        protected abstract void Select(SimulationEntityGUID guid);

        public override string GetDescription()
        {
            if (this.MandatoryUIMapper == null)
            {
                // Without a UI mapper the text is the type name and count, for example
                // "MandatoryIdleSettlement - x 3".
                return string.Format("{0} - x {1}", GetType().Name, this.idleEntitiesGuid.Length);
            }
            return Utils.TextUtils.Localize(this.MandatoryUIMapper.Title, (float)this.idleEntitiesGuid.Length, false);
        }

        public override int GetCount()
        {
            return this.idleEntitiesGuid.Length;
        }

        public sealed override void Activate()
        {
            if (this.idleEntitiesGuid.Length == 0)
            {
                Diagnostics.LogError($"There is no idle '{typeof(T).Name}'. This action should not have been called. (Context='{GetType().Name}')");
                return;
            }
            // If the last selected GUID is not in the list, for example Zero after
            // InvalidateFrames, index stays -1 and the cycle restarts at 0.
            int index = -1;
            for (int i = 0; i < this.idleEntitiesGuid.Length; i++)
            {
                if (this.idleEntitiesGuid.Data[i] == this.lastSelectedEntityGuid)
                {
                    index = i;
                    break;
                }
            }
            // With 3 entries and the last pick found at index 2, (2 + 1) % 3 = 0 wraps to the
            // first; not found gives (-1 + 1) % 3 = 0.
            int nextIndex = (index + 1) % this.idleEntitiesGuid.Length;
            this.lastSelectedEntityGuid = this.idleEntitiesGuid.Data[nextIndex];
            Select(this.lastSelectedEntityGuid);
        }

        internal override void OnPresentationStarted()
        {
            // Clears the cache before the base start-up runs, so the first refresh of a new
            // presentation rebuilds from scratch.
            InvalidateFrames();
            base.OnPresentationStarted();
        }

        protected void InvalidateFrames()
        {
            lastSyncEmpireIndex = -1;
            entityInfosFrame = -1;
            this.lastSelectedEntityGuid = SimulationEntityGUID.Zero;
        }

        protected override bool RefreshData()
        {
            int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            ref ArrayWithFrame<T> entityArray = ref this.FindEntityArray();
            // A change of local empire or a new frame of the array makes the cached GUIDs stale;
            // otherwise the list is kept as is.
            if (this.lastSyncEmpireIndex != empireIndex || this.entityInfosFrame != entityArray.Frame)
            {
                this.idleEntitiesGuid.Clear();
                // pos holds the array length once for the loop bound.
                for (int pos = entityArray.Length, index = 0; index < pos; index++)
                {
                    ref T entityInfo = ref entityArray.Data[index];
                    if (this.IsIdle(ref entityInfo))
                    {
                        SimulationEntityGUID item = entityInfo.SimulationEntityGUID;
                        this.idleEntitiesGuid.Add(ref item);
                    }
                }
                this.lastSyncEmpireIndex = empireIndex;
                this.entityInfosFrame = entityArray.Frame;
            }
            // True while at least one idle entity remains, which keeps this mandatory raised.
            return this.idleEntitiesGuid.Length > 0;
        }
    }
}
