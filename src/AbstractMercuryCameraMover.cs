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

[ExecuteInEditMode]
public abstract class AbstractMercuryCameraMover : BaseCameraMover, ICameraZoomRatioProvider
{
	[Serializable]
	public struct DampingProfile
	{
		public string Name;
		[Tooltip("Keyboard horizontal translation smoothness.")]
		public float KeyboardTranslationDampingDuration;
		[Tooltip("Keyboard vertical translation smoothness.")]
		public float KeyboardAbscissaDampingDuration;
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
		public static DampingProfile DefaultProfile = CreateDefault();
	}
	public struct CameraUpdateContext
	{
		public Matrix4x4 CameraLocalToWorldMatrix;
		public Vector3 CameraPosition;
		public float CameraHalfTanFieldOfView;
		public Vector3 CameraEulerAngles;
		public Vector4 KeyboardAndControllerPropulsion;
		public MercuryCameraMoverProfile MoverProfile;
		public DampingProfile DampingProfile;
		public float Dt;
		public float ScrollWheel;
		public Vector3 FilteredMousePosition;
	}
	public DampingProfile[] DampingProfiles = new DampingProfile[1] { DampingProfile.DefaultProfile };
	[FakeAssetReference(typeof(MercuryCameraMoverProfile))]
	[FormerlySerializedAs("profiles")]
	public Cyrotor.Framework.Guid[] Profiles = new Cyrotor.Framework.Guid[0];
	[Tooltip("Value of one frame mouse move indicating a lost focus")]
	public float LargeMouseMove = 50f;
	public float MinDeltaMove = 0.001f;
	public float LowMaxVelocity = 10000f;
	public float HighMaxVelocity = 10000f;
	[NonSerialized]
	protected bool enablePanning = true;
	[NonSerialized]
	protected float edgePanningRate = 0.5f;
	public float MaxKeyboardPropulsion = 4f;
	[NonSerialized]
	protected Vector2 keyboardPanningRate = new Vector2(0.75f, 0.75f);
	public float EdgePanningMaxPropulsion = 3f;
	public float EdgePanningMaxMargin = 5f;
	[Min(2f)]
	public float EdgePanningMinMargin = 3f;
	public float EdgePanningDelay = 0.3f;
	public float EdgePanningAccelerationTime = 1f;
	public bool AutoResetRotation = true;
	public float MaxRotationDegTheorical = 30f;
	public float AngleDeltaEpsilon = 5f;
	[HideInInspector]
	public int DampingProfileIndex;
	[SerializeField]
	private float cameraNearFarClipPlaneMargin = 2f;
	[SerializeField]
	private float minCameraNearClipPlane = 0.3f;
	[SerializeField]
	private float maxCameraFarClipPlane = 800f;
	[SerializeField]
	private float maxLeftRightEdgeOfTheWorldScreenProportion = 0.5f;
	public int CurveProfileIndex;
	public bool ShowChangeOnGUI;
	public bool ShowChangeDebugValue;
	public bool ShowCross;
	[ConditionalHide("ShowChangeOnGUI", true)]
	public float OnGUIPriority;
	[NonSerialized]
	protected string message;
	[NonSerialized]
	protected float messageEndDate;
	private float minZoomRatio;
	private float maxZoomRatio = 1f;
	[NonSerialized]
	private MercuryCameraMoverProfile[] profileInstances = new MercuryCameraMoverProfile[0];
	protected Vector3 cameraSequenceTranslationToDo;
	protected Vector3 cameraSequenceTranslationToDoVelocity;
	protected float cameraSequenceTranslationToDoMaxVelocity;
	protected float cameraSequenceTranslationToDoDampingTime;
	protected float cameraSequenceTranslationToDoTimeRemaining;
	private static readonly float MapCyclicRangeExtention = 15000f;
	private IPickableZone pickableZone;
	private Vector3 lastMousePosition = Vector3.zero;
	private Vector3 currentMousePosition;
	private float abscissa;
	private Vector3 keyboardTranslationVelocity;
	private Vector3 keyboardTranslationAcceleration;
	private float keyboardAbscissaVelocity;
	private float keyboardAbscissaAcceleration;
	private Vector3 mouseVelocity;
	private float scrollWheelAbscissaToDo;
	private float scrollWheelAbscissaToDoVelocity;
	private Vector3 scrollWheelTranslationToDo;
	private Vector3 scrollWheelTranslationToDoVelocity;
	private Vector3 mouseGrabTranslationToDo;
	private Vector3 mouseGrabTranslationToDoVelocity;
	private Vector3 mouseGrabTranslationToDoAcceleration;
	private Vector3 mouseGrabPosition;
	private Vector3 stayInVisibleZoneTranslationToDo;
	private Vector3 stayInVisibleZoneTranslationToDoVelocity;
	private float timeInPanningArea;
	private float keyboardRotationVelocity;
	private float keyboardRotationAcceleration;
	private float resetRotationToDo;
	private float resetRotationToDoVelocity;
	private bool mouseGrabbing;
	private SharedOnGUIAccess sharedOnGUIAccess;
	private float usedOnGUIPriority;
	private Matrix4x4 saveCameraPosition;
	private Vector3 theoricalCameraPosition;
	private Vector3 theoricalCameraEulerAngles;
	private float focusTimeMultiplier = 1f;
	private float focusAbscissaToDo;
	private float focusAbscissaToDoVelocity;
	private Vector3 focusTranslationToDo;
	private Vector3 focusTranslationToDoVelocity;
	private GUIStyle colorBlockStyle;
	private Transform focusedElement;
	private Vector3 lastFocusedElementPos;
	private Vector3 focusedElementCenter;
	private Vector2 highlightScreenPositionIn01 = new Vector2(0.5f, 0.5f);
	private Vector2 focusedElementPosInScreenIn01;
	private RaycastHit[] raycastHitsCache;
	private static readonly float EdgeMinThreshold = -1f;
	protected abstract Vector3 GetMousePosition();
	protected abstract void LateUpdateBinding();
	protected abstract bool GetActionMouseGrabbing();
	protected abstract float GetMouseScrollValue();
	protected abstract bool GetResetRotation();
	protected abstract Vector4 GetBaseKeyboardAndControllerMove();
	protected abstract bool GetActionFocus();
	internal virtual void StartCameraSequencePan(Vector3 startCameraPosition, Vector3 endCameraPosition, float duration, float dampingTime)
	{
	}
	public float ZoomRatio => abscissa;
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
	public string GetProfileName(int index)
	{
		return profileInstances[index].Name;
	}
	public void FocusAt(Vector3 unityWorldPosition, Vector2 screenPositionIn01, float destinationAbscissa = -1f, float focusTimeMultiplier = 1f)
	{
		// A world-position focus drops any tracked element, so the camera no longer follows it.
		if (focusedElement != null)
		{
			focusedElement = null;
		}
		ComputeFocusTranslationAndAbscissaToDo(unityWorldPosition, screenPositionIn01, destinationAbscissa, focusTimeMultiplier);
	}
	public void FocusAt(Transform focusedObjectTransform, Vector2 screenPositionIn01, float destinationAbscissa = -1f, float focusTimeMultiplier = 1f, bool silent = true)
	{
		focusedElement = focusedObjectTransform;
		if (focusedElement != null)
		{
			focusedElementPosInScreenIn01 = screenPositionIn01;
			lastFocusedElementPos = focusedElement.transform.localToWorldMatrix.MultiplyPoint(focusedElementCenter);
			ComputeFocusTranslationAndAbscissaToDo(focusedElement.position, focusedElementPosInScreenIn01, destinationAbscissa, focusTimeMultiplier);
			string empty = string.Empty;
			if (!silent)
			{
				for (Transform transform = focusedElement; transform != null; transform = transform.parent)
				{
					// Builds the full hierarchy path, root first, for the debug message.
					empty = transform.gameObject.name + ((empty == string.Empty) ? string.Empty : ("/" + empty));
				}
				if (Cyrotor.Framework.Application.Version.Accessibility <= Accessibility.Internal)
				{
					message = string.Format("Focus ({0}) ", empty);
					messageEndDate = Time.time + 2f;
				}
			}
		}
	}
	public bool IsFocusing()
	{
		return focusAbscissaToDo != 0f || focusTranslationToDo != Vector3.zero;
	}
	public void StopFocusing()
	{
		focusAbscissaToDo = 0f;
		focusTranslationToDo = Vector3.zero;
		// A zero multiplier also makes the next translation step apply any new focus instantly.
		focusTimeMultiplier = 0f;
	}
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
		return Vector3.zero;
	}
	public Vector3 GetTheoricalCameraPos(float destinationAbscissa, Vector3 cameraEulerAngles, Vector3 targetPositionInWorld, Vector2 targetPositionInScreen01)
	{
		return ComputeTranslationToDo(pickableZone, destinationAbscissa, Vector3.zero, cameraEulerAngles, targetPositionInWorld, targetPositionInScreen01);
	}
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
	protected override Vector2 ComputeNearFar()
	{
		float cameraHalfTanFieldOfView = GetCameraHalfTanFieldOfView(camera);
		return ComputeNearFar(camera.transform.position, camera.transform.eulerAngles, cameraHalfTanFieldOfView, pickableZone, cameraNearFarClipPlaneMargin, minCameraNearClipPlane, maxCameraFarClipPlane);
	}
	protected override void UpdateCamera(float dt)
	{
		if (!(ShowChangeOnGUI && Time.time < messageEndDate))
		{
			message = string.Empty;
		}
		// Re-registers when the priority was edited at runtime, so the GUI order follows the
		// field.
		if ((sharedOnGUIAccess != null) && (usedOnGUIPriority != OnGUIPriority))
		{
			sharedOnGUIAccess.UnregisterOnGUIEvent(OnGUIEvent, this);
			sharedOnGUIAccess.RegisterOnGUIEvent(OnGUIEvent, OnGUIPriority, this);
			usedOnGUIPriority = OnGUIPriority;
		}
		int num = ((profileInstances != null) ? profileInstances.Length : 0);
		// Returns before moving the camera when the curve profile index has no loaded profile. The
		// other handlers index profileInstances without bounds checks.
		if (CurveProfileIndex >= num)
		{
			return;
		}
		Vector3 mousePosition = GetMousePosition();
		// A jump larger than LargeMouseMove skips the smoothing. Otherwise the filtered cursor
		// would sweep across the screen after a lost focus.
		if (Vector3.Distance(lastMousePosition, mousePosition) > LargeMouseMove)
		{
			currentMousePosition = mousePosition;
		}
		lastMousePosition = mousePosition;
		// The index is clamped so that a stale DampingProfileIndex cannot go out of range.
		// DampingProfiles must hold at least one entry.
		DampingProfile dampingProfile = DampingProfiles[Math.Max(0, Math.Min(DampingProfiles.Length - 1, DampingProfileIndex))];
		Vector3 vector = Vector3.SmoothDamp(currentMousePosition, mousePosition, ref mouseVelocity, dampingProfile.MousePositionDampingDuration, LowMaxVelocity, dt);
		currentMousePosition = vector;
		float mouseScrollValue = GetMouseScrollValue();
		Vector4 baseKeyboardAndControllerMove = GetBaseKeyboardAndControllerMove();
		Matrix4x4 matrix4x = cameraTransform.localToWorldMatrix;
		// Any outside change to the transform since the last frame resets the theoretical pose, so
		// the transform is adopted instead of being overwritten.
		if (saveCameraPosition != matrix4x)
		{
			theoricalCameraPosition = cameraTransform.position;
			theoricalCameraEulerAngles = cameraTransform.eulerAngles;
		}
		CameraUpdateContext cameraUpdateContext = CreateCameraUpdateContext(dt, dampingProfile, vector, mouseScrollValue, baseKeyboardAndControllerMove);
		// The order matters. Zoom targets are settled before the bounds and grab pass, and
		// rotation is applied before translation. Clip planes are computed last, from the final
		// pose.
		if (!locked)
		{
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
		saveCameraPosition = cameraTransform.localToWorldMatrix;
		LateUpdateBinding();
	}
	protected override bool ResolveDependencies()
	{
		bool flag = base.ResolveDependencies();
		bool flag2 = ShowChangeOnGUI || ShowChangeDebugValue;
		sharedOnGUIAccess = flag2 ? RenderContextAccess.GetInstance<SharedOnGUIAccess>() : null;
		pickableZone = pickableZone ?? RenderContextAccess.GetInstance<IPickableZone>();
		int num = ((Profiles != null) ? Profiles.Length : 0);
		// Resizing keeps already loaded entries, so only missing ones are loaded. It returns false
		// until every profile resolves.
		Array.Resize(ref profileInstances, num);
		bool flag3 = num > 0;
		for (int i = 0; i < num; i++)
		{
			profileInstances[i] = ((profileInstances[i] != null) ? profileInstances[i] : AssetDatabase.LoadAsset<MercuryCameraMoverProfile>(Profiles[i]));
			flag3 = flag3 && profileInstances[i] != null;
		}
		return flag && (!flag2 || sharedOnGUIAccess != null) && pickableZone != null && flag3;
	}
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
	protected override void Unload()
	{
		// Unregisters in the reverse order of Load.
		RenderContextAccess.RemoveInstance<ICameraZoomRatioProvider>(RenderContextIndex, this);
		pickableZone = null;
		if (sharedOnGUIAccess != null)
		{
			sharedOnGUIAccess.UnregisterOnGUIEvent(OnGUIEvent, this);
			usedOnGUIPriority = -1f;
		}
		base.Unload();
	}
	private void HandleMinMaxZoomRatioChange()
	{
		// Only when the current zoom falls outside the new range, this queues a zoom back inside
		// it. It is anchored at the profile's unzoom screen point with zero dt.
		float num = Mathf.Clamp(abscissa, minZoomRatio, maxZoomRatio);
		if (num != abscissa)
		{
			Vector2 vector = new Vector2(0.5f, profileInstances[CurveProfileIndex].UnzoomWithoutMousePositionYPosition);
			Vector3 mousePosition = new Vector2(vector.x * (float)Screen.width, vector.y * (float)Screen.height);
			DampingProfile dampingProfile = DampingProfiles[Math.Max(0, Math.Min(DampingProfiles.Length - 1, DampingProfileIndex))];
			CameraUpdateContext cameraUpdateContext = CreateCameraUpdateContext(0f, dampingProfile, mousePosition, 0f, Vector4.zero);
			ComputeAbscissaChange(cameraUpdateContext, num);
		}
	}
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
	private float GetCameraHalfTanFieldOfView(Camera camera)
	{
		return Mathf.Tan((float)Math.PI / 180f * this.camera.fieldOfView * 0.5f);
	}
	private void HandleMouseWheelAbscissaChange(CameraUpdateContext cameraUpdateContext)
	{
		// Wheel zoom is ignored while a camera sequence pan runs.
		if (cameraSequenceTranslationToDoTimeRemaining > 0f)
		{
			return;
		}
		if (cameraUpdateContext.ScrollWheel != 0f)
		{
			int num = Math.Max(1, profileInstances[CurveProfileIndex].ScrollWheelAbscissaStepCount);
			float num2 = -cameraUpdateContext.ScrollWheel / (float)num;
			// Snaps the pending target zoom to the step grid. Example: with 4 steps, a current
			// target of 0.3 and one scroll notch of -1, 0.3 + 0.25 = 0.55 rounds to 0.5. The
			// result is clamped to [0,1].
			float num3 = Mathf.Clamp01(Mathf.Round((abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo + num2) * (float)num) / (float)num);
			ComputeAbscissaChange(cameraUpdateContext, num3);
		}
	}
	private void HandleMinHeightAboveGround(CameraUpdateContext cameraUpdateContext)
	{
		// Samples the bottom-centre ray. The higher-plane hit returns early, so the clearance is
		// enforced only against ordinary terrain.
		Ray cameraRay = GetCameraRay(new Vector2(0.5f, 0f), cameraUpdateContext.CameraLocalToWorldMatrix, camera.aspect, cameraUpdateContext.CameraHalfTanFieldOfView);
		RaycastHit hitInfo = default(RaycastHit);
		if (pickableZone.PickHigherPlaneHeight(cameraRay, ref hitInfo))
		{
			return;
		}
		hitInfo = default(RaycastHit);
		if (!pickableZone.Pick(cameraRay, ref hitInfo))
		{
			return;
		}
		// The zoom is raised only when the pending zoom's altitude sits below the ground plus the
		// required clearance.
		float num = hitInfo.point.y + cameraUpdateContext.MoverProfile.MinAltitudeAboveGround;
		float num2 = abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo;
		if (!(cameraUpdateContext.MoverProfile.Altitude.Evaluate(num2) < num))
		{
			return;
		}
		float num3 = num2;
		float num4 = 0.05f;
		// Walks up in 0.05 steps to find a zoom value whose altitude clears the ground. The
		// bisection below then narrows the bracket ten times, to within about 0.05/1024. num6
		// always stays on the clearing side and is capped at 1.
		float num5 = num3 + num4;
		while (cameraUpdateContext.MoverProfile.Altitude.Evaluate(num5) < num && num5 <= 1f)
		{
			num3 = num5;
			num5 += num4;
		}
		float num6 = Math.Min(1f, num5);
		for (int i = 0; i < 10; i++)
		{
			float num7 = (num6 + num3) * 0.5f;
			if (cameraUpdateContext.MoverProfile.Altitude.Evaluate(num7) < num)
			{
				num3 = num7;
			}
			else
			{
				num6 = num7;
			}
		}
		ComputeAbscissaChange(cameraUpdateContext, num6);
	}
	private void HandleKeyboardAbscissaChange(CameraUpdateContext cameraUpdateContext)
	{
		if (cameraUpdateContext.KeyboardAndControllerPropulsion.y != 0f || cameraUpdateContext.KeyboardAndControllerPropulsion.x != 0f || cameraUpdateContext.KeyboardAndControllerPropulsion.z != 0f)
		{
			focusedElement = null;
		}
		keyboardAbscissaVelocity = Mathf.SmoothDamp(keyboardAbscissaVelocity, cameraUpdateContext.KeyboardAndControllerPropulsion.y, ref keyboardAbscissaAcceleration, cameraUpdateContext.DampingProfile.KeyboardAbscissaDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
		float num = keyboardAbscissaVelocity * cameraUpdateContext.DampingProfile.KeyboardAbscissaSpeed * cameraUpdateContext.Dt;
		num = Mathf.Clamp(abscissa + num, Mathf.Min(abscissa, minZoomRatio), Mathf.Max(abscissa, maxZoomRatio)) - abscissa;
		// Each pending amount is consumed by the step SmoothDamp takes from 0 toward it this
		// frame, so the remainder shrinks toward zero.
		float num2 = Mathf.SmoothDamp(0f, scrollWheelAbscissaToDo, ref scrollWheelAbscissaToDoVelocity, cameraUpdateContext.DampingProfile.ScrollWheelAbscissaDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
		scrollWheelAbscissaToDo -= num2;
		float num3 = Mathf.SmoothDamp(0f, focusAbscissaToDo, ref focusAbscissaToDoVelocity, cameraUpdateContext.DampingProfile.FocusDampingDuration * focusTimeMultiplier, LowMaxVelocity, cameraUpdateContext.Dt);
		focusAbscissaToDo -= num3;
		// During a camera sequence only the focus zoom is applied. Keyboard and wheel zoom are
		// still drained from their pending values, so they are lost rather than deferred.
		if (cameraSequenceTranslationToDoTimeRemaining > 0f)
		{
			abscissa = Mathf.Clamp(abscissa + num3, 0f, 1f);
		}
		else
		{
			abscissa = Mathf.Clamp(abscissa + num + num2 + num3, 0f, 1f);
		}
	}
	private void HandleStayInVisibleZone(CameraUpdateContext cameraUpdateContext)
	{
		bool flag = false;
		Vector3 min = Vector3.zero;
		Vector3 vector = Vector3.zero;
		Matrix4x4 cameraLocalToWorldMatrix = cameraUpdateContext.CameraLocalToWorldMatrix;
		// Bounds are tested with the pending grab offset applied, so a drag is limited before it
		// lands.
		Vector3 cameraPosition = cameraUpdateContext.CameraPosition + mouseGrabTranslationToDo;
		cameraLocalToWorldMatrix.SetColumn(3, new Vector4(cameraPosition.x, cameraPosition.y, cameraPosition.z, 1f));
		float num = cameraUpdateContext.MoverProfile.UpperScreenPartInMap.Evaluate(abscissa);
		float num2 = cameraUpdateContext.MoverProfile.LowerScreenPartInMap.Evaluate(abscissa);
		for (int i = 0; i < 4; i++)
		{
			// The four corners come from x in {0,1} and y at the lower and upper screen fractions.
			// i/2 is integer division, so it gives 0 for the first two and 1 for the last two.
			Vector2 mousePositionIn = new Vector2(i % 2, Mathf.Lerp(num2, num, i / 2));
			Ray cameraRay = GetCameraRay(mousePositionIn, cameraLocalToWorldMatrix, camera.aspect, cameraUpdateContext.CameraHalfTanFieldOfView);
			RaycastHit hitInfo = default(RaycastHit);
			if (pickableZone.PickInfinitePlane(cameraRay, ref hitInfo))
			{
				if (!flag)
				{
					min = new Vector3(hitInfo.point.x, 0f, hitInfo.point.z);
					vector = min;
					flag = true;
				}
				else
				{
					min = new Vector3(Mathf.Min(hitInfo.point.x, min.x), 0f, Mathf.Min(hitInfo.point.z, min.z));
					vector = new Vector3(Mathf.Max(hitInfo.point.x, vector.x), 0f, Mathf.Max(hitInfo.point.z, vector.z));
				}
			}
		}
		Bounds visibleZoneBounds = pickableZone.GetVisibleZoneBounds();
		Vector3 extents = visibleZoneBounds.extents;
		float num3 = (vector.x - min.x) * maxLeftRightEdgeOfTheWorldScreenProportion;
		if (pickableZone.UseMapCycling)
		{
			num3 = MapCyclicRangeExtention;
		}
		// Widens the allowed area in x only. It allows a share of the screen width past each side,
		// or a very large range when the map cycles so that x is almost never pulled back.
		extents.x += num3;
		visibleZoneBounds.extents = extents;
		Vector3 vector2 = new Vector3(visibleZoneBounds.min.x, 0f, visibleZoneBounds.min.z);
		Vector3 vector3 = new Vector3(visibleZoneBounds.max.x, 0f, visibleZoneBounds.max.z);
		Vector3 lhs = vector3 - vector2;
		Vector3 vector4 = vector - min;
		// vector5 is how far the visible footprint exceeds the map bounds. Half of it is taken off
		// each side, so a view wider than the map stays centred instead of being pushed both ways.
		Vector3 vector5 = Vector3.Max(Vector3.zero, vector4 - lhs);
		Vector3 vector6 = Vector3.Max(Vector3.zero, vector2 - min - vector5 * 0.5f);
		Vector3 vector7 = Vector3.Max(Vector3.zero, vector - vector3 - vector5 * 0.5f);
		stayInVisibleZoneTranslationToDo = vector6 - vector7;
	}
	private void HandleMouseGrab(CameraUpdateContext cameraUpdateContext)
	{
		if (cameraSequenceTranslationToDoTimeRemaining > 0f)
		{
			return;
		}
		bool flag = mouseGrabbing;
		if (GetActionMouseGrabbing())
		{
			// The cursor is normalised to 0..1 and clamped, so off-screen positions pick along the
			// screen border.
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
				Vector3 cameraPosition = cameraUpdateContext.CameraPosition;
				float d = cameraPosition.y - mouseGrabPosition.y;
				// Slides along the current ray until it reaches the camera height above the grab
				// point, so the grabbed ground point stays under the cursor. Dividing by
				// direction.y assumes the ray is not horizontal.
				Vector3 vector = mouseGrabPosition + focusTranslationToDo + cameraRay.direction * d / cameraRay.direction.y;
				mouseGrabTranslationToDo = vector - cameraPosition;
				mouseGrabTranslationToDo.y = 0f;
			}
		}
		else
		{
			mouseGrabbing = false;
		}
		// On release the grab remainder is discarded. Only the damped velocity carries on.
		if (!mouseGrabbing & flag)
		{
			mouseGrabTranslationToDoAcceleration = Vector3.zero;
			mouseGrabTranslationToDo = Vector3.zero;
		}
	}
	private void ApplyAzimuthRotation(ref CameraUpdateContext cameraUpdateContext)
	{
		Vector3 cameraEulerAngles = cameraUpdateContext.CameraEulerAngles;
		Vector3 vector = cameraEulerAngles;
		float z = cameraUpdateContext.KeyboardAndControllerPropulsion.w;
		// With auto reset, any frame without rotation input queues a return to yaw 0. Otherwise
		// the queue is cleared each frame.
		if (GetResetRotation() || (AutoResetRotation && z == 0f && vector.y != 0f))
		{
			resetRotationToDo = 0f - vector.y;
		}
		else if (AutoResetRotation)
		{
			resetRotationToDo = 0f;
		}
		vector.x = cameraUpdateContext.MoverProfile.CameraAngle.Evaluate(abscissa);
		float num = GetKeyboardSmoothDampRotation(ref cameraUpdateContext, vector);
		float num2 = Mathf.SmoothDamp(0f, resetRotationToDo, ref resetRotationToDoVelocity, cameraUpdateContext.DampingProfile.ResetRotationDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
		resetRotationToDo -= num2;
		num += num2;
		// The yaw clamp keeps a small epsilon beyond the theoretical maximum so the damped reset
		// and input can overshoot slightly.
		vector.y = (AutoResetRotation ? Mathf.Clamp(vector.y, -(MaxRotationDegTheorical + AngleDeltaEpsilon), MaxRotationDegTheorical + AngleDeltaEpsilon) : vector.y);
		vector.y += num;
		if (!(vector != cameraEulerAngles))
		{
			return;
		}
		if (Mathf.Abs(num) > 0f)
		{
			Vector3 vector2 = Vector3.zero;
			bool flag = false;
			if (focusedElement != null)
			{
				flag = true;
				Matrix4x4 localToWorldMatrix = focusedElement.localToWorldMatrix;
				vector2 = localToWorldMatrix.MultiplyPoint(focusedElementCenter);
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
					vector2 = hitInfo.point;
					flag = true;
				}
			}
			if (flag)
			{
				// Orbits the camera position around the pivot by this frame's yaw delta. The pivot
				// is the focused element or the ground under the rotation pick point. The
				// transform is moved directly here.
				Vector3 vector3 = cameraUpdateContext.CameraPosition - vector2;
				Quaternion rotation = Quaternion.Euler(0f, num, 0f);
				Matrix4x4 matrix4x = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
				Vector3 vector4 = matrix4x.MultiplyVector(vector3);
				cameraTransform.position += vector4 - vector3;
				cameraUpdateContext.CameraPosition = cameraTransform.position;
			}
		}
		// Wraps yaw into (-180, 180]. Example: -190 becomes -190 + round(370/360)*360 = 170; 200
		// becomes 200 - round(380/360)*360 = -160.
		vector.y = ((vector.y <= -180f) ? (vector.y + Mathf.Round((180f - vector.y) / 360f) * 360f) : vector.y);
		vector.y = ((vector.y > 180f) ? (vector.y - Mathf.Round((vector.y + 180f) / 360f) * 360f) : vector.y);
		theoricalCameraEulerAngles = vector;
		cameraUpdateContext.CameraLocalToWorldMatrix = Matrix4x4.TRS(theoricalCameraPosition, Quaternion.Euler(theoricalCameraEulerAngles), Vector3.one);
		cameraUpdateContext.CameraEulerAngles = vector;
	}
	private void ApplyTranslation(ref CameraUpdateContext cameraUpdateContext)
	{
		Vector3 vector = new Vector3(cameraUpdateContext.KeyboardAndControllerPropulsion.x, 0f, cameraUpdateContext.KeyboardAndControllerPropulsion.z);
		vector.x *= keyboardPanningRate.x * MaxKeyboardPropulsion;
		vector.z *= keyboardPanningRate.y * MaxKeyboardPropulsion;
		if (UnityEngine.Application.isPlaying && enablePanning)
		{
			AddEdgePropulsion(ref vector, cameraUpdateContext);
		}
		float num = Mathf.Max(keyboardPanningRate.x, keyboardPanningRate.y);
		num = Mathf.Clamp01(num);
		// Keyboard plus edge push is capped at the largest panning rate (at most 1) times
		// MaxKeyboardPropulsion.
		vector = Vector3.ClampMagnitude(vector, num * MaxKeyboardPropulsion);
		keyboardTranslationVelocity = ((!enablePanning) ? Vector3.zero : Vector3.SmoothDamp(keyboardTranslationVelocity, vector, ref keyboardTranslationAcceleration, cameraUpdateContext.DampingProfile.KeyboardTranslationDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt));
		Vector3 vector2 = keyboardTranslationVelocity * cameraUpdateContext.MoverProfile.TranslationSpeed.Evaluate(abscissa) * cameraUpdateContext.Dt;
		// Pan input is rotated by yaw only, so pitch does not tilt movement into the ground.
		Matrix4x4 matrix = Matrix4x4.TRS(theoricalCameraPosition, Quaternion.Euler(0f, theoricalCameraEulerAngles.y, 0f), Vector3.one);
		Vector3 vector3 = matrix.MultiplyVector(vector2);
		float maxMagnitude = cameraUpdateContext.MoverProfile.ScrollWheelMaxVelocity.Evaluate(abscissa);
		Vector3 vector4 = Vector3.SmoothDamp(Vector3.zero, scrollWheelTranslationToDo, ref scrollWheelTranslationToDoVelocity, cameraUpdateContext.DampingProfile.ScrollWheelAbscissaDampingDuration, maxMagnitude, cameraUpdateContext.Dt);
		scrollWheelTranslationToDo -= vector4;
		Vector3 vector5 = Vector3.zero;
		if (mouseGrabbing)
		{
			vector5 = Vector3.SmoothDamp(Vector3.zero, mouseGrabTranslationToDo, ref mouseGrabTranslationToDoVelocity, cameraUpdateContext.DampingProfile.MouseGrabDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
			mouseGrabTranslationToDo -= vector5;
		}
		else
		{
			// After release, the grab velocity decays toward zero, which gives a coasting glide.
			mouseGrabTranslationToDoVelocity = Vector3.SmoothDamp(mouseGrabTranslationToDoVelocity, Vector3.zero, ref mouseGrabTranslationToDoAcceleration, cameraUpdateContext.DampingProfile.MouseGrabReleasedDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
			vector5 = mouseGrabTranslationToDoVelocity * cameraUpdateContext.Dt;
		}
		Vector3 vector6 = Vector3.zero;
		if (cameraSequenceTranslationToDoTimeRemaining > 0f)
		{
			vector6 = Vector3.SmoothDamp(Vector3.zero, cameraSequenceTranslationToDo, ref cameraSequenceTranslationToDoVelocity, cameraSequenceTranslationToDoDampingTime, cameraSequenceTranslationToDoMaxVelocity, cameraUpdateContext.Dt);
			cameraSequenceTranslationToDo -= vector6;
			cameraSequenceTranslationToDoTimeRemaining -= cameraUpdateContext.Dt;
		}
		Vector3 vector7 = Vector3.zero;
		Vector3 vector8 = Vector3.zero;
		if (!mouseGrabbing)
		{
			vector7 = Vector3.SmoothDamp(Vector3.zero, stayInVisibleZoneTranslationToDo, ref stayInVisibleZoneTranslationToDoVelocity, cameraUpdateContext.DampingProfile.StayInVisibleZoneDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
			stayInVisibleZoneTranslationToDo -= vector7;
			// focusTimeMultiplier 0, as set by StopFocusing, applies any remaining focus
			// translation at once instead of damping it.
			if (focusTimeMultiplier == 0f)
			{
				vector8 = focusTranslationToDo;
				focusTranslationToDoVelocity = Vector3.zero;
			}
			else
			{
				vector8 = Vector3.SmoothDamp(Vector3.zero, focusTranslationToDo, ref focusTranslationToDoVelocity, cameraUpdateContext.DampingProfile.FocusDampingDuration * focusTimeMultiplier, HighMaxVelocity, cameraUpdateContext.Dt);
			}
			focusTranslationToDo -= vector8;
		}
		// A moving focused element drags the camera by its own displacement each frame.
		if (focusedElement != null)
		{
			Vector3 vector9 = focusedElement.transform.localToWorldMatrix.MultiplyPoint(focusedElementCenter);
			vector8 += vector9 - lastFocusedElementPos;
			lastFocusedElementPos = vector9;
		}
		Vector3 vector10 = cameraUpdateContext.CameraPosition + vector3 + vector4 + vector5 + vector7 + vector8 + vector6;
		// Height always comes from the Altitude curve at the current zoom, never from the summed
		// offsets.
		vector10.y = cameraUpdateContext.MoverProfile.Altitude.Evaluate(abscissa);
		theoricalCameraPosition = vector10;
	}
	private void ComputeNearFarPlane(float cameraHalfTanFieldOfView)
	{
		Vector3 lhs = theoricalCameraPosition - camera.transform.position;
		Vector3 vector = theoricalCameraEulerAngles - camera.transform.eulerAngles;
		float num = 0.0001f;
		// Writes the pose and recomputes clip planes only on a noticeable move or a change in any
		// angle above 0.0001 degrees.
		if (!(lhs.magnitude <= MinDeltaMove) || Mathf.Abs(vector.x) > num || Mathf.Abs(vector.y) > num || Mathf.Abs(vector.z) > num)
		{
			camera.transform.position = theoricalCameraPosition;
			camera.transform.eulerAngles = theoricalCameraEulerAngles;
			Vector2 vector2 = ComputeNearFar(theoricalCameraPosition, theoricalCameraEulerAngles, cameraHalfTanFieldOfView, pickableZone, cameraNearFarClipPlaneMargin, minCameraNearClipPlane, maxCameraFarClipPlane);
			camera.nearClipPlane = vector2.x;
			camera.farClipPlane = vector2.y;
		}
	}
	private Vector3 ComputeTranslationToDo(IPickableZone pickableZone, float destinationAbscissa, Vector3 cameraPosition, Vector3 cameraEulerAngles, Vector3 targetPositionInWorld, Vector2 targetPositionInScreen01)
	{
		int num = Math.Max(0, Math.Min(profileInstances.Length - 1, CurveProfileIndex));
		float num2 = Mathf.Tan((float)Math.PI / 180f * camera.fieldOfView * 0.5f);
		Vector3 euler = cameraEulerAngles;
		euler.x = profileInstances[num].CameraAngle.Evaluate(destinationAbscissa);
		Quaternion rotation = Quaternion.Euler(euler);
		Matrix4x4 localToWorldMatrix = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
		Ray cameraRay = GetCameraRay(targetPositionInScreen01, localToWorldMatrix, camera.aspect, num2);
		float num3 = profileInstances[num].Altitude.Evaluate(destinationAbscissa) - targetPositionInWorld.y;
		// Steps back from the target along the view ray to the destination altitude. Example: if
		// the altitude is 50 above the target and direction.y is -0.5, the camera ends up 100
		// units back along the ray. The y part is dropped because ApplyTranslation sets height
		// from the Altitude curve.
		Vector3 result = targetPositionInWorld + cameraRay.direction * num3 / cameraRay.direction.y - cameraPosition;
		result.y = 0f;
		return result;
	}
	private Vector2 ComputeNearFar(Vector3 cameraPosition, Vector3 cameraEulerAngles, float cameraHalfTanFieldOfView, IPickableZone pickableZone, float margin, float minNear, float maxFar)
	{
		float num = 0f;
		float num2 = 0f;
		bool flag = true;
		bool flag2 = true;
		Matrix4x4 localToWorldMatrix = Matrix4x4.TRS(cameraPosition, Quaternion.Euler(cameraEulerAngles), Vector3.one);
		Vector3 normalized = localToWorldMatrix.MultiplyVector(new Vector3(0f, 0f, 1f));
		bool flag3 = false;
		// Samples the left and right screen edges at 11 heights. The 1.01 bound allows for float
		// drift so that the top row is still included.
		for (float num3 = 0f; num3 <= 1.01f; num3 += 0.1f)
		{
			for (int i = 0; i <= 1; i++)
			{
				Ray cameraRay = GetCameraRay(new Vector2(i, num3), localToWorldMatrix, camera.aspect, cameraHalfTanFieldOfView);
				RaycastHit hitInfo = default(RaycastHit);
				if (pickableZone.PickLowerPlaneHeight(cameraRay, ref hitInfo))
				{
					Vector3 lhs = hitInfo.point - cameraPosition;
					float num4 = Vector3.Dot(normalized, lhs);
					if (num4 < num || flag)
					{
						num = num4;
						flag = false;
					}
					if (num4 > num2 || flag2)
					{
						num2 = num4;
						flag2 = false;
					}
				}
				if (!pickableZone.PickHigherPlaneHeight(cameraRay, ref hitInfo))
				{
					continue;
				}
				flag3 = true;
				Vector3 lhs2 = hitInfo.point - cameraPosition;
				float num5 = Vector3.Dot(normalized, lhs2);
				if (num5 < num || flag)
				{
					num = num5;
					flag = false;
				}
				if (num5 > num2 || flag2)
				{
					num2 = num5;
					flag2 = false;
				}
			}
		}
		// The near plane comes from a sampled hit only when the higher plane was hit. Otherwise it
		// falls back to minNear. Both planes then get the margin and are clamped to [minNear,
		// maxFar].
		if (!flag3)
		{
			num = minNear;
		}
		else
		{
			num -= margin;
		}
		num2 += margin;
		if (flag || num < minNear)
		{
			num = minNear;
		}
		if (flag2 || num2 > maxFar)
		{
			num2 = maxFar;
		}
		return new Vector2(num, num2);
	}
	private void ComputeAbscissaChange(CameraUpdateContext cameraUpdateContext, float wantedDestinationZoomRatio)
	{
		wantedDestinationZoomRatio = Mathf.Clamp(wantedDestinationZoomRatio, minZoomRatio, maxZoomRatio);
		// The wheel amount is stored relative to the current and focus zoom, so the sum of all
		// three lands on the wanted ratio.
		scrollWheelAbscissaToDo = wantedDestinationZoomRatio - (abscissa + focusAbscissaToDo);
		if (focusedElement != null)
		{
			// With a focused element, the zoom keeps that element at its screen position rather
			// than anchoring to the cursor.
			scrollWheelTranslationToDo = ComputeTranslationToDo(pickableZone, abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo, cameraUpdateContext.CameraPosition + focusTranslationToDo + stayInVisibleZoneTranslationToDo + mouseGrabTranslationToDo, cameraUpdateContext.CameraEulerAngles, focusedElement.localToWorldMatrix.MultiplyPoint(focusedElementCenter), focusedElementPosInScreenIn01);
			return;
		}
		Vector2 vector = Vector2.zero;
		// When zooming out without the mouse option, the zoom anchors to a fixed screen point
		// instead of the cursor.
		if (scrollWheelAbscissaToDo > 0f && !profileInstances[CurveProfileIndex].UnzoomUseMousePosition)
		{
			vector.x = 0.5f;
			vector.y = profileInstances[CurveProfileIndex].UnzoomWithoutMousePositionYPosition;
		}
		else
		{
			vector = new Vector2(cameraUpdateContext.FilteredMousePosition.x / (float)Screen.width, cameraUpdateContext.FilteredMousePosition.y / (float)Screen.height);
			vector = Vector2.Max(Vector2.zero, vector);
			vector = Vector2.Min(Vector2.one, vector);
		}
		highlightScreenPositionIn01 = vector;
		Ray cameraRay = GetCameraRay(vector, cameraUpdateContext.CameraLocalToWorldMatrix, camera.aspect, cameraUpdateContext.CameraHalfTanFieldOfView);
		RaycastHit hitInfo = default(RaycastHit);
		if (pickableZone.Pick(cameraRay, ref hitInfo))
		{
			scrollWheelTranslationToDo = ComputeTranslationToDo(pickableZone, abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo, cameraUpdateContext.CameraPosition + focusTranslationToDo + stayInVisibleZoneTranslationToDo + mouseGrabTranslationToDo, cameraUpdateContext.CameraEulerAngles, hitInfo.point, vector);
		}
	}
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
	private Ray GetCameraRay(Vector2 mousePositionIn01, Matrix4x4 localToWorldMatrix, float cameraAspect, float cameraTanHalfFieldOfView)
	{
		// Maps 0..1 screen coordinates to -1..1 and scales them by the FOV tangent, and by aspect
		// in x, into a view-space direction with z = 1.
		Vector2 vector = new Vector3(2f * (mousePositionIn01.x - 0.5f), 2f * (mousePositionIn01.y - 0.5f));
		Vector3 vector2 = new Vector3(vector.x * cameraAspect * cameraTanHalfFieldOfView, vector.y * cameraTanHalfFieldOfView, 1f);
		Ray result = new Ray(localToWorldMatrix.MultiplyPoint(Vector3.zero), localToWorldMatrix.MultiplyVector(vector2));
		result.direction = result.direction.normalized;
		return result;
	}
	private void ComputeFocusTranslationAndAbscissaToDo(Vector3 focusWorldPosition, Vector2 screenPositionIn01, float destinationAbscissa = -1f, float focusTimeMultiplier = 1f)
	{
		highlightScreenPositionIn01 = screenPositionIn01;
		// A negative destination means the focus keeps the zoom already pending.
		destinationAbscissa = ((destinationAbscissa >= 0f) ? destinationAbscissa : (abscissa + scrollWheelAbscissaToDo + focusAbscissaToDo));
		focusTranslationToDo = ComputeTranslationToDo(pickableZone, destinationAbscissa, theoricalCameraPosition + scrollWheelTranslationToDo + stayInVisibleZoneTranslationToDo, theoricalCameraEulerAngles, focusWorldPosition, screenPositionIn01);
		this.focusTimeMultiplier = focusTimeMultiplier;
		// The focus zoom is relative to the zoom with the pending wheel change included.
		focusAbscissaToDo = destinationAbscissa - (abscissa + scrollWheelAbscissaToDo);
	}
	private void HandleFocus(CameraUpdateContext cameraUpdateContext)
	{
		if (focusedElement != null)
		{
			ComputeFocusTranslationAndAbscissaToDo(focusedElement.localToWorldMatrix.MultiplyPoint(focusedElementCenter), focusedElementPosInScreenIn01);
		}
		bool actionFocus = GetActionFocus();
		if (actionFocus)
		{
			Matrix4x4 cameraLocalToWorldMatrix = Matrix4x4.TRS(theoricalCameraPosition, Quaternion.Euler(theoricalCameraEulerAngles), Vector3.one);
			Vector2 mousePositionIn = new Vector2(Input.mousePosition.x / (float)Screen.width, Input.mousePosition.y / (float)Screen.height);
			mousePositionIn = Vector2.Max(Vector2.zero, mousePositionIn);
			mousePositionIn = Vector2.Min(Vector2.one, mousePositionIn);
			float cameraTanHalfFieldOfView = (float)Math.Tan((float)Math.PI / 180f * camera.fieldOfView * 0.5f);
			Ray cameraRay = GetCameraRay(mousePositionIn, cameraLocalToWorldMatrix, camera.aspect, cameraTanHalfFieldOfView);
			RaycastHit hitInfo = default(RaycastHit);
			// Hex snapping is done only when nothing was focused before this action.
			bool flag = focusedElement == null;
			if (raycastHitsCache == null)
			{
				raycastHitsCache = new RaycastHit[64];
			}
			int num = Physics.RaycastNonAlloc(cameraRay, raycastHitsCache);
			if (num > 0)
			{
				Transform bestObjectToFocusOn = GetBestObjectToFocusOn(num, raycastHitsCache, ref focusedElementCenter);
				FocusAt(bestObjectToFocusOn, new Vector2(0.5f, 0.5f), -1f, 1f, false);
			}
			else
			{
				focusedElement = null;
			}
			if (flag && pickableZone.Pick(cameraRay, ref hitInfo))
			{
				Vector3 point = hitInfo.point;
				Vector2 vector = new Vector2(point.x, point.z);
				OffsetCoords offsetCoords = HexagonMath.PlanePositionToOffsetHex(vector);
				Vector2 vector2 = HexagonMath.OffsetHexToPlanePosition(offsetCoords);
				float magnitude = (camera.transform.position - point).magnitude;
				// The snap radius grows with the camera distance, from 0 up to 4 at 50 units or
				// more. Closer clicks must land nearer the hex centre to snap.
				float b = Mathf.Lerp(0f, 4f, Mathf.Clamp01(magnitude / 50f));
				if ((vector - vector2).magnitude < b)
				{
					ITerrainPickingService instance = RenderContextAccess.GetInstance<ITerrainPickingService>();
					if (instance != null)
					{
						instance.GetTheoreticalElevation(vector2, out point.y);
						point.x = vector2.x;
						point.z = vector2.y;
					}
					if (Cyrotor.Framework.Application.Version.Accessibility <= Accessibility.Internal)
					{
						message = string.Format("Focus hex ({0}, {1}) ", offsetCoords.Column, offsetCoords.Row);
						messageEndDate = Time.time + 2f;
					}
				}
				// This test is always true inside the enclosing branch.
				if (actionFocus)
				{
					ComputeFocusTranslationAndAbscissaToDo(point, new Vector2(0.5f, 0.5f));
				}
			}
		}
	}
	private Transform GetBestObjectToFocusOn(int raycastHitsCount, RaycastHit[] hits, ref Vector3 focusedElementCenter)
	{
		Transform transform = null;
		Vector3 zero = Vector3.zero;
		for (int i = 0; i < raycastHitsCount; i++)
		{
			// The first hit is always taken. Later hits replace it only when they belong to a
			// PresentationSubPawn, so the last such hit wins.
			if (i != 0 && (!(raycastHitsCache[i].collider != null) || !(raycastHitsCache[i].collider.transform.GetComponentInParent<PresentationSubPawn>() != null)))
			{
				continue;
			}
			Collider collider = raycastHitsCache[i].collider;
			transform = collider.transform;
			BoxCollider boxCollider = collider as BoxCollider;
			SphereCollider sphereCollider = collider as SphereCollider;
			CapsuleCollider capsuleCollider = collider as CapsuleCollider;
			MeshCollider meshCollider = collider as MeshCollider;
			if (boxCollider != null)
			{
				zero = boxCollider.center;
			}
			else if (sphereCollider != null)
			{
				zero = sphereCollider.center;
			}
			else if (capsuleCollider != null)
			{
				zero = capsuleCollider.center;
			}
			else if (meshCollider != null)
			{
				zero = meshCollider.sharedMesh.bounds.center;
			}
			else
			{
				zero = Vector3.zero;
			}
		}
		if (transform != null)
		{
			focusedElementCenter = zero;
		}
		return transform;
	}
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
		// GUI y runs from the top, so y is flipped. The two boxes form a 20 px red cross of 2 px
		// lines.
		GUI.Box(new Rect((float)Screen.width * highlightScreenPositionIn01.x - 1f, (float)Screen.height * (1f - highlightScreenPositionIn01.y) - 10f, 2f, 20f), string.Empty, colorBlockStyle);
		GUI.Box(new Rect((float)Screen.width * highlightScreenPositionIn01.x - 10f, (float)Screen.height * (1f - highlightScreenPositionIn01.y) - 1f, 20f, 2f), string.Empty, colorBlockStyle);
		GUI.color = color;
	}
	private void AddEdgePropulsion(ref Vector3 currentPropulsion, CameraUpdateContext cameraUpdateContext)
	{
		float num = Mathf.Clamp01(edgePanningRate);
		float num2 = EdgePanningMaxPropulsion * num;
		float num3 = Mathf.Lerp(EdgePanningMinMargin, EdgePanningMaxMargin, num);
		// A cursor beyond the screen, or more than a pixel outside it, resets the timer, so
		// leaving the window does not pan.
		if (cameraUpdateContext.FilteredMousePosition.x < EdgeMinThreshold || cameraUpdateContext.FilteredMousePosition.x > (float)Screen.width || cameraUpdateContext.FilteredMousePosition.y < EdgeMinThreshold || cameraUpdateContext.FilteredMousePosition.y > (float)Screen.height)
		{
			timeInPanningArea = 0f;
			return;
		}
		bool flag = cameraUpdateContext.FilteredMousePosition.x >= EdgeMinThreshold && cameraUpdateContext.FilteredMousePosition.x <= num3;
		bool flag2 = cameraUpdateContext.FilteredMousePosition.x >= (float)Screen.width - num3 && cameraUpdateContext.FilteredMousePosition.x <= (float)Screen.width;
		bool flag3 = cameraUpdateContext.FilteredMousePosition.y >= EdgeMinThreshold && cameraUpdateContext.FilteredMousePosition.y <= num3;
		bool flag4 = cameraUpdateContext.FilteredMousePosition.y >= (float)Screen.height - num3 && cameraUpdateContext.FilteredMousePosition.y <= (float)Screen.height;
		if (flag || flag2 || flag3 || flag4)
		{
			timeInPanningArea += cameraUpdateContext.Dt;
			// No push happens until the delay has passed. After that it ramps linearly over the
			// acceleration time. Example: with delay 0.3 and time 1, at 0.8 s the push is half of
			// max times rate.
			num2 *= ((timeInPanningArea >= EdgePanningDelay && EdgePanningAccelerationTime > 0f) ? Mathf.Clamp01((timeInPanningArea - EdgePanningDelay) / EdgePanningAccelerationTime) : 1f);
			num2 = Mathf.Clamp(num2, 0f, EdgePanningMaxPropulsion);
			if (timeInPanningArea >= EdgePanningDelay)
			{
				if (flag)
				{
					currentPropulsion.x -= num2;
				}
				if (flag2)
				{
					currentPropulsion.x += num2;
				}
				if (flag3)
				{
					currentPropulsion.z -= num2;
				}
				if (flag4)
				{
					currentPropulsion.z += num2;
				}
			}
		}
		else
		{
			timeInPanningArea = 0f;
		}
	}
	private float GetKeyboardSmoothDampRotation(ref CameraUpdateContext cameraUpdateContext, Vector2 currentEulerAngles)
	{
		float num = cameraUpdateContext.KeyboardAndControllerPropulsion.w;
		// Near the yaw limit, at 80% of the maximum, the rotation input is ignored and the damping
		// target is 0.
		float target = ((!AutoResetRotation || !(Math.Abs(currentEulerAngles.y) > MaxRotationDegTheorical * 0.8f)) ? num : 0f);
		keyboardRotationVelocity = Mathf.SmoothDamp(keyboardRotationVelocity, target, ref keyboardRotationAcceleration, cameraUpdateContext.DampingProfile.KeyboardRotationDampingDuration, LowMaxVelocity, cameraUpdateContext.Dt);
		return keyboardRotationVelocity * cameraUpdateContext.MoverProfile.KeyboardRotationSpeed * cameraUpdateContext.Dt;
	}
}
