/*
 * Pins curiosities the local empire can still pick up: IsDataRelevant hides one once that empire
 * has collected it this turn, when it is not available to that empire, or when
 * CollectibleVisibilityHelper rejects its tile given whether the empire has detected it.
 */
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.UI
{
    [System.Serializable]
    public class CollectableCuriosityPinsSubset : AbstractCuriosityPinsSubset
    {
        protected override bool IsDataRelevant(int dataIndex)
        {
            ref Cyrotor.Mercury.Interop.CollectibleInfo collectibleInfo = ref this.GetData(dataIndex);

            int localPlayerEmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            // Pick up exception when curiosity has been collected this turn.
            if (collectibleInfo.IsCollectedThisTurnBy(localPlayerEmpireIndex))
                return false;

            if (!collectibleInfo.IsAvailableFor(localPlayerEmpireIndex))
                return false;

            bool locallyDetected = collectibleInfo.IsDetectedBy(localPlayerEmpireIndex);

            // Hide 3D Pawns Too far from navigation influence.
            if (!CollectibleVisibilityHelper.IsCollectibleVisibleAt(collectibleInfo.TileIndex, detected: locallyDetected))
                return false;

            return true;
        }
    }
}
