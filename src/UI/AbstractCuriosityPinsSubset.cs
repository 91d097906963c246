/*
 * Base for curiosity pin subsets: reads the collectible array from the game snapshot, matches
 * entries across refreshes by simulation GUID, and pins each collectible at its tile, shifted on
 * screen by amounts that shrink with camera distance. DirtyfyData is hooked to the game snapshot's
 * change event between presentation start and shutdown, and activation waits for that snapshot's
 * first refresh since start. Subclasses supply IsDataRelevant.
 */
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public abstract class AbstractCuriosityPinsSubset : InfoPinsSubset<CollectibleInfo>
    {
        #region Exposed variables

        /// <summary>
        /// Numerator of the vertical screen shift in SetPinPosition, divided by the world distance
        /// to the camera: 3500 at a distance of 50 lowers the anchor's y by 70, and farther pins
        /// shift less.
        /// </summary>
        [SerializeField] private float pinLineHeightFactor = 3500;

        /// <summary>
        /// Numerator of the horizontal shift: 1500 at a distance of 50 adds 30 to the anchor's x.
        /// </summary>
        [SerializeField] private float offsetFactor = 1500;

        #endregion

        #region PinsSubset implementation

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            // Hooked only after the base start coroutine finishes, and removed before the base
            // shutdown runs.
            Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged += this.DirtyfyData;
        }

        public override void OnPresentationShuttingDown()
        {
            Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged -= this.DirtyfyData;

            base.OnPresentationShuttingDown();
        }

        protected override bool IsReadyForActivation()
        {
            return Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected sealed override void GetRemoteData(out CollectibleInfo[] array, out int length, out int frame)
        {
            ref ArrayWithFrame<CollectibleInfo> collectiblesInfoArray = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.CollectibleInfo;
            array = collectiblesInfoArray.Data;
            length = collectiblesInfoArray.Length;
            frame = collectiblesInfoArray.Frame;
        }

        protected sealed override bool IsEntityAllocated(ref CollectibleInfo lhs)
        {
            // A non-zero GUID is not enough: a negative pool allocation index also marks the entry
            // as unallocated.
            return lhs.SimulationEntityGUID != Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero && lhs.PoolAllocationIndex >= 0;
        }

        protected sealed override bool IsSameEntity(ref CollectibleInfo lhs, ref CollectibleInfo rhs)
        {
            return lhs.SimulationEntityGUID == rhs.SimulationEntityGUID;
        }

        protected sealed override bool HasChanged(ref CollectibleInfo lhs, ref CollectibleInfo rhs)
        {
            return true;
        }

        protected sealed override bool HasMoved(ref CollectibleInfo lhs, ref CollectibleInfo rhs)
        {
            return lhs.TileIndex != rhs.TileIndex;
        }

        protected sealed override int ComputeLineIndex(int dataIndex)
        {
            return WorldPosition.RowFromTileIndex(this.GetData(dataIndex).TileIndex);
        }

        protected sealed override Vector3 ComputeWorldPosition(int dataIndex)
        {
            return PositioningUtils.ComputeWorldPosition(this.GetData(dataIndex).TileIndex);
        }

        protected sealed override void SetPinPosition(IPin pin, int dataIndex, ref Vector3 worldPosition, ref Vector2 screenPosition, Camera camera)
        {
            // A negative data index has no collectible to read, so the base placement is used.
            if (dataIndex < 0)
            {
                base.SetPinPosition(pin, dataIndex, ref worldPosition, ref screenPosition, camera);
                return;
            }

            // See ArmyPinsSubset.SetPinPosition for an explanation; this is a reduced version with only x,y translation for avoiding 3d artifacts.
            float distanceWithCamera = Vector3.Distance(worldPosition, camera.transform.position);

            screenPosition.x += (this.offsetFactor / distanceWithCamera);
            screenPosition.y -= (this.pinLineHeightFactor / distanceWithCamera);

            // Set the pin anchor (pivot) on screen
            pin.UITransform.Position2D = screenPosition;
        }

        #endregion
    }
}
