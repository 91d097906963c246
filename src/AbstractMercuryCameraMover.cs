/*
 * Turns abstract input hooks into a smoothed top-down camera pose each frame. The hooks, which
 * subclasses supply, cover mouse position, scroll, grab, focus, reset rotation and a four-axis
 * keyboard or controller vector. UpdateCamera filters the mouse and builds a CameraUpdateContext
 * from the theoretical pose rather than the live transform. It then runs the focus, zoom,
 * minimum-height, stay-in-zone, grab, rotation and translation handlers in a fixed order. Each
 * handler stores a pending "to do" offset that later frames consume in SmoothDamp steps. Zoom is
 * the abscissa in [0,1], and profile curves map it to altitude, pitch and speeds. The pose is
 * copied to the real camera only when it has moved enough, and the near and far planes are then
 * refitted by picking the zone's planes.
 */
using System;
using System.Runtime.InteropServices;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Camera;
using Cyrotor.Graphics.Fx;
using Cyrotor.Graphics.NativeWrapper;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Tools;
using Cyrotor.Graphics.Tools.Curves;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// ExecuteInEditMode lets the update also run in the editor, so edge panning is gated on
/// Application.isPlaying further down. The zoom ratio this class provides is the current abscissa,
/// and Load registers the instance as an ICameraZoomRatioProvider under its render context index.
/// </summary>
[ExecuteInEditMode]
public abstract class AbstractMercuryCameraMover : BaseCameraMover, ICameraZoomRatioProvider
{
	/// <summary>
	/// Holds SmoothDamp durations in seconds for each input source. The active entry is chosen each
	/// frame with DampingProfileIndex clamped into the array, and smaller durations follow input
	/// more closely.
	/// </summary>
	[Serializable]
	public struct DampingProfile
	{
		public string Name;
		[Tooltip("Keyboard horizontal translation smoothness.")]
		public float KeyboardTranslationDampingDuration;
		[Tooltip("Keyboard vertical translation smoothness.")]
		public float KeyboardAbscissaDampingDuration;
		/// <summary>
		/// Unlike the other fields, this one is a rate rather than a duration: the abscissa change
		/// per second for full eased input. With 0.5, holding full zoom input for one second moves
		/// the abscissa by half of its [0,1] range.
		/// </summary>
		[Tooltip("Keyboard vertical translation speed.")]
		public float KeyboardAbscissaSpeed;
		[Tooltip("Mouse position filtering intensity.")]
		public float MousePositionDampingDuration;
		[Tooltip("Scroll wheel zoom change smoothness")]
		public float ScrollWheelAbscissaDampingDuration;
		[Tooltip("Mouse grab smoothness while grabbing")]
		public float MouseGrabDampingDuration;
		[Tooltip("Mouse grab smoothness after releasing the grab.")]
		public float MouseGrabReleasedDampingDuration;
		[Tooltip("Recentering force smoothness")]
		public float StayInVisibleZoneDampingDuration;
		[Tooltip("Keyboard rotation smoothness.")]
		public float KeyboardRotationDampingDuration;
		[Tooltip("Focus force")]
		public float FocusDampingDuration;
		[Tooltip("Reset rotation smoothness.")]
		public float ResetRotationDampingDuration;
		/// <summary>
		/// FocusDampingDuration is multiplied by focusTimeMultiplier at each use, so FocusAt
		/// callers can stretch or shorten it per request.
		/// </summary>
		public static DampingProfile CreateDefault()
		{
			return new DampingProfile
			{
				Name = "Default",
				KeyboardTranslationDampingDuration = 0.1f,
				KeyboardAbscissaDampingDuration = 0.1f,
				KeyboardAbscissaSpeed = 0.5f,
				MousePositionDampingDuration = 0.05f,
				ScrollWheelAbscissaDampingDuration = 0.2f,
				MouseGrabDampingDuration = 0.05f,
				MouseGrabReleasedDampingDuration = 0.25f,
				StayInVisibleZoneDampingDuration = 0.2f,
				KeyboardRotationDampingDuration = 0.1f,
				FocusDampingDuration = 0.1f,
				ResetRotationDampingDuration = 0.25f
			};
		}
		/// <summary>
		/// DampingProfile is a struct, so putting this value in DampingProfiles stores a copy;
		/// editing an array entry leaves the static value unchanged.
		/// </summary>
		public static DampingProfile DefaultProfile = CreateDefault();
	}
	/// <summary>
	/// One frame's inputs and pose snapshot. It is built from theoricalCameraPosition and
	/// theoricalCameraEulerAngles, not from the transform. Most handlers take it by value.
	/// ApplyAzimuthRotation and ApplyTranslation take it by ref so that ApplyTranslation sees the
	/// rotated position and angles.
	/// </summary>
	public struct CameraUpdateContext
	{
		public Matrix4x4 CameraLocalToWorldMatrix;
		public Vector3 CameraPosition;
		public float CameraHalfTanFieldOfView;
		public Vector3 CameraEulerAngles;
		/// <summary>
		/// Components as read by the handlers: x is sideways pan, z is forward pan, y is zoom
		/// (abscissa) change and w is yaw rotation.
		/// </summary>
		public Vector4 KeyboardAndControllerPropulsion;
		public MercuryCameraMoverProfile MoverProfile;
		public DampingProfile DampingProfile;
		/// <summary>
		/// Zero when the context comes from HandleMinMaxZoomRatioChange, which only schedules
		/// pending offsets and applies none of them.
		/// </summary>
		public float Dt;
		public float ScrollWheel;
		public Vector3 FilteredMousePosition;
	}
	/// <summary>
	/// Must hold at least one entry, because every lookup clamps DampingProfileIndex into the array
	/// length and then indexes it.
	/// </summary>
	public DampingProfile[] DampingProfiles = new DampingProfile[1] { DampingProfile.DefaultProfile };
	/// <summary>
	/// Asset GUIDs that ResolveDependencies loads into profileInstances, in the same order.
	/// CurveProfileIndex picks the active curve profile.
	/// </summary>
	[FakeAssetReference(typeof(MercuryCameraMoverProfile))]
	[FormerlySerializedAs("profiles")]
	public Cyrotor.Framework.Guid[] Profiles = new Cyrotor.Framework.Guid[0];
	/// <summary>
	/// Measured in screen pixels between two raw samples. A jump larger than this makes the
	/// filtered position snap to the new sample instead of sweeping across the screen.
	/// </summary>
	[Tooltip("Value of one frame mouse move indicating a lost focus")]
	public float LargeMouseMove = 50f;
	/// <summary>
	/// The real camera transform is rewritten only when the theoretical position differs from it by
	/// more than this distance, or when an Euler angle differs by more than 0.0001 degrees.
	/// </summary>
	public float MinDeltaMove = 0.001f;
	/// <summary>
	/// Serves as maxSpeed for nearly every SmoothDamp call. HighMaxVelocity replaces it only for
	/// the focus translation.
	/// </summary>
	public float LowMaxVelocity = 10000f;
	public float HighMaxVelocity = 10000f;
	/// <summary>
	/// When false, the keyboard pan velocity is forced to zero and no edge propulsion is added.
	/// Wheel, grab, focus and stay-in-zone moves still apply.
	/// </summary>
	[NonSerialized]
	protected bool enablePanning = true;
	/// <summary>
	/// AddEdgePropulsion clamps this to [0,1]. It then scales the edge push and sets where the
	/// pixel margin falls between EdgePanningMinMargin and EdgePanningMaxMargin.
	/// </summary>
	[NonSerialized]
	protected float edgePanningRate = 0.5f;
	public float MaxKeyboardPropulsion = 4f;
	/// <summary>
	/// Per-axis multipliers for x and z keyboard input. The larger one, clamped to [0,1] and
	/// multiplied by MaxKeyboardPropulsion, also caps the length of the combined keyboard and edge
	/// propulsion.
	/// </summary>
	[NonSerialized]
	protected Vector2 keyboardPanningRate = new Vector2(0.75f, 0.75f);
	public float EdgePanningMaxPropulsion = 3f;
	public float EdgePanningMaxMargin = 5f;
	/// <summary>
	/// The margins are pixel widths at each screen side. The delay is how long the cursor must stay
	/// inside them before any push starts, and the acceleration time is how long the push takes to
	/// ramp up to full strength.
	/// </summary>
	[Min(2f)]
	public float EdgePanningMinMargin = 3f;
	public float EdgePanningDelay = 0.3f;
	public float EdgePanningAccelerationTime = 1f;
	/// <summary>
	/// When set, yaw eases back to zero whenever no rotation input is given. Its stored value is
	/// also held within plus or minus (MaxRotationDegTheorical + AngleDeltaEpsilon) before each
	/// frame's delta is added.
	/// </summary>
	public bool AutoResetRotation = true;
	public float MaxRotationDegTheorical = 30f;
	public float AngleDeltaEpsilon = 5f;
	[HideInInspector]
	public int DampingProfileIndex;
	/// <summary>
	/// Passed to ComputeNearFar: the margin widens the fitted depth range, and the other two clamp
	/// the near and far results.
	/// </summary>
	[SerializeField]
	private float cameraNearFarClipPlaneMargin = 2f;
	[SerializeField]
	private float minCameraNearClipPlane = 0.3f;
	[SerializeField]
	private float maxCameraFarClipPlane = 800f;
	/// <summary>
	/// The share of the on-screen footprint width that is added on each side of the map bounds
	/// along x. With 0.5 and a footprint 100 units wide, the camera may show up to 50 units past
	/// either x edge.
	/// </summary>
	[SerializeField]
	private float maxLeftRightEdgeOfTheWorldScreenProportion = 0.5f;
	/// <summary>
	/// Must stay below the loaded profile count. UpdateCamera does nothing at all otherwise, and
	/// several helpers index profileInstances with this value without clamping it.
	/// </summary>
	public int CurveProfileIndex;
	public bool ShowChangeOnGUI;
	public bool ShowChangeDebugValue;
	public bool ShowCross;
	/// <summary>
	/// Changing this at runtime takes effect on the next UpdateCamera, which unregisters the OnGUI
	/// callback and registers it again with the new priority.
	/// </summary>
	[ConditionalHide("ShowChangeOnGUI", true)]
	public float OnGUIPriority;
	/// <summary>
	/// The GUI text and the Time.time at which it expires. UpdateCamera clears the text once that
	/// time has passed.
	/// </summary>
	[NonSerialized]
	protected string message;
	[NonSerialized]
	protected float messageEndDate;
	/// <summary>
	/// Limits for zoom targets. The property setters call HandleMinMaxZoomRatioChange, which
	/// schedules a move back inside the limits when the current abscissa falls outside them.
	/// </summary>
	private float minZoomRatio;
	private float maxZoomRatio = 1f;
	[NonSerialized]
	private MercuryCameraMoverProfile[] profileInstances = new MercuryCameraMoverProfile[0];
	/// <summary>
	/// While the time remaining is positive, ApplyTranslation eases the pending sequence
	/// translation with its own damping time and max velocity, and counts the time down. During
	/// that time the wheel zoom, keyboard and wheel abscissa changes and mouse grab are ignored.
	/// </summary>
	protected Vector3 cameraSequenceTranslationToDo;
	protected Vector3 cameraSequenceTranslationToDoVelocity;
	protected float cameraSequenceTranslationToDoMaxVelocity;
	protected float cameraSequenceTranslationToDoDampingTime;
	protected float cameraSequenceTranslationToDoTimeRemaining;
	/// <summary>
	/// Replaces the footprint-based widening of the map bounds along x when the pickable zone uses
	/// map cycling.
	/// </summary>
	private static readonly float MapCyclicRangeExtention = 15000f;
	private IPickableZone pickableZone;
	private Vector3 lastMousePosition = Vector3.zero;
	private Vector3 currentMousePosition;
	/// <summary>
	/// The current zoom position. HandleKeyboardAbscissaChange keeps it clamped to [0,1], and every
	/// profile curve is evaluated at it.
	/// </summary>
	private float abscissa;
	private Vector3 keyboardTranslationVelocity;
	private Vector3 keyboardTranslationAcceleration;
	private float keyboardAbscissaVelocity;
	private float keyboardAbscissaAcceleration;
	private Vector3 mouseVelocity;
	/// <summary>
	/// The zoom still to apply. The sum abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo is
	/// the zoom the camera is heading to, and that sum is used whenever a new target is computed.
	/// </summary>
	private float scrollWheelAbscissaToDo;
	private float scrollWheelAbscissaToDoVelocity;
	private Vector3 scrollWheelTranslationToDo;
	private Vector3 scrollWheelTranslationToDoVelocity;
	/// <summary>
	/// A horizontal offset that would bring the grabbed ground point back under the cursor. It is
	/// consumed while grabbing and cleared when the grab ends.
	/// </summary>
	private Vector3 mouseGrabTranslationToDo;
	private Vector3 mouseGrabTranslationToDoVelocity;
	private Vector3 mouseGrabTranslationToDoAcceleration;
	/// <summary>
	/// The world point picked under the cursor when the grab started. It stays fixed while the
	/// button is held.
	/// </summary>
	private Vector3 mouseGrabPosition;
	private Vector3 stayInVisibleZoneTranslationToDo;
	private Vector3 stayInVisibleZoneTranslationToDoVelocity;
	/// <summary>
	/// Seconds the filtered cursor has spent inside an edge margin. It resets to zero whenever the
	/// cursor leaves the margins or the screen.
	/// </summary>
	private float timeInPanningArea;
	private float keyboardRotationVelocity;
	private float keyboardRotationAcceleration;
	private float resetRotationToDo;
	private float resetRotationToDoVelocity;
	private bool mouseGrabbing;
	private SharedOnGUIAccess sharedOnGUIAccess;
	private float usedOnGUIPriority;
	/// <summary>
	/// The camera matrix recorded at the end of the previous update. If the transform differs from
	/// it at the next update, something else moved the camera, and the theoretical pose is
	/// resynchronised from the transform.
	/// </summary>
	private Matrix4x4 saveCameraPosition;
	/// <summary>
	/// The pose that the handlers compute against. It reaches the real transform only through
	/// ComputeNearFarPlane, once it has changed enough.
	/// </summary>
	private Vector3 theoricalCameraPosition;
	private Vector3 theoricalCameraEulerAngles;
	/// <summary>
	/// Scales FocusDampingDuration. At zero, ApplyTranslation applies the whole pending focus
	/// translation in a single frame.
	/// </summary>
	private float focusTimeMultiplier = 1f;
	private float focusAbscissaToDo;
	private float focusAbscissaToDoVelocity;
	private Vector3 focusTranslationToDo;
	private Vector3 focusTranslationToDoVelocity;
	private GUIStyle colorBlockStyle;
	/// <summary>
	/// A transform that the camera follows; it is cleared by keyboard pan or zoom input and by
	/// FocusAt with a world position. focusedElementCenter is a point in that transform's local
	/// space, set only by GetBestObjectToFocusOn.
	/// </summary>
	private Transform focusedElement;
	private Vector3 lastFocusedElementPos;
	private Vector3 focusedElementCenter;
	/// <summary>
	/// The screen point, in 0..1 from the bottom left, where GUIShowCross draws its marker. It is
	/// updated by zoom anchoring and by focus requests.
	/// </summary>
	private Vector2 highlightScreenPositionIn01 = new Vector2(0.5f, 0.5f);
	private Vector2 focusedElementPosInScreenIn01;
	/// <summary>
	/// Created with 64 entries on first use. RaycastNonAlloc fills at most that many and returns
	/// the count.
	/// </summary>
	private RaycastHit[] raycastHitsCache;
	/// <summary>
	/// Allows one pixel below zero to count as on-screen for edge panning.
	/// </summary>
	private static readonly float EdgeMinThreshold = -1f;
	/// <summary>
	/// Returns a position in screen pixels; it is divided by Screen.width and Screen.height
	/// wherever a 0..1 position is needed.
	/// </summary>
	protected abstract Vector3 GetMousePosition();
	/// <summary>
	/// Called last in UpdateCamera, after the pose has been saved, whether or not the camera is
	/// locked. It is skipped only when CurveProfileIndex is out of range.
	/// </summary>
	protected abstract void LateUpdateBinding();
	protected abstract bool GetActionMouseGrabbing();
	protected abstract float GetMouseScrollValue();
	protected abstract bool GetResetRotation();
	protected abstract Vector4 GetBaseKeyboardAndControllerMove();
	protected abstract bool GetActionFocus();
	/// <summary>
	/// Empty in the base class. Any camera sequence has to be driven through the protected
	/// cameraSequenceTranslationToDo fields.
	/// </summary>
	internal virtual void StartCameraSequencePan(Vector3 startCameraPosition, Vector3 endCameraPosition, float duration, float dampingTime)
	{
	}
	/// <summary>
	/// Reports the current abscissa, not the target that pending zoom is heading to.
	/// </summary>
	public float ZoomRatio => abscissa;
	/// <summary>
	/// Setting an equal value does nothing. A different value can index profileInstances, so
	/// profiles should be loaded before these limits are changed.
	/// </summary>
	public float MinZoomRatio
	{
		get
		{
			return minZoomRatio;
		}
		set
		{
			if (minZoomRatio != value)
			{
				minZoomRatio = value;
				HandleMinMaxZoomRatioChange();
			}
		}
	}
	public float MaxZoomRatio
	{
		get
		{
			return maxZoomRatio;
		}
		set
		{
			if (maxZoomRatio != value)
			{
				maxZoomRatio = value;
				HandleMinMaxZoomRatioChange();
			}
		}
	}
	public Transform FocusedElement => focusedElement;
	public Vector3 KeyboardTranslationVelocity => keyboardTranslationVelocity;
	public Vector3 TheoricalCameraEulerAngles => theoricalCameraEulerAngles;
	public float TimeInPanningArea => timeInPanningArea;
	public float EdgePanningRate
	{
		get
		{
			return edgePanningRate;
		}
		set
		{
			if (edgePanningRate != value)
			{
				edgePanningRate = value;
			}
		}
	}
	public float ScrollWheelAbscissaToDo => scrollWheelAbscissaToDo;
	/// <summary>
	/// The index is not clamped, so it must be below the number of loaded profiles.
	/// </summary>
	public string GetProfileName(int index)
	{
		return profileInstances[index].Name;
	}
	/// <summary>
	/// Drops any followed element, so this focus is a one-time move to a world point. A negative
	/// destinationAbscissa keeps the zoom the camera is already heading to.
	/// </summary>
	public void FocusAt(Vector3 unityWorldPosition, Vector2 screenPositionIn01, float destinationAbscissa = -1f, float focusTimeMultiplier = 1f)
	{
		if (focusedElement != null)
		{
			focusedElement = null;
		}
		ComputeFocusTranslationAndAbscissaToDo(unityWorldPosition, screenPositionIn01, destinationAbscissa, focusTimeMultiplier);
	}
	/// <summary>
	/// Follows the transform from now on: HandleFocus recomputes the target each frame, and
	/// ApplyTranslation adds the element's own movement. The center point used is whatever
	/// focusedElementCenter holds. A null transform clears following and schedules nothing.
	/// </summary>
	public void FocusAt(Transform focusedObjectTransform, Vector2 screenPositionIn01, float destinationAbscissa = -1f, float focusTimeMultiplier = 1f, bool silent = true)
	{
		focusedElement = focusedObjectTransform;
		if (focusedElement != null)
		{
			focusedElementPosInScreenIn01 = screenPositionIn01;
			lastFocusedElementPos = focusedElement.transform.localToWorldMatrix.MultiplyPoint(focusedElementCenter);
			ComputeFocusTranslationAndAbscissaToDo(focusedElement.position, focusedElementPosInScreenIn01, destinationAbscissa, focusTimeMultiplier);
			// Builds the hierarchy path by prepending each parent's name. For example, "Turret"
			// under "Tank" gives "Tank/Turret".
			string empty = string.Empty;
			if (!silent)
			{
				for (Transform transform = focusedElement; transform != null; transform = transform.parent)
				{
					empty = transform.gameObject.name + ((empty == string.Empty) ? string.Empty : ("/" + empty));
				}
				// The focus message is set only on builds whose accessibility is Internal or
				// lower.
				if (Cyrotor.Framework.Application.Version.Accessibility <= Accessibility.Internal)
				{
					message = string.Format("Focus ({0}) ", empty);
					messageEndDate = Time.time + 2f;
				}
			}
		}
	}
	/// <summary>
	/// Compares against exact zero, so this stays true while any residual pending focus zoom or
	/// translation remains.
	/// </summary>
	public bool IsFocusing()
	{
		return focusAbscissaToDo != 0f || focusTranslationToDo != Vector3.zero;
	}
	/// <summary>
	/// Does not clear focusedElement. If an element is being followed, the next HandleFocus
	/// computes a new pending focus with a multiplier of 1.
	/// </summary>
	public void StopFocusing()
	{
		focusAbscissaToDo = 0f;
		focusTranslationToDo = Vector3.zero;
		focusTimeMultiplier = 0f;
	}
	/// <summary>
	/// posOnScreen is in 0..1 from the bottom left. The ray starts from the theoretical pose, not
	/// the transform, so it matches what the handlers work with this frame.
	/// </summary>
	public Vector3 GetUnityWorldPositionUnderScreenPosition(Vector2 posOnScreen)
	{
		Matrix4x4 cameraLocalToWorldMatrix = Matrix4x4.TRS(theoricalCameraPosition, Quaternion.Euler(theoricalCameraEulerAngles), Vector3.one);
		float cameraTanHalfFieldOfView = (float)Math.Tan((float)Math.PI / 180f * camera.fieldOfView * 0.5f);
		Ray cameraRay = GetCameraRay(posOnScreen, cameraLocalToWorldMatrix, camera.aspect, cameraTanHalfFieldOfView);
		RaycastHit hitInfo = default(RaycastHit);
		if (pickableZone.Pick(cameraRay, ref hitInfo))
		{
			return hitInfo.point;
		}
		// A miss returns the origin, which callers cannot tell apart from a real hit at the
		// origin.
		return Vector3.zero;
	}
	/// <summary>
	/// Passing a zero camera position makes ComputeTranslationToDo return the absolute horizontal
	/// camera position, with y set to 0, instead of a relative move.
	/// </summary>
	public Vector3 GetTheoricalCameraPos(float destinationAbscissa, Vector3 cameraEulerAngles, Vector3 targetPositionInWorld, Vector2 targetPositionInScreen01)
	{
		return ComputeTranslationToDo(pickableZone, destinationAbscissa, Vector3.zero, cameraEulerAngles, targetPositionInWorld, targetPositionInScreen01);
	}
	/// <summary>
	/// Clears keyboard, wheel and grab motion. Focus, rotation, stay-in-zone and sequence state are
	/// left unchanged.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		keyboardTranslationVelocity = Vector3.zero;
		keyboardTranslationAcceleration = Vector3.zero;
		keyboardAbscissaVelocity = 0f;
		scrollWheelAbscissaToDo = 0f;
		scrollWheelAbscissaToDoVelocity = 0f;
		scrollWheelTranslationToDo = Vector3.zero;
		scrollWheelTranslationToDoVelocity = Vector3.zero;
		mouseGrabTranslationToDo = Vector3.zero;
		mouseGrabTranslationToDoVelocity = Vector3.zero;
		mouseGrabbing = false;
	}
	/// <summary>
	/// Fits the planes to the live transform. ComputeNearFarPlane does the same for the theoretical
	/// pose after an update.
	/// </summary>
	protected override Vector2 ComputeNearFar()
	{
		float cameraHalfTanFieldOfView = GetCameraHalfTanFieldOfView(camera);
		return ComputeNearFar(camera.transform.position, camera.transform.eulerAngles, cameraHalfTanFieldOfView, pickableZone, cameraNearFarClipPlaneMargin, minCameraNearClipPlane, maxCameraFarClipPlane);
	}
	protected override void UpdateCamera(float dt)
	{
		// Clears the message once its display time is over, or at once when the GUI display is
		// turned off.
		if (!(ShowChangeOnGUI && Time.time < messageEndDate))
		{
			message = string.Empty;
		}
		// Re-registers only when the priority actually changed, so a change to OnGUIPriority takes
		// effect without a reload.
		if ((sharedOnGUIAccess != null) && (usedOnGUIPriority != OnGUIPriority))
		{
			sharedOnGUIAccess.UnregisterOnGUIEvent(OnGUIEvent, this);
			sharedOnGUIAccess.RegisterOnGUIEvent(OnGUIEvent, OnGUIPriority, this);
			usedOnGUIPriority = OnGUIPriority;
		}
		// An out-of-range profile index skips the whole update, including the pose save and
		// LateUpdateBinding.
		int profileCount = ((profileInstances != null) ? profileInstances.Length : 0);
		if (CurveProfileIndex >= profileCount)
		{
			return;
		}
		Vector3 mousePosition = GetMousePosition();
		// A jump larger than LargeMouseMove moves the filtered position straight to the new
		// sample. This stops SmoothDamp from sliding the cursor across the screen and setting off
		// edge panning on the way.
		if (Vector3.Distance(lastMousePosition, mousePosition) > LargeMouseMove)
		{
			currentMousePosition = mousePosition;
		}
		lastMousePosition = mousePosition;
		// Clamps the index into the array. For example, an index of 5 with two profiles uses entry
		// 1, and a negative index uses entry 0.
		DampingProfile dampingProfile = DampingProfiles[Math.Max(0, Math.Min(DampingProfiles.Length - 1, DampingProfileIndex))];
		Vector3 smoothedMousePosition = Vector3.SmoothDamp(currentMousePosition, mousePosition, ref mouseVelocity, dampingProfile.MousePositionDampingDuration, LowMaxVelocity, dt);
		currentMousePosition = smoothedMousePosition;
		float mouseScrollValue = GetMouseScrollValue();
		Vector4 baseKeyboardAndControllerMove = GetBaseKeyboardAndControllerMove();
		Matrix4x4 currentCameraMatrix = cameraTransform.localToWorldMatrix;
		// If the transform no longer matches what was written last frame, the theoretical pose
		// starts again from the transform, so external moves are not overwritten.
		if (saveCameraPosition != currentCameraMatrix)
		{
			theoricalCameraPosition = cameraTransform.position;
			theoricalCameraEulerAngles = cameraTransform.eulerAngles;
		}
		CameraUpdateContext cameraUpdateContext = CreateCameraUpdateContext(dt, dampingProfile, smoothedMousePosition, mouseScrollValue, baseKeyboardAndControllerMove);
		// When locked, none of the handlers run and the camera stays where it is. The pose is
		// still saved, and LateUpdateBinding is still called.
		if (!locked)
		{
			// The order matters. Focus runs first so that the zoom handlers see its pending
			// abscissa. The wheel then sets a pending zoom, which HandleKeyboardAbscissaChange
			// consumes. The height check corrects the resulting target. Stay-in-zone and grab then
			// set pending translations. Rotation runs before translation so that ApplyTranslation
			// starts from the rotated position.
			HandleFocus(cameraUpdateContext);
			HandleMouseWheelAbscissaChange(cameraUpdateContext);
			HandleKeyboardAbscissaChange(cameraUpdateContext);
			HandleMinHeightAboveGround(cameraUpdateContext);
			HandleStayInVisibleZone(cameraUpdateContext);
			HandleMouseGrab(cameraUpdateContext);
			ApplyAzimuthRotation(ref cameraUpdateContext);
			ApplyTranslation(ref cameraUpdateContext);
			ComputeNearFarPlane(cameraUpdateContext.CameraHalfTanFieldOfView);
		}
		// Saving the matrix after the transform write lets the next update detect outside changes.
		saveCameraPosition = cameraTransform.localToWorldMatrix;
		LateUpdateBinding();
	}
	/// <summary>
	/// Returns false until every dependency is present: base dependencies, the GUI access when it
	/// is needed, the pickable zone, and at least one loaded profile. Profiles that are already
	/// loaded are kept, so repeated calls only retry the ones still missing.
	/// </summary>
	protected override bool ResolveDependencies()
	{
		bool areBaseDependenciesResolved = base.ResolveDependencies();
		bool isOnGUIAccessNeeded = ShowChangeOnGUI || ShowChangeDebugValue;
		sharedOnGUIAccess = isOnGUIAccessNeeded ? RenderContextAccess.GetInstance<SharedOnGUIAccess>() : null;
		pickableZone = pickableZone ?? RenderContextAccess.GetInstance<IPickableZone>();
		int profileCount = ((Profiles != null) ? Profiles.Length : 0);
		// Array.Resize keeps the existing entries up to the new length, which keeps the profiles
		// that have already loaded.
		Array.Resize(ref profileInstances, profileCount);
		bool areProfilesLoaded = profileCount > 0;
		for (int i = 0; i < profileCount; i++)
		{
			profileInstances[i] = ((profileInstances[i] != null) ? profileInstances[i] : AssetDatabase.LoadAsset<MercuryCameraMoverProfile>(Profiles[i]));
			areProfilesLoaded = areProfilesLoaded && profileInstances[i] != null;
		}
		// An empty Profiles array counts as unresolved, because areProfilesLoaded starts out false
		// when the count is zero.
		return areBaseDependenciesResolved && (!isOnGUIAccessNeeded || sharedOnGUIAccess != null) && pickableZone != null && areProfilesLoaded;
	}
	/// <summary>
	/// Registers the OnGUI callback at the current priority and records that priority for the
	/// change check in UpdateCamera. It also publishes this instance as the zoom ratio provider for
	/// its render context.
	/// </summary>
	protected override void Load()
	{
		base.Load();
		if (sharedOnGUIAccess != null)
		{
			sharedOnGUIAccess.RegisterOnGUIEvent(OnGUIEvent, OnGUIPriority, this);
			usedOnGUIPriority = OnGUIPriority;
		}
		if (profileInstances == null || profileInstances.Length == 0)
		{
			Diagnostics.LogError("No Profiles defined in {0}", base.name);
		}
		RenderContextAccess.AddInstance(RenderContextIndex, (ICameraZoomRatioProvider)this);
	}
	/// <summary>
	/// Removes the provider registration and releases the pickable zone before the base unload.
	/// ResolveDependencies has to find the zone again before the handlers can pick.
	/// </summary>
	protected override void Unload()
	{
		RenderContextAccess.RemoveInstance<ICameraZoomRatioProvider>(RenderContextIndex, this);
		pickableZone = null;
		if (sharedOnGUIAccess != null)
		{
			sharedOnGUIAccess.UnregisterOnGUIEvent(OnGUIEvent, this);
			usedOnGUIPriority = -1f;
		}
		base.Unload();
	}
	/// <summary>
	/// Moves an abscissa that is outside new limits back to the nearest limit, only as a pending
	/// zoom. For example, an abscissa of 0.8 with the maximum set to 0.6 gives
	/// scrollWheelAbscissaToDo = 0.6 - (0.8 + focusAbscissaToDo), and later frames ease toward it.
	/// </summary>
	private void HandleMinMaxZoomRatioChange()
	{
		float clampedAbscissa = Mathf.Clamp(abscissa, minZoomRatio, maxZoomRatio);
		if (clampedAbscissa != abscissa)
		{
			// Converts the profile's unzoom anchor into pixels, because ComputeAbscissaChange
			// divides the filtered mouse position by the screen size again.
			Vector2 unzoomScreenPosition01 = new Vector2(0.5f, profileInstances[CurveProfileIndex].UnzoomWithoutMousePositionYPosition);
			Vector3 mousePosition = new Vector2(unzoomScreenPosition01.x * (float)Screen.width, unzoomScreenPosition01.y * (float)Screen.height);
			DampingProfile dampingProfile = DampingProfiles[Math.Max(0, Math.Min(DampingProfiles.Length - 1, DampingProfileIndex))];
			CameraUpdateContext cameraUpdateContext = CreateCameraUpdateContext(0f, dampingProfile, mousePosition, 0f, Vector4.zero);
			ComputeAbscissaChange(cameraUpdateContext, clampedAbscissa);
		}
	}
	/// <summary>
	/// The profile index is clamped here, so building a context never goes out of range once at
	/// least one profile is loaded.
	/// </summary>
	private CameraUpdateContext CreateCameraUpdateContext(float dt, DampingProfile dampingProfile, Vector3 filteredMousePosition, float scrollWheel, Vector4 keyboardAndControllerPropulsion)
	{
		return new CameraUpdateContext
		{
			CameraLocalToWorldMatrix = Matrix4x4.TRS(theoricalCameraPosition, Quaternion.Euler(theoricalCameraEulerAngles), Vector3.one),
			CameraPosition = theoricalCameraPosition,
			CameraHalfTanFieldOfView = GetCameraHalfTanFieldOfView(camera),
			CameraEulerAngles = theoricalCameraEulerAngles,
			KeyboardAndControllerPropulsion = keyboardAndControllerPropulsion,
			MoverProfile = profileInstances[Math.Max(0, Math.Min(profileInstances.Length - 1, CurveProfileIndex))],
			DampingProfile = dampingProfile,
			Dt = dt,
			FilteredMousePosition = filteredMousePosition,
			ScrollWheel = scrollWheel
		};
	}
	/// <summary>
	/// Returns tan(fov/2) from the vertical field of view in degrees. For 60 degrees this is tan(30
	/// degrees), about 0.577.
	/// </summary>
	private float GetCameraHalfTanFieldOfView(Camera camera)
	{
		return Mathf.Tan((float)Math.PI / 180f * this.camera.fieldOfView * 0.5f);
	}
	/// <summary>
	/// Snaps the target zoom to the profile's step grid. For example, with 10 steps, a current
	/// target of 0.43 and a scroll of +1, the step is -0.1, and 0.33 becomes round(3.3)/10 = 0.3.
	/// Positive scroll lowers the abscissa.
	/// </summary>
	private void HandleMouseWheelAbscissaChange(CameraUpdateContext cameraUpdateContext)
	{
		// Wheel zoom is ignored while a camera sequence is running.
		if (cameraSequenceTranslationToDoTimeRemaining > 0f)
		{
			return;
		}
		if (cameraUpdateContext.ScrollWheel != 0f)
		{
			// At least one step is used, so a profile step count of zero or less cannot cause a
			// division by zero.
			int stepCount = Math.Max(1, profileInstances[CurveProfileIndex].ScrollWheelAbscissaStepCount);
			float abscissaStep = -cameraUpdateContext.ScrollWheel / (float)stepCount;
			float snappedAbscissa = Mathf.Clamp01(Mathf.Round((abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo + abscissaStep) * (float)stepCount) / (float)stepCount);
			ComputeAbscissaChange(cameraUpdateContext, snappedAbscissa);
		}
	}
	/// <summary>
	/// Checks the point at the bottom centre of the screen, where the view is closest to the
	/// ground. If the pending zoom's altitude is below that ground height plus
	/// MinAltitudeAboveGround, the zoom target is raised to the smallest abscissa found to clear
	/// it.
	/// </summary>
	private void HandleMinHeightAboveGround(CameraUpdateContext cameraUpdateContext)
	{
		Ray cameraRay = GetCameraRay(new Vector2(0.5f, 0f), cameraUpdateContext.CameraLocalToWorldMatrix, camera.aspect, cameraUpdateContext.CameraHalfTanFieldOfView);
		RaycastHit hitInfo = default(RaycastHit);
		// A hit on the higher plane skips the check entirely; only ground hits from Pick are
		// checked.
		if (pickableZone.PickHigherPlaneHeight(cameraRay, ref hitInfo))
		{
			return;
		}
		hitInfo = default(RaycastHit);
		if (!pickableZone.Pick(cameraRay, ref hitInfo))
		{
			return;
		}
		float minAltitude = hitInfo.point.y + cameraUpdateContext.MoverProfile.MinAltitudeAboveGround;
		float pendingAbscissa = abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo;
		// The target is corrected only when it is too low. Zoom targets that already clear the
		// ground are left as they are.
		if (!(cameraUpdateContext.MoverProfile.Altitude.Evaluate(pendingAbscissa) < minAltitude))
		{
			return;
		}
		float lowAbscissa = pendingAbscissa;
		float searchStep = 0.05f;
		// Walks up in 0.05 steps to find a zoom value whose altitude clears the ground. The
		// bisection below then narrows the bracket ten times, to within about 0.05/1024. highAbscissa
		// always stays on the clearing side and is capped at 1.
		float probeAbscissa = lowAbscissa + searchStep;
		while (cameraUpdateContext.MoverProfile.Altitude.Evaluate(probeAbscissa) < minAltitude && probeAbscissa <= 1f)
		{
			lowAbscissa = probeAbscissa;
			probeAbscissa += searchStep;
		}
		// If no value up to 1 clears the ground, the upper bound is capped at 1 and that is what
		// gets scheduled.
		float highAbscissa = Math.Min(1f, probeAbscissa);
		for (int i = 0; i < 10; i++)
		{
			float middleAbscissa = (highAbscissa + lowAbscissa) * 0.5f;
			if (cameraUpdateContext.MoverProfile.Altitude.Evaluate(middleAbscissa) < minAltitude)
			{
				lowAbscissa = middleAbscissa;
			}
			else
			{
				highAbscissa = middleAbscissa;
			}
		}
		// For example, if 0.2 is too low, 0.25 is too low and 0.3 clears, the bisection narrows
		// between 0.25 and 0.3. The result is the value just on the clearing side.
		ComputeAbscissaChange(cameraUpdateContext, highAbscissa);
	}
	/// <summary>
	/// Consumes this frame's share of keyboard, wheel and focus zoom, and applies it to the
	/// abscissa clamped to [0,1].
	/// </summary>
	private void HandleKeyboardAbscissaChange(CameraUpdateContext cameraUpdateContext)
	{
		// Any keyboard or controller pan or zoom input stops following an element. Rotation input
		// (w) does not.
		if (cameraUpdateContext.KeyboardAndControllerPropulsion.y != 0f || cameraUpdateContext.KeyboardAndControllerPropulsion.x != 0f || cameraUpdateContext.KeyboardAndControllerPropulsion.z != 0f)
		{
			focusedElement = null;
		}
		// The zoom input is eased into a velocity, so a key press ramps up and a release trails
		// off over KeyboardAbscissaDampingDuration.
		keyboardAbscissaVelocity = Mathf.SmoothDamp(keyboardAbscissaVelocity, cameraUpdateContext.KeyboardAndControllerPropulsion.y, ref keyboardAbscissaAcceleration, cameraUpdateContext.DampingProfile.KeyboardAbscissaDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
		float keyboardAbscissaDelta = keyboardAbscissaVelocity * cameraUpdateContext.DampingProfile.KeyboardAbscissaSpeed * cameraUpdateContext.Dt;
		// The allowed range is widened to include the current abscissa. Keyboard input can then
		// move back toward the limits but never further past them. For example, at 0.8 with a
		// maximum of 0.6, zooming out gives a delta of 0, while zooming in still works.
		keyboardAbscissaDelta = Mathf.Clamp(abscissa + keyboardAbscissaDelta, Mathf.Min(abscissa, minZoomRatio), Mathf.Max(abscissa, maxZoomRatio)) - abscissa;
		// SmoothDamp from zero toward the remaining amount gives this frame's step, and the step
		// is then removed from the amount still pending.
		float wheelAbscissaDelta = Mathf.SmoothDamp(0f, scrollWheelAbscissaToDo, ref scrollWheelAbscissaToDoVelocity, cameraUpdateContext.DampingProfile.ScrollWheelAbscissaDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
		scrollWheelAbscissaToDo -= wheelAbscissaDelta;
		float focusAbscissaDelta = Mathf.SmoothDamp(0f, focusAbscissaToDo, ref focusAbscissaToDoVelocity, cameraUpdateContext.DampingProfile.FocusDampingDuration * focusTimeMultiplier, LowMaxVelocity, cameraUpdateContext.Dt);
		focusAbscissaToDo -= focusAbscissaDelta;
		// During a camera sequence only the focus zoom changes the abscissa.
		if (cameraSequenceTranslationToDoTimeRemaining > 0f)
		{
			abscissa = Mathf.Clamp(abscissa + focusAbscissaDelta, 0f, 1f);
		}
		else
		{
			abscissa = Mathf.Clamp(abscissa + keyboardAbscissaDelta + wheelAbscissaDelta + focusAbscissaDelta, 0f, 1f);
		}
	}
	/// <summary>
	/// Measures the ground area the camera sees and schedules a horizontal move that keeps it
	/// inside the map bounds. The bounds are widened along x.
	/// </summary>
	private void HandleStayInVisibleZone(CameraUpdateContext cameraUpdateContext)
	{
		bool hasFootprint = false;
		Vector3 min = Vector3.zero;
		Vector3 footprintMax = Vector3.zero;
		Matrix4x4 cameraLocalToWorldMatrix = cameraUpdateContext.CameraLocalToWorldMatrix;
		// Adds the pending grab offset, so the check uses where the grab is about to take the
		// camera.
		Vector3 cameraPosition = cameraUpdateContext.CameraPosition + mouseGrabTranslationToDo;
		cameraLocalToWorldMatrix.SetColumn(3, new Vector4(cameraPosition.x, cameraPosition.y, cameraPosition.z, 1f));
		float upperScreenPart = cameraUpdateContext.MoverProfile.UpperScreenPartInMap.Evaluate(abscissa);
		float lowerScreenPart = cameraUpdateContext.MoverProfile.LowerScreenPartInMap.Evaluate(abscissa);
		// The four rays hit the corners of the screen band between the lower and upper screen
		// parts. Integer division i / 2 gives 0 for i = 0 and 1 (lower edge) and 1 for i = 2 and 3
		// (upper edge), while i % 2 picks the left or right side.
		for (int i = 0; i < 4; i++)
		{
			Vector2 mousePositionIn = new Vector2(i % 2, Mathf.Lerp(lowerScreenPart, upperScreenPart, i / 2));
			Ray cameraRay = GetCameraRay(mousePositionIn, cameraLocalToWorldMatrix, camera.aspect, cameraUpdateContext.CameraHalfTanFieldOfView);
			RaycastHit hitInfo = default(RaycastHit);
			// Each hit widens an x/z bounding box. If no ray hits, the footprint stays a point at
			// the origin.
			if (pickableZone.PickInfinitePlane(cameraRay, ref hitInfo))
			{
				if (!hasFootprint)
				{
					min = new Vector3(hitInfo.point.x, 0f, hitInfo.point.z);
					footprintMax = min;
					hasFootprint = true;
				}
				else
				{
					min = new Vector3(Mathf.Min(hitInfo.point.x, min.x), 0f, Mathf.Min(hitInfo.point.z, min.z));
					footprintMax = new Vector3(Mathf.Max(hitInfo.point.x, footprintMax.x), 0f, Mathf.Max(hitInfo.point.z, footprintMax.z));
				}
			}
		}
		Bounds visibleZoneBounds = pickableZone.GetVisibleZoneBounds();
		Vector3 extents = visibleZoneBounds.extents;
		// Because extents is a half-size, extraWidth is added on each side.
		float extraWidth = (footprintMax.x - min.x) * maxLeftRightEdgeOfTheWorldScreenProportion;
		if (pickableZone.UseMapCycling)
		{
			extraWidth = MapCyclicRangeExtention;
		}
		extents.x += extraWidth;
		visibleZoneBounds.extents = extents;
		Vector3 zoneMin = new Vector3(visibleZoneBounds.min.x, 0f, visibleZoneBounds.min.z);
		Vector3 zoneMax = new Vector3(visibleZoneBounds.max.x, 0f, visibleZoneBounds.max.z);
		Vector3 zoneSize = zoneMax - zoneMin;
		Vector3 footprintSize = footprintMax - min;
		// overflow is how far the visible footprint exceeds the map bounds. Half of it is taken off
		// each side, so a view wider than the map stays centred instead of being pushed both ways.
		Vector3 overflow = Vector3.Max(Vector3.zero, footprintSize - zoneSize);
		Vector3 minSideExcess = Vector3.Max(Vector3.zero, zoneMin - min - overflow * 0.5f);
		Vector3 maxSideExcess = Vector3.Max(Vector3.zero, footprintMax - zoneMax - overflow * 0.5f);
		// For example, a zone spanning x 0..100 with a footprint of -10..40 gives no overflow, a
		// min-side excess of 10 and no max-side excess. That schedules a move of +10 along x.
		stayInVisibleZoneTranslationToDo = minSideExcess - maxSideExcess;
	}
	/// <summary>
	/// Drags the map: the ground point picked at press time stays under the cursor while the grab
	/// is held. The filtered mouse position is used.
	/// </summary>
	private void HandleMouseGrab(CameraUpdateContext cameraUpdateContext)
	{
		if (cameraSequenceTranslationToDoTimeRemaining > 0f)
		{
			return;
		}
		bool wasMouseGrabbing = mouseGrabbing;
		// If the first pick misses, grabbing stays false and the pick is retried on the next frame
		// while the button is still held.
		if (GetActionMouseGrabbing())
		{
			// The cursor position is clamped into 0..1, so a cursor outside the window drags as if
			// it were on the border.
			Vector2 mousePositionIn = new Vector2(cameraUpdateContext.FilteredMousePosition.x / (float)Screen.width, cameraUpdateContext.FilteredMousePosition.y / (float)Screen.height);
			mousePositionIn = Vector2.Max(Vector2.zero, mousePositionIn);
			mousePositionIn = Vector2.Min(Vector2.one, mousePositionIn);
			Ray cameraRay = GetCameraRay(mousePositionIn, cameraUpdateContext.CameraLocalToWorldMatrix, camera.aspect, cameraUpdateContext.CameraHalfTanFieldOfView);
			if (!mouseGrabbing)
			{
				RaycastHit hitInfo = default(RaycastHit);
				if (pickableZone.Pick(cameraRay, ref hitInfo))
				{
					mouseGrabPosition = hitInfo.point;
					mouseGrabbing = true;
				}
			}
			else
			{
				// Moving back from the grab point along the cursor ray until the camera's height
				// is reached gives the camera position that keeps that point under the cursor. The
				// direction usually points down, so d / direction.y is negative and the step goes
				// back toward the camera.
				Vector3 cameraPosition = cameraUpdateContext.CameraPosition;
				float d = cameraPosition.y - mouseGrabPosition.y;
				Vector3 grabbedCameraPosition = mouseGrabPosition + focusTranslationToDo + cameraRay.direction * d / cameraRay.direction.y;
				mouseGrabTranslationToDo = grabbedCameraPosition - cameraPosition;
				// Only horizontal movement is scheduled, because altitude always comes from the
				// profile curve.
				mouseGrabTranslationToDo.y = 0f;
			}
		}
		else
		{
			mouseGrabbing = false;
		}
		// When a grab ends, the pending offset and the release acceleration are cleared. The
		// velocity left by the grab is kept, so ApplyTranslation can let the camera coast and slow
		// down.
		if (!mouseGrabbing & wasMouseGrabbing)
		{
			mouseGrabTranslationToDoAcceleration = Vector3.zero;
			mouseGrabTranslationToDo = Vector3.zero;
		}
	}
	/// <summary>
	/// Sets the pitch from the zoom curve and changes yaw from input and auto-reset. When yaw
	/// changes, the camera is orbited around a pivot so that the pivot stays in place on screen.
	/// </summary>
	private void ApplyAzimuthRotation(ref CameraUpdateContext cameraUpdateContext)
	{
		Vector3 cameraEulerAngles = cameraUpdateContext.CameraEulerAngles;
		Vector3 targetEulerAngles = cameraEulerAngles;
		float z = cameraUpdateContext.KeyboardAndControllerPropulsion.w;
		// A reset request, or auto-reset with no rotation input and a non-zero yaw, schedules a
		// turn of minus the current yaw. Otherwise auto-reset cancels any pending reset.
		if (GetResetRotation() || (AutoResetRotation && z == 0f && targetEulerAngles.y != 0f))
		{
			resetRotationToDo = 0f - targetEulerAngles.y;
		}
		else if (AutoResetRotation)
		{
			resetRotationToDo = 0f;
		}
		// The pitch depends only on the current abscissa, so zooming also tilts the camera along
		// the CameraAngle curve.
		targetEulerAngles.x = cameraUpdateContext.MoverProfile.CameraAngle.Evaluate(abscissa);
		float yawDelta = GetKeyboardSmoothDampRotation(ref cameraUpdateContext, targetEulerAngles);
		float resetYawStep = Mathf.SmoothDamp(0f, resetRotationToDo, ref resetRotationToDoVelocity, cameraUpdateContext.DampingProfile.ResetRotationDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
		resetRotationToDo -= resetYawStep;
		yawDelta += resetYawStep;
		// Clamps the yaw before this frame's delta is added. With the defaults the limit is plus
		// or minus 35 degrees.
		targetEulerAngles.y = (AutoResetRotation ? Mathf.Clamp(targetEulerAngles.y, -(MaxRotationDegTheorical + AngleDeltaEpsilon), MaxRotationDegTheorical + AngleDeltaEpsilon) : targetEulerAngles.y);
		targetEulerAngles.y += yawDelta;
		// When neither pitch nor yaw changed, the theoretical angles are left untouched.
		if (!(targetEulerAngles != cameraEulerAngles))
		{
			return;
		}
		if (Mathf.Abs(yawDelta) > 0f)
		{
			Vector3 pivotPosition = Vector3.zero;
			bool hasPivot = false;
			// The pivot is the followed element's collider centre when there is one. Otherwise it
			// is the ground point under the profile's RotationPickYPosition at horizontal screen
			// centre. If nothing is picked, the camera turns in place.
			if (focusedElement != null)
			{
				hasPivot = true;
				Matrix4x4 localToWorldMatrix = focusedElement.localToWorldMatrix;
				pivotPosition = localToWorldMatrix.MultiplyPoint(focusedElementCenter);
			}
			else
			{
				Vector2 mousePositionIn = default(Vector2);
				mousePositionIn.x = 0.5f;
				mousePositionIn.y = profileInstances[CurveProfileIndex].RotationPickYPosition;
				Ray cameraRay = GetCameraRay(mousePositionIn, cameraUpdateContext.CameraLocalToWorldMatrix, camera.aspect, cameraUpdateContext.CameraHalfTanFieldOfView);
				RaycastHit hitInfo = default(RaycastHit);
				if (pickableZone.Pick(cameraRay, ref hitInfo))
				{
					pivotPosition = hitInfo.point;
					hasPivot = true;
				}
			}
			if (hasPivot)
			{
				// Rotates the pivot-to-camera offset by the yaw delta. For example, with the pivot
				// at the origin, a camera at (0,10,-10) and a delta of 90 degrees, the offset
				// becomes (-10,10,0), so the camera moves by (-10,0,10).
				Vector3 pivotToCamera = cameraUpdateContext.CameraPosition - pivotPosition;
				Quaternion rotation = Quaternion.Euler(0f, yawDelta, 0f);
				Matrix4x4 yawRotationMatrix = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
				Vector3 rotatedPivotToCamera = yawRotationMatrix.MultiplyVector(pivotToCamera);
				cameraTransform.position += rotatedPivotToCamera - pivotToCamera;
				cameraUpdateContext.CameraPosition = cameraTransform.position;
			}
		}
		// Wraps yaw into (-180, 180]. For example, 190 becomes 190 - 360 = -170, and -200 becomes
		// 160.
		targetEulerAngles.y = ((targetEulerAngles.y <= -180f) ? (targetEulerAngles.y + Mathf.Round((180f - targetEulerAngles.y) / 360f) * 360f) : targetEulerAngles.y);
		targetEulerAngles.y = ((targetEulerAngles.y > 180f) ? (targetEulerAngles.y - Mathf.Round((targetEulerAngles.y + 180f) / 360f) * 360f) : targetEulerAngles.y);
		theoricalCameraEulerAngles = targetEulerAngles;
		cameraUpdateContext.CameraLocalToWorldMatrix = Matrix4x4.TRS(theoricalCameraPosition, Quaternion.Euler(theoricalCameraEulerAngles), Vector3.one);
		cameraUpdateContext.CameraEulerAngles = targetEulerAngles;
	}
	/// <summary>
	/// Adds the eased moves from every source to the context position, then sets the altitude from
	/// the curve. Each source keeps its own pending amount and velocity, so they can overlap
	/// without disturbing each other.
	/// </summary>
	private void ApplyTranslation(ref CameraUpdateContext cameraUpdateContext)
	{
		// Input x and z become sideways and forward propulsion, scaled by the per-axis panning
		// rates. With the defaults, full input gives 0.75 * 4 = 3.
		Vector3 propulsion = new Vector3(cameraUpdateContext.KeyboardAndControllerPropulsion.x, 0f, cameraUpdateContext.KeyboardAndControllerPropulsion.z);
		propulsion.x *= keyboardPanningRate.x * MaxKeyboardPropulsion;
		propulsion.z *= keyboardPanningRate.y * MaxKeyboardPropulsion;
		// Edge panning runs only in play mode, because in edit mode the mouse is not over the game
		// view.
		if (UnityEngine.Application.isPlaying && enablePanning)
		{
			AddEdgePropulsion(ref propulsion, cameraUpdateContext);
		}
		float maxPanningRate = Mathf.Max(keyboardPanningRate.x, keyboardPanningRate.y);
		maxPanningRate = Mathf.Clamp01(maxPanningRate);
		// The combined propulsion is capped, so edge and keyboard pushes together cannot go over
		// the single-source maximum. With the defaults the cap is 3.
		propulsion = Vector3.ClampMagnitude(propulsion, maxPanningRate * MaxKeyboardPropulsion);
		keyboardTranslationVelocity = ((!enablePanning) ? Vector3.zero : Vector3.SmoothDamp(keyboardTranslationVelocity, propulsion, ref keyboardTranslationAcceleration, cameraUpdateContext.DampingProfile.KeyboardTranslationDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt));
		// The pan speed comes from the zoom curve, so the same input covers different ground
		// distances at different zoom levels.
		Vector3 keyboardMove = keyboardTranslationVelocity * cameraUpdateContext.MoverProfile.TranslationSpeed.Evaluate(abscissa) * cameraUpdateContext.Dt;
		// Uses only the yaw, so forward input moves along the ground and not into it.
		Matrix4x4 matrix = Matrix4x4.TRS(theoricalCameraPosition, Quaternion.Euler(0f, theoricalCameraEulerAngles.y, 0f), Vector3.one);
		Vector3 worldKeyboardMove = matrix.MultiplyVector(keyboardMove);
		float maxMagnitude = cameraUpdateContext.MoverProfile.ScrollWheelMaxVelocity.Evaluate(abscissa);
		// Wheel zoom translation uses the wheel damping duration. Its speed is capped by the
		// ScrollWheelMaxVelocity curve at the current zoom.
		Vector3 wheelMove = Vector3.SmoothDamp(Vector3.zero, scrollWheelTranslationToDo, ref scrollWheelTranslationToDoVelocity, cameraUpdateContext.DampingProfile.ScrollWheelAbscissaDampingDuration, maxMagnitude, cameraUpdateContext.Dt);
		scrollWheelTranslationToDo -= wheelMove;
		Vector3 grabMove = Vector3.zero;
		if (mouseGrabbing)
		{
			grabMove = Vector3.SmoothDamp(Vector3.zero, mouseGrabTranslationToDo, ref mouseGrabTranslationToDoVelocity, cameraUpdateContext.DampingProfile.MouseGrabDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
			mouseGrabTranslationToDo -= grabMove;
		}
		else
		{
			// After a release, the velocity left over from the grab decays to zero over
			// MouseGrabReleasedDampingDuration, which gives the drag some inertia.
			mouseGrabTranslationToDoVelocity = Vector3.SmoothDamp(mouseGrabTranslationToDoVelocity, Vector3.zero, ref mouseGrabTranslationToDoAcceleration, cameraUpdateContext.DampingProfile.MouseGrabReleasedDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
			grabMove = mouseGrabTranslationToDoVelocity * cameraUpdateContext.Dt;
		}
		Vector3 sequenceMove = Vector3.zero;
		// The sequence countdown runs only on frames where the camera is not locked, because this
		// method is skipped otherwise.
		if (cameraSequenceTranslationToDoTimeRemaining > 0f)
		{
			sequenceMove = Vector3.SmoothDamp(Vector3.zero, cameraSequenceTranslationToDo, ref cameraSequenceTranslationToDoVelocity, cameraSequenceTranslationToDoDampingTime, cameraSequenceTranslationToDoMaxVelocity, cameraUpdateContext.Dt);
			cameraSequenceTranslationToDo -= sequenceMove;
			cameraSequenceTranslationToDoTimeRemaining -= cameraUpdateContext.Dt;
		}
		Vector3 visibleZoneMove = Vector3.zero;
		Vector3 focusMove = Vector3.zero;
		// Stay-in-zone correction and focus movement pause while grabbing, so they do not fight
		// the drag.
		if (!mouseGrabbing)
		{
			visibleZoneMove = Vector3.SmoothDamp(Vector3.zero, stayInVisibleZoneTranslationToDo, ref stayInVisibleZoneTranslationToDoVelocity, cameraUpdateContext.DampingProfile.StayInVisibleZoneDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
			stayInVisibleZoneTranslationToDo -= visibleZoneMove;
			// At a multiplier of zero the whole pending focus translation is applied in this
			// frame.
			if (focusTimeMultiplier == 0f)
			{
				focusMove = focusTranslationToDo;
				focusTranslationToDoVelocity = Vector3.zero;
			}
			else
			{
				focusMove = Vector3.SmoothDamp(Vector3.zero, focusTranslationToDo, ref focusTranslationToDoVelocity, cameraUpdateContext.DampingProfile.FocusDampingDuration * focusTimeMultiplier, HighMaxVelocity, cameraUpdateContext.Dt);
			}
			focusTranslationToDo -= focusMove;
		}
		// The followed element's own movement since the last frame is added directly, so the
		// camera keeps up with a moving target without lag.
		if (focusedElement != null)
		{
			Vector3 focusedElementPosition = focusedElement.transform.localToWorldMatrix.MultiplyPoint(focusedElementCenter);
			focusMove += focusedElementPosition - lastFocusedElementPos;
			lastFocusedElementPos = focusedElementPosition;
		}
		// Every y offset is discarded on the next line, because altitude is always the curve value
		// at the current abscissa.
		Vector3 newCameraPosition = cameraUpdateContext.CameraPosition + worldKeyboardMove + wheelMove + grabMove + visibleZoneMove + focusMove + sequenceMove;
		newCameraPosition.y = cameraUpdateContext.MoverProfile.Altitude.Evaluate(abscissa);
		theoricalCameraPosition = newCameraPosition;
	}
	/// <summary>
	/// Copies the theoretical pose to the real transform, and refits the clip planes, only when the
	/// pose has changed enough. This avoids touching the transform every frame.
	/// </summary>
	private void ComputeNearFarPlane(float cameraHalfTanFieldOfView)
	{
		Vector3 positionDelta = theoricalCameraPosition - camera.transform.position;
		Vector3 eulerAnglesDelta = theoricalCameraEulerAngles - camera.transform.eulerAngles;
		float angleEpsilon = 0.0001f;
		// Changes up to MinDeltaMove in position and 0.0001 degrees in each angle are ignored.
		if (!(positionDelta.magnitude <= MinDeltaMove) || Mathf.Abs(eulerAnglesDelta.x) > angleEpsilon || Mathf.Abs(eulerAnglesDelta.y) > angleEpsilon || Mathf.Abs(eulerAnglesDelta.z) > angleEpsilon)
		{
			camera.transform.position = theoricalCameraPosition;
			camera.transform.eulerAngles = theoricalCameraEulerAngles;
			Vector2 nearFar = ComputeNearFar(theoricalCameraPosition, theoricalCameraEulerAngles, cameraHalfTanFieldOfView, pickableZone, cameraNearFarClipPlaneMargin, minCameraNearClipPlane, maxCameraFarClipPlane);
			camera.nearClipPlane = nearFar.x;
			camera.farClipPlane = nearFar.y;
		}
	}
	/// <summary>
	/// Works out the horizontal move that puts a world target at a given screen position after
	/// zooming to destinationAbscissa. The pitch at that zoom comes from the profile, and the yaw
	/// from the given angles.
	/// </summary>
	private Vector3 ComputeTranslationToDo(IPickableZone pickableZone, float destinationAbscissa, Vector3 cameraPosition, Vector3 cameraEulerAngles, Vector3 targetPositionInWorld, Vector2 targetPositionInScreen01)
	{
		int profileIndex = Math.Max(0, Math.Min(profileInstances.Length - 1, CurveProfileIndex));
		float halfTanFieldOfView = Mathf.Tan((float)Math.PI / 180f * camera.fieldOfView * 0.5f);
		Vector3 euler = cameraEulerAngles;
		euler.x = profileInstances[profileIndex].CameraAngle.Evaluate(destinationAbscissa);
		Quaternion rotation = Quaternion.Euler(euler);
		// A rotation-only matrix gives the ray direction relative to the camera, without a
		// position.
		Matrix4x4 localToWorldMatrix = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
		Ray cameraRay = GetCameraRay(targetPositionInScreen01, localToWorldMatrix, camera.aspect, halfTanFieldOfView);
		// How high the camera will sit above the target at the destination zoom, taken from the
		// Altitude curve.
		float altitudeAboveTarget = profileInstances[profileIndex].Altitude.Evaluate(destinationAbscissa) - targetPositionInWorld.y;
		// Stepping from the target back along the ray until the height difference is used up gives
		// the camera's position. For example, a direction of (0,-0.6,0.8) at a height of 30 gives
		// 30 / -0.6 = -50 and an offset of (0,30,-40). The camera position passed in is then
		// subtracted to give a move.
		Vector3 result = targetPositionInWorld + cameraRay.direction * altitudeAboveTarget / cameraRay.direction.y - cameraPosition;
		result.y = 0f;
		return result;
	}
	/// <summary>
	/// Fits the near and far planes to the depths at which the screen's left and right edge rays
	/// hit the zone's lower and higher planes.
	/// </summary>
	private Vector2 ComputeNearFar(Vector3 cameraPosition, Vector3 cameraEulerAngles, float cameraHalfTanFieldOfView, IPickableZone pickableZone, float margin, float minNear, float maxFar)
	{
		float nearDistance = 0f;
		float farDistance = 0f;
		bool isNearUnset = true;
		bool isFarUnset = true;
		Matrix4x4 localToWorldMatrix = Matrix4x4.TRS(cameraPosition, Quaternion.Euler(cameraEulerAngles), Vector3.one);
		// The camera's forward axis. The dot product with it measures each hit as depth along the
		// view direction, not as distance along the ray.
		Vector3 normalized = localToWorldMatrix.MultiplyVector(new Vector3(0f, 0f, 1f));
		bool hasHigherPlaneHit = false;
		// Samples 11 rows (y = 0, 0.1, ..., 1.0), with the 1.01 bound allowing for float drift.
		// Each row is sampled at x = 0 and x = 1, giving 22 rays in all.
		for (float screenY = 0f; screenY <= 1.01f; screenY += 0.1f)
		{
			for (int i = 0; i <= 1; i++)
			{
				Ray cameraRay = GetCameraRay(new Vector2(i, screenY), localToWorldMatrix, camera.aspect, cameraHalfTanFieldOfView);
				RaycastHit hitInfo = default(RaycastHit);
				// Lower-plane hits widen the depth range but do not set hasHigherPlaneHit.
				if (pickableZone.PickLowerPlaneHeight(cameraRay, ref hitInfo))
				{
					Vector3 lowerPlaneOffset = hitInfo.point - cameraPosition;
					float lowerPlaneDepth = Vector3.Dot(normalized, lowerPlaneOffset);
					if (lowerPlaneDepth < nearDistance || isNearUnset)
					{
						nearDistance = lowerPlaneDepth;
						isNearUnset = false;
					}
					if (lowerPlaneDepth > farDistance || isFarUnset)
					{
						farDistance = lowerPlaneDepth;
						isFarUnset = false;
					}
				}
				// The higher plane is tested for every ray, whether or not the lower plane was
				// hit. Rays that miss it move straight on to the next sample.
				if (!pickableZone.PickHigherPlaneHeight(cameraRay, ref hitInfo))
				{
					continue;
				}
				hasHigherPlaneHit = true;
				Vector3 higherPlaneOffset = hitInfo.point - cameraPosition;
				float higherPlaneDepth = Vector3.Dot(normalized, higherPlaneOffset);
				if (higherPlaneDepth < nearDistance || isNearUnset)
				{
					nearDistance = higherPlaneDepth;
					isNearUnset = false;
				}
				if (higherPlaneDepth > farDistance || isFarUnset)
				{
					farDistance = higherPlaneDepth;
					isFarUnset = false;
				}
			}
		}
		// Without any higher-plane hit, near is set to minNear. Otherwise near is the closest
		// depth minus the margin. For example, depths from 40 to 300 with a margin of 2 give near
		// 38 and far 302.
		if (!hasHigherPlaneHit)
		{
			nearDistance = minNear;
		}
		else
		{
			nearDistance -= margin;
		}
		// Both results are then clamped: near to at least minNear, and far to at most maxFar. If
		// no sample hit anything, far is set to maxFar.
		farDistance += margin;
		if (isNearUnset || nearDistance < minNear)
		{
			nearDistance = minNear;
		}
		if (isFarUnset || farDistance > maxFar)
		{
			farDistance = maxFar;
		}
		return new Vector2(nearDistance, farDistance);
	}
	/// <summary>
	/// Schedules a zoom toward a target zoom value, and a horizontal move that keeps an anchor
	/// point fixed on screen while the zoom changes.
	/// </summary>
	private void ComputeAbscissaChange(CameraUpdateContext cameraUpdateContext, float wantedDestinationZoomRatio)
	{
		// The target is clamped to the current zoom limits.
		wantedDestinationZoomRatio = Mathf.Clamp(wantedDestinationZoomRatio, minZoomRatio, maxZoomRatio);
		// The pending focus zoom is kept apart, so the zoom heading becomes exactly the wanted
		// value once both have been used up.
		scrollWheelAbscissaToDo = wantedDestinationZoomRatio - (abscissa + focusAbscissaToDo);
		// A followed element is used as the anchor at its own screen position, which keeps it in
		// place during the zoom.
		if (focusedElement != null)
		{
			scrollWheelTranslationToDo = ComputeTranslationToDo(pickableZone, abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo, cameraUpdateContext.CameraPosition + focusTranslationToDo + stayInVisibleZoneTranslationToDo + mouseGrabTranslationToDo, cameraUpdateContext.CameraEulerAngles, focusedElement.localToWorldMatrix.MultiplyPoint(focusedElementCenter), focusedElementPosInScreenIn01);
			return;
		}
		Vector2 anchorScreenPosition01 = Vector2.zero;
		// When the abscissa increases and UnzoomUseMousePosition is off, the anchor is a fixed
		// point from the profile. Otherwise it is the filtered cursor clamped into 0..1.
		if (scrollWheelAbscissaToDo > 0f && !profileInstances[CurveProfileIndex].UnzoomUseMousePosition)
		{
			anchorScreenPosition01.x = 0.5f;
			anchorScreenPosition01.y = profileInstances[CurveProfileIndex].UnzoomWithoutMousePositionYPosition;
		}
		else
		{
			// Like the grab, this converts filtered pixel coordinates to 0..1 and clamps them, so
			// a cursor outside the window anchors at the border.
			anchorScreenPosition01 = new Vector2(cameraUpdateContext.FilteredMousePosition.x / (float)Screen.width, cameraUpdateContext.FilteredMousePosition.y / (float)Screen.height);
			anchorScreenPosition01 = Vector2.Max(Vector2.zero, anchorScreenPosition01);
			anchorScreenPosition01 = Vector2.Min(Vector2.one, anchorScreenPosition01);
		}
		// Moves the debug cross to the anchor, so ShowCross shows which point the zoom is holding
		// in place.
		highlightScreenPositionIn01 = anchorScreenPosition01;
		Ray cameraRay = GetCameraRay(anchorScreenPosition01, cameraUpdateContext.CameraLocalToWorldMatrix, camera.aspect, cameraUpdateContext.CameraHalfTanFieldOfView);
		RaycastHit hitInfo = default(RaycastHit);
		// The camera position passed in includes the pending focus, stay-in-zone and grab offsets,
		// so the result is measured from where those moves will leave the camera. If the pick
		// misses, the previous pending wheel translation is kept.
		if (pickableZone.Pick(cameraRay, ref hitInfo))
		{
			scrollWheelTranslationToDo = ComputeTranslationToDo(pickableZone, abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo, cameraUpdateContext.CameraPosition + focusTranslationToDo + stayInVisibleZoneTranslationToDo + mouseGrabTranslationToDo, cameraUpdateContext.CameraEulerAngles, hitInfo.point, anchorScreenPosition01);
		}
	}
	/// <summary>
	/// Draws the timed focus message and, when enabled, the pending horizontal offsets. Each offset
	/// is shown with its x and z parts in the 000.00 format.
	/// </summary>
	private void OnGUIEvent(UnityEngine.Event unityEvent)
	{
		if (ShowChangeOnGUI && message != string.Empty)
		{
			GUILayout.Label(message);
		}
		if (ShowChangeDebugValue)
		{
			GUILayout.Label(string.Format("mouseGrabTranslationToDo ({0}, {1})", mouseGrabTranslationToDo.x.ToString("000.00"), mouseGrabTranslationToDo.z.ToString("000.00")));
			GUILayout.Label(string.Format("focusTranslationMoveToDo ({0}, {1})", focusTranslationToDo.x.ToString("000.00"), focusTranslationToDo.z.ToString("000.00")));
			GUILayout.Label(string.Format("scrollWheelTranslationToDo ({0}, {1})", scrollWheelTranslationToDo.x.ToString("000.00"), scrollWheelTranslationToDo.z.ToString("000.00")));
			GUILayout.Label(string.Format("stayInVisibleZoneTranslationToDo ({0}, {1})", stayInVisibleZoneTranslationToDo.x.ToString("000.00"), stayInVisibleZoneTranslationToDo.z.ToString("000.00")));
		}
		if (ShowCross)
		{
			GUIShowCross();
		}
	}
	/// <summary>
	/// Builds a normalised world ray through a screen point given in 0..1 from the bottom left.
	/// (0.5, 0.5) is straight ahead, and (1, 0.5) is the right edge of the frustum.
	/// </summary>
	private Ray GetCameraRay(Vector2 mousePositionIn01, Matrix4x4 localToWorldMatrix, float cameraAspect, float cameraTanHalfFieldOfView)
	{
		// Maps 0..1 onto -1..1, the range that tan(fov/2) scales to the frustum edges.
		Vector2 centeredScreenPosition = new Vector3(2f * (mousePositionIn01.x - 0.5f), 2f * (mousePositionIn01.y - 0.5f));
		// Only the horizontal offset is multiplied by the aspect ratio, because the field of view
		// is vertical. The forward component stays 1.
		Vector3 viewDirection = new Vector3(centeredScreenPosition.x * cameraAspect * cameraTanHalfFieldOfView, centeredScreenPosition.y * cameraTanHalfFieldOfView, 1f);
		Ray result = new Ray(localToWorldMatrix.MultiplyPoint(Vector3.zero), localToWorldMatrix.MultiplyVector(viewDirection));
		// The direction is normalised after transforming. Callers that divide by direction.y
		// therefore get distances along the ray.
		result.direction = result.direction.normalized;
		return result;
	}
	/// <summary>
	/// Schedules a focus: a horizontal move that puts the world point at the screen position, plus
	/// a zoom change to destinationAbscissa.
	/// </summary>
	private void ComputeFocusTranslationAndAbscissaToDo(Vector3 focusWorldPosition, Vector2 screenPositionIn01, float destinationAbscissa = -1f, float focusTimeMultiplier = 1f)
	{
		highlightScreenPositionIn01 = screenPositionIn01;
		// A negative destination keeps the current zoom heading, made of the abscissa plus the
		// pending wheel and focus zoom.
		destinationAbscissa = ((destinationAbscissa >= 0f) ? destinationAbscissa : (abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo));
		// Measured from the theoretical position plus the pending wheel and stay-in-zone moves, so
		// the focus move makes up the rest of the distance.
		focusTranslationToDo = ComputeTranslationToDo(pickableZone, destinationAbscissa, theoricalCameraPosition + scrollWheelTranslationToDo + stayInVisibleZoneTranslationToDo, theoricalCameraEulerAngles, focusWorldPosition, screenPositionIn01);
		this.focusTimeMultiplier = focusTimeMultiplier;
		// The pending wheel zoom is kept apart. For example, with an abscissa of 0.4, a pending
		// wheel change of 0.1 and a destination of 0.7, this gives 0.2, so the total heads to 0.7.
		focusAbscissaToDo = destinationAbscissa - (abscissa + scrollWheelAbscissaToDo);
	}
	/// <summary>
	/// Keeps a followed element at its screen position, and handles the focus action: it picks
	/// objects under the cursor and, when no element was being followed, the ground point under the
	/// cursor, snapped to a hex centre when close enough.
	/// </summary>
	private void HandleFocus(CameraUpdateContext cameraUpdateContext)
	{
		// Recomputing every frame uses the default multiplier of 1, which replaces any multiplier
		// set by the original FocusAt call.
		if (focusedElement != null)
		{
			ComputeFocusTranslationAndAbscissaToDo(focusedElement.localToWorldMatrix.MultiplyPoint(focusedElementCenter), focusedElementPosInScreenIn01);
		}
		bool actionFocus = GetActionFocus();
		if (actionFocus)
		{
			Matrix4x4 cameraLocalToWorldMatrix = Matrix4x4.TRS(theoricalCameraPosition, Quaternion.Euler(theoricalCameraEulerAngles), Vector3.one);
			// Reads Input.mousePosition directly instead of the GetMousePosition hook or the
			// filtered position.
			Vector2 mousePositionIn = new Vector2(Input.mousePosition.x / (float)Screen.width, Input.mousePosition.y / (float)Screen.height);
			mousePositionIn = Vector2.Max(Vector2.zero, mousePositionIn);
			mousePositionIn = Vector2.Min(Vector2.one, mousePositionIn);
			float cameraTanHalfFieldOfView = (float)Math.Tan((float)Math.PI / 180f * camera.fieldOfView * 0.5f);
			Ray cameraRay = GetCameraRay(mousePositionIn, cameraLocalToWorldMatrix, camera.aspect, cameraTanHalfFieldOfView);
			RaycastHit hitInfo = default(RaycastHit);
			// Captured before the raycast, so a click made while already following an element
			// skips the ground and hex step for this frame.
			bool canSnapToHex = focusedElement == null;
			if (raycastHitsCache == null)
			{
				raycastHitsCache = new RaycastHit[64];
			}
			// A physics raycast against colliders, separate from the pickable-zone picks used
			// elsewhere.
			int hitCount = Physics.RaycastNonAlloc(cameraRay, raycastHitsCache);
			if (hitCount > 0)
			{
				// FocusAt is called with silent set to false, so on internal builds the focused
				// object's hierarchy path is shown.
				Transform bestObjectToFocusOn = GetBestObjectToFocusOn(hitCount, raycastHitsCache, ref focusedElementCenter);
				FocusAt(bestObjectToFocusOn, new Vector2(0.5f, 0.5f), -1f, 1f, false);
			}
			else
			{
				focusedElement = null;
			}
			// When it runs, this ground focus replaces the pending focus that FocusAt just
			// scheduled. Any hit object stays followed, and HandleFocus retargets it on the next
			// frame.
			if (canSnapToHex && pickableZone.Pick(cameraRay, ref hitInfo))
			{
				Vector3 point = hitInfo.point;
				Vector2 planePoint = new Vector2(point.x, point.z);
				OffsetCoords offsetCoords = HexagonMath.PlanePositionToOffsetHex(planePoint);
				Vector2 hexCenter = HexagonMath.OffsetHexToPlanePosition(offsetCoords);
				float cameraDistance = (camera.transform.position - point).magnitude;
				// The snap radius grows with camera distance: 0 when at the point, 2 at a distance
				// of 25, and 4 at 50 or more.
				float snapRadius = Mathf.Lerp(0f, 4f, Mathf.Clamp01(cameraDistance / 50f));
				if ((planePoint - hexCenter).magnitude < snapRadius)
				{
					// The terrain service is looked up per click. Without it the point is not
					// moved to the hex centre, though the message can still be set.
					ITerrainPickingService terrainPickingService = RenderContextAccess.GetInstance<ITerrainPickingService>();
					if (terrainPickingService != null)
					{
						terrainPickingService.GetTheoreticalElevation(hexCenter, out point.y);
						point.x = hexCenter.x;
						point.z = hexCenter.y;
					}
					if (Cyrotor.Framework.Application.Version.Accessibility <= Accessibility.Internal)
					{
						message = string.Format("Focus hex ({0}, {1}) ", offsetCoords.Column, offsetCoords.Row);
						messageEndDate = Time.time + 2f;
					}
				}
				if (actionFocus)
				{
					ComputeFocusTranslationAndAbscissaToDo(point, new Vector2(0.5f, 0.5f));
				}
			}
		}
	}
	/// <summary>
	/// The first hit is always considered. Later hits count only if a parent has a
	/// PresentationSubPawn, and the last such hit wins. The chosen collider's local centre is
	/// written to focusedElementCenter.
	/// </summary>
	private Transform GetBestObjectToFocusOn(int raycastHitsCount, RaycastHit[] hits, ref Vector3 focusedElementCenter)
	{
		Transform bestTransform = null;
		Vector3 colliderCenter = Vector3.zero;
		for (int i = 0; i < raycastHitsCount; i++)
		{
			// Hits with no collider, or with no PresentationSubPawn in a parent, are skipped after
			// the first one.
			if (i != 0 && (!(raycastHitsCache[i].collider != null) || !(raycastHitsCache[i].collider.transform.GetComponentInParent<PresentationSubPawn>() != null)))
			{
				continue;
			}
			Collider collider = raycastHitsCache[i].collider;
			bestTransform = collider.transform;
			// The centre is read from the concrete collider type and is in the collider's local
			// space. Other collider types use the local origin.
			BoxCollider boxCollider = collider as BoxCollider;
			SphereCollider sphereCollider = collider as SphereCollider;
			CapsuleCollider capsuleCollider = collider as CapsuleCollider;
			MeshCollider meshCollider = collider as MeshCollider;
			if (boxCollider != null)
			{
				colliderCenter = boxCollider.center;
			}
			else if (sphereCollider != null)
			{
				colliderCenter = sphereCollider.center;
			}
			else if (capsuleCollider != null)
			{
				colliderCenter = capsuleCollider.center;
			}
			else if (meshCollider != null)
			{
				// A mesh collider uses the centre of its shared mesh's bounds.
				colliderCenter = meshCollider.sharedMesh.bounds.center;
			}
			else
			{
				colliderCenter = Vector3.zero;
			}
		}
		// focusedElementCenter changes only when some hit was chosen.
		if (bestTransform != null)
		{
			focusedElementCenter = colliderCenter;
		}
		return bestTransform;
	}
	/// <summary>
	/// Draws a red cross, made of 2×20-pixel bars, at highlightScreenPositionIn01. The GUI style is
	/// created once and reuses the white texture.
	/// </summary>
	private void GUIShowCross()
	{
		if (colorBlockStyle == null)
		{
			colorBlockStyle = new GUIStyle();
			colorBlockStyle.normal = new GUIStyleState
			{
				background = Texture2D.whiteTexture
			};
		}
		Color color = GUI.color;
		GUI.color = Color.red;
		// The y value is flipped because GUI rectangles measure from the top, while the stored
		// position measures from the bottom.
		GUI.Box(new Rect((float)Screen.width * highlightScreenPositionIn01.x - 1f, (float)Screen.height * (1f - highlightScreenPositionIn01.y) - 10f, 2f, 20f), string.Empty, colorBlockStyle);
		GUI.Box(new Rect((float)Screen.width * highlightScreenPositionIn01.x - 10f, (float)Screen.height * (1f - highlightScreenPositionIn01.y) - 1f, 20f, 2f), string.Empty, colorBlockStyle);
		GUI.color = color;
	}
	/// <summary>
	/// Adds a push toward any screen edge the filtered cursor rests in. The push starts after
	/// EdgePanningDelay and then ramps up over EdgePanningAccelerationTime. For example, at a rate
	/// of 0.5 the full push is 1.5 and the margin is lerp(3, 5, 0.5) = 4 pixels.
	/// </summary>
	private void AddEdgePropulsion(ref Vector3 currentPropulsion, CameraUpdateContext cameraUpdateContext)
	{
		float clampedRate = Mathf.Clamp01(edgePanningRate);
		float edgePropulsion = EdgePanningMaxPropulsion * clampedRate;
		float edgeMargin = Mathf.Lerp(EdgePanningMinMargin, EdgePanningMaxMargin, clampedRate);
		// A cursor outside the screen resets the timer and adds nothing, so leaving the window
		// does not scroll the map.
		if (cameraUpdateContext.FilteredMousePosition.x < EdgeMinThreshold || cameraUpdateContext.FilteredMousePosition.x > (float)Screen.width || cameraUpdateContext.FilteredMousePosition.y < EdgeMinThreshold || cameraUpdateContext.FilteredMousePosition.y > (float)Screen.height)
		{
			timeInPanningArea = 0f;
			return;
		}
		// A corner falls inside two margins and pushes along both axes.
		bool isAtLeftEdge = cameraUpdateContext.FilteredMousePosition.x >= EdgeMinThreshold && cameraUpdateContext.FilteredMousePosition.x <= edgeMargin;
		bool isAtRightEdge = cameraUpdateContext.FilteredMousePosition.x >= (float)Screen.width - edgeMargin && cameraUpdateContext.FilteredMousePosition.x <= (float)Screen.width;
		bool isAtBottomEdge = cameraUpdateContext.FilteredMousePosition.y >= EdgeMinThreshold && cameraUpdateContext.FilteredMousePosition.y <= edgeMargin;
		bool isAtTopEdge = cameraUpdateContext.FilteredMousePosition.y >= (float)Screen.height - edgeMargin && cameraUpdateContext.FilteredMousePosition.y <= (float)Screen.height;
		if (isAtLeftEdge || isAtRightEdge || isAtBottomEdge || isAtTopEdge)
		{
			timeInPanningArea += cameraUpdateContext.Dt;
			// After the delay the push grows linearly. With a delay of 0.3 and a ramp of 1, being
			// in the margin for 0.8 seconds gives a factor of 0.5, so 0.75 at a rate of 0.5.
			// Before the delay the factor is 1, but no push is applied yet.
			edgePropulsion *= ((timeInPanningArea >= EdgePanningDelay && EdgePanningAccelerationTime > 0f) ? Mathf.Clamp01((timeInPanningArea - EdgePanningDelay) / EdgePanningAccelerationTime) : 1f);
			edgePropulsion = Mathf.Clamp(edgePropulsion, 0f, EdgePanningMaxPropulsion);
			// Until the delay has passed, only the timer advances.
			if (timeInPanningArea >= EdgePanningDelay)
			{
				if (isAtLeftEdge)
				{
					currentPropulsion.x -= edgePropulsion;
				}
				if (isAtRightEdge)
				{
					currentPropulsion.x += edgePropulsion;
				}
				if (isAtBottomEdge)
				{
					currentPropulsion.z -= edgePropulsion;
				}
				if (isAtTopEdge)
				{
					currentPropulsion.z += edgePropulsion;
				}
			}
		}
		else
		{
			timeInPanningArea = 0f;
		}
	}
	/// <summary>
	/// Eases the rotation input into a yaw velocity and returns this frame's yaw delta in degrees:
	/// velocity times KeyboardRotationSpeed times Dt. The Vector3 angles passed in arrive as a
	/// Vector2, with z dropped.
	/// </summary>
	private float GetKeyboardSmoothDampRotation(ref CameraUpdateContext cameraUpdateContext, Vector2 currentEulerAngles)
	{
		float rotationInput = cameraUpdateContext.KeyboardAndControllerPropulsion.w;
		// With auto-reset on, input is ignored once the yaw goes beyond 80% of the limit (24
		// degrees with the default 30), so the velocity eases back to zero.
		float target = ((!AutoResetRotation || !(Math.Abs(currentEulerAngles.y) > MaxRotationDegTheorical * 0.8f)) ? rotationInput : 0f);
		keyboardRotationVelocity = Mathf.SmoothDamp(keyboardRotationVelocity, target, ref keyboardRotationAcceleration, cameraUpdateContext.DampingProfile.KeyboardRotationDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
		return keyboardRotationVelocity * cameraUpdateContext.MoverProfile.KeyboardRotationSpeed * cameraUpdateContext.Dt;
	}
}
