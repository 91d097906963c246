/*
 * Sets a visibility RTPC on the audio emitter of this object from whether its map tile is visible.
 * Each frame while the presentation runs, the position is mapped on the XZ plane to a hex tile,
 * the tile's visibility is looked up, and the RTPC is sent only when that state changes. The
 * component needs an AudioEmitter on the same object.
 */
#region Using Statements

using UnityEngine;

using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Components;

#endregion Using Statements


namespace Cyrotor.Mercury.Audio
{
    [RequireComponent(typeof(AudioEmitter))]
    public class VisibilityAudioController : Cyrotor.Framework.Behaviour
    {
        #region Constants

        private const float VisibleValue = 1.0f;
        private const float HiddenValue = 0.0f;

        #endregion Constants

        #region Fields And Properties

        /// <summary>
        /// A static reference resolved from a fixed GUID and shared by every instance.
        /// </summary>
        private static AudioGameParameterHandleReference visibilityRtpcReference = new AudioGameParameterHandleReference(new Cyrotor.Framework.Guid("340ede10b4faa874c94a297decab78e9"));

        private Transform cachedTransform;
        private AudioEmitter audioEmitter;
        /// <summary>
        /// Starts false, so the first visible frame sends 1; if the first tile is hidden, nothing
        /// is sent because the state has not changed.
        /// </summary>
        private bool isVisible;

        #endregion Fields And Properties


        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();

            // Do fail early if rtpc is not properly set
            if (visibilityRtpcReference.Value == null)
            {
                // Only logs; Update keeps skipping while the reference does not resolve.
                Diagnostics.LogError("Visibility RTPC is unset on game object '" + this.name + "'.");
            }

            this.cachedTransform = this.transform;
            this.audioEmitter = GetComponent<AudioEmitter>();
        }

        private void Update()
        {
            if (visibilityRtpcReference.Value == null)
                return;
            if (!this.audioEmitter.Initialized)
                return;
            if (!Presentation.Presentation.IsPresentationRunning)
                return;

            // The world position is projected onto the XZ plane and converted to offset hex
            // coordinates.
            var tileOffsetCoordinatesPosition = Terrain.TerrainHexagonMath.PlanePositionToOffsetHex(this.cachedTransform.position.ToXZVector2());

            // Should be a bool outside of map, not an exception that grows big with a simple log
            if (tileOffsetCoordinatesPosition.Row < 0 || tileOffsetCoordinatesPosition.Row >= Snapshots.WorldSnapshot.PresentationData.WorldHeight)
                return;

            // Position is outside of the world and causes an index out of range exception.
            WorldPosition worldPosition = new WorldPosition(tileOffsetCoordinatesPosition);
            // Only the row was range-checked above before this tile index is built.
            int tileIndex = worldPosition.ToTileIndex();

            bool isVisible = Presentation.Presentation.PresentationVisibilityController.IsTileVisible(tileIndex);

            // The RTPC is sent only when visibility flips, not on every frame.
            if (this.isVisible != isVisible)
            {
                this.audioEmitter.SetRTPCValue(visibilityRtpcReference.Value, isVisible ? VisibleValue : HiddenValue);
                this.isVisible = isVisible;
            }
        }

        #endregion MonoBehaviour
    }
}
