/*
 * Stores camera tuning as a ScriptableObject asset that can be created from the editor's asset
 * menu. Most settings are MinMaxCurve values, which map a 0–1 abscissa through an AnimationCurve
 * onto a value range. Scalar settings cover rotation, scroll stepping and the minimum height above
 * ground.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "CameraProfile", menuName = "Cyrotor/CameraMoverProfile", order = 1)]
public class MercuryCameraMoverProfile : ScriptableObject
{
    /// <summary>
    /// MinValue and MaxValue bound the output, and the curve's value picks the point between them.
    /// </summary>
    [System.Serializable]
    public struct MinMaxCurve
    {
        public float MinValue;
        public float MaxValue;
        public AnimationCurve Curve;
        public static MinMaxCurve DefaultLinear(float abscissa0Value, float abscissa1Value)
        {
            // Keeps MinValue below MaxValue and flips the curve for a descending range.
            // DefaultLinear(0.5, 0.3) stores Min 0.3 and Max 0.5 with a curve from 1 down to 0, so
            // abscissa 0 gives 0.5 and abscissa 1 gives 0.3. Equal inputs take the else branch and
            // yield a constant.
            if (abscissa0Value < abscissa1Value)
            {
                var linearCurve = new MinMaxCurve();
                linearCurve.MinValue = abscissa0Value;
                linearCurve.MaxValue = abscissa1Value;
                linearCurve.Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
                return linearCurve;
            }
            else
            {
                var linearCurve = new MinMaxCurve();
                linearCurve.MinValue = abscissa1Value;
                linearCurve.MaxValue = abscissa0Value;
                linearCurve.Curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
                return linearCurve;
            }
        }


        public float Evaluate(float t)
        {
            // t is clamped to 0–1 before sampling, so Evaluate(1.5) equals Evaluate(1). The curve
            // result is the Lerp factor between MinValue and MaxValue, and Mathf.Lerp also clamps
            // that factor to 0–1.
            return Mathf.Lerp(this.MinValue, this.MaxValue, this.Curve.Evaluate(Mathf.Clamp01(t)));
        }
    }
    public string Name;

    [Tooltip("Transform the Abscissa in 0-1 into camera translation speed")]
    public MinMaxCurve TranslationSpeed;

    [Tooltip("Transform the Abscissa in 0-1 into camera altitude.")]
    public MinMaxCurve Altitude;
    [Tooltip("Transform the Abscissa in 0-1 into camera angle.")]
    public MinMaxCurve CameraAngle;
    [Tooltip("Transform the Abscissa in 0-1 into scroll wheel damping")]
    public MinMaxCurve ScrollWheelMaxVelocity;
    [Tooltip("Transform the Abscissa in 0-1 into the max vertical position in the screen (0-1) where should stay the map.")]
    public MinMaxCurve UpperScreenPartInMap = MinMaxCurve.DefaultLinear(0.5f, 0.7f);
    [Tooltip("Transform the Abscissa in 0-1 into the min vertical position in the screen (0-1) where should stay the map.")]
    public MinMaxCurve LowerScreenPartInMap = MinMaxCurve.DefaultLinear(0.5f, 0.3f);
    [Tooltip("Tell that when unzooming the mouse cursor should not move relative to terrain")]
    public bool UnzoomUseMousePosition = true;
    [Cyrotor.Graphics.Tools.ConditionalHide("UnzoomUseMousePosition", false, 1, "When unzooming while not using mouse position, the position of the screen that should not move relative to terrain.")]
    public float UnzoomWithoutMousePositionYPosition = 0.5f;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old name RotationSpeed.
    /// </summary>
    [FormerlySerializedAs("RotationSpeed")]
    [Tooltip("Keyboard Rotation Speed in deg/s")]
    public float KeyboardRotationSpeed = 50f;

    [Tooltip("When rotating where is the screen point that define the rotation center on the ground.")]
    public float RotationPickYPosition = 0.5f;

    [Tooltip("Scroll wheel step count between closest to farest view. (min is 1)")]
    public int ScrollWheelAbscissaStepCount = 10;

    [Tooltip("Min allowed camera height above ground.")]
    public float MinAltitudeAboveGround = 0.5f;
}
