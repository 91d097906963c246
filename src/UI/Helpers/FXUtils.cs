using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
    /// <summary>
    /// A collection of functions for handling UI FX.
    /// </summary>
    public static class FXUtils
    {
        /// <summary>
        /// Starts or stops FX based on parameter
        /// </summary>
        /// <param name="fx"></param>
        /// <param name="startFX"></param>
        /// <param name="isFxPlaying"></param>
        public static void StartOrStopFX (this UIFxRenderer fx, bool startFX, ref bool isFxPlaying)
        {
            // The flag avoids starting an FX already playing; the caller's field must reflect the
            // real state or calls are skipped.
            if (startFX && !isFxPlaying)
            {
                fx.StartUIFx ();
                isFxPlaying = true;
            }

            // The non-short-circuit & behaves like && here since both operands are plain bools.
            if (!startFX & isFxPlaying)
            {
                fx.StopUIFx ();
                isFxPlaying = false;
            }
        }

        /// <summary>
        /// Start the FX 
        /// </summary>
        /// <param name="fx"></param>
        /// <param name="isFxPlaying"></param>
        public static void StartFX (UIFxRenderer fx, ref bool isFxPlaying)
        {
            if (!isFxPlaying)
            {
                fx.StartUIFx ();
                isFxPlaying = true;
            }
        }

        /// <summary>
        /// Stop the FX
        /// </summary>
        /// <param name="fx"></param>
        /// <param name="isFxPlaying"></param>
        public static void StopFX (this UIFxRenderer fx, ref bool isFxPlaying)
        {
            if (isFxPlaying)
            {
                fx.StopUIFx ();
                isFxPlaying = false;
            }
        }

        /// <summary>
        /// Instantiate burst UI FX. If the FX was instantiated already, this does nothing.
        /// </summary>
        /// <param name="fxAnchor">UITransform to anchor the burst FX to</param>
        /// <param name="uiFxRenderer">Existing UI FX component to update</param>
        /// <param name="fxDefinitionReference">The definition of the UI FX to instantiate</param>
        public static void InstantiateBurstFx (UITransform fxAnchor, ref UIFxRenderer uiFxRenderer, ref DatatableElementReference fxDefinitionReference)
        {
            // A non-null renderer means the FX was already created, so calling this again never
            // adds a second component.
            if (uiFxRenderer != null)
            {
                return;
            }

            // The element name is built lazily so the reference can resolve its datatable entry.
            if (StaticString.IsNullOrEmpty (fxDefinitionReference.ElementName))
            {
                fxDefinitionReference.InitializeStaticStrings ();
            }

            // The lookup result is discarded; the call only makes the definition resolve before
            // the renderer gets the reference.
            _ = fxDefinitionReference.GetDatatableElement<UIFxDefinition> ();

            // Initialize the renderer
            uiFxRenderer = fxAnchor.gameObject.AddComponent<UIFxRenderer> ();
            // The renderer is loaded before receiving the definition so that it is ready to accept
            // it.
            uiFxRenderer.LoadIfNecessary ();
            uiFxRenderer.SetUIFxDefinitionReference (ref fxDefinitionReference);
        }

        /// <summary>
        /// Instantiate a continuous UI FX. If the FX was instantiated already, this does nothing.
        /// </summary>
        /// <param name="fxAnchor">UITransform to anchor the FX to</param>
        /// <param name="fxData">Existing UI FX component to update</param>
        /// <param name="fxDefinitionReference">The definition of the UI FX to instantiate</param>
        public static void InstantiateContinuousFx (UITransform fxAnchor, ref UIFxContinuousData fxData, ref DatatableElementReference fxDefinitionReference)
        {
            // Same guard as for burst FX: an existing renderer in the data makes this a no-op.
            if (fxData.FxRenderer != null)
            {
                return;
            }

            if (StaticString.IsNullOrEmpty (fxDefinitionReference.ElementName))
            {
                fxDefinitionReference.InitializeStaticStrings ();
            }
            _ = fxDefinitionReference.GetDatatableElement<UIFxDefinition> ();

            // Initialize the renderer
            fxData.FxRenderer = fxAnchor.gameObject.AddComponent<UIFxRenderer> ();
            fxData.FxRenderer.LoadIfNecessary ();
            fxData.FxRenderer.SetUIFxDefinitionReference (ref fxDefinitionReference);
        }

        /// <summary>
        /// Check if the UI transform is valid for anchoring a UI FX to
        /// </summary>
        /// <param name="fxAnchor">UITransform to anchor the FX to</param>
        /// <returns>True if valid, False otherwise</returns>
        public static bool IsValidFxAnchor (UITransform fxAnchor)
        {
            // A valid anchor is exactly centred: pivot at (0.5, 0.5) and both axes attached at 50
            // percent. The pivot uses Vector2 equality while the percents use Mathf.Approximately.
            return fxAnchor.Pivot == new Vector2 (0.5f, 0.5f) &&
                fxAnchor.PivotXAnchor.Attach && fxAnchor.PivotYAnchor.Attach &&
                Mathf.Approximately (fxAnchor.PivotXAnchor.Percent, 0.5f) && Mathf.Approximately (fxAnchor.PivotYAnchor.Percent, 0.5f);
        }
    }
}
