using Cyrotor.Hexagon;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;
using WorldPositionInterop = Cyrotor.Mercury.WorldPosition;

namespace Cyrotor.Mercury
{
    /// <summary>
    /// Converts map tile positions into Unity scene positions; the plane's y becomes the scene's z.
    /// </summary>
    public static class WorldPositionExtensions
    {
        /// <summary>
        /// Goes through the presentation world controller, which may apply world wrap.
        /// </summary>
        public static Vector3 ToVector3(this WorldPositionInterop position, bool needElevation = true)
        {
            return Presentation.Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(position, needElevation);
        }

        /// <summary>
        /// Raw offset-hex plane position with no wrap correction, so tiles near an edge may land
        /// outside the visible copy.
        /// </summary>
        public static Vector3 ToVector3NoCyclicity(this WorldPositionInterop position, bool needElevation)
        {
            var vector = TerrainHexagonMath.OffsetHexToPlanePosition(new OffsetCoords(position.Column, position.Row));
            float elevation = 0;

            if (needElevation)
            {
                // Elevation reads the local empire's tile data, so a snapshot must exist before
                // calling.
                var tileInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[position.ToTileIndex()];
                elevation = TerrainHexagonMath.HexElevationStepToTerrainElevation((int)tileInfo.Elevation);
            }

            return new Vector3(vector.x, elevation, vector.y);
        }

        /// <summary>
        /// Position relative to the given patch, placed in that patch's scene frame so neighbours
        /// across a wrap line up.
        /// </summary>
        public static Vector3 ToVector3SamePatch(this WorldPositionInterop worldPosition, WorldPositionInterop patchPosition, bool needElevation = true)
        {
            // Invalid positions map to the origin instead of throwing.
            if (!worldPosition.IsWorldPositionValid())
            {
                return Vector3.zero;
            }

            WorldPatch worldPatch = Presentation.Presentation.PresentationWorldController.GetWorldPatchAtPosition(patchPosition);
            Vector2 patchLocalPlanePosition = worldPosition.ToVector2() - worldPatch.PatchTheoreticalPosition;
            float elevation = 0.0f;
            if (needElevation)
            {
                var tileInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[worldPosition.ToTileIndex()];
                elevation = TerrainHexagonMath.HexElevationStepToTerrainElevation((int)tileInfo.Elevation);
            }
            Vector3 patchLocalPosition = new Vector3(patchLocalPlanePosition.x, elevation, patchLocalPlanePosition.y);
            return worldPatch.PatchPosition + patchLocalPosition;
        }
    }
}
