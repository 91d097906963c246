/*
 * Draws a horizontal gauge from eight primitive atoms: a pill-shaped background, an optional
 * target range, a main bar ending in a circular handle, an optional next-value bar, a glow behind
 * the handle, and a two-layer lock icon. Setters store a value and then take one of two paths.
 * When only appearance changes, they re-send that one atom's data. When geometry is affected, they
 * run ComputeRectsAndSetupAllAtoms, which derives every rect from the transform's local rect and
 * the 0..1 values and then pushes all atom data. Render only submits atom ids each frame. The
 * nested Mutators table gives the style and animation systems access to the same setters.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Styles.Scene;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[global::UnityEngine.RequireComponent(typeof(UITransform))]
	[global::UnityEngine.ExecuteInEditMode]
	public partial class LinearGauge : UIWidget, IUIAnimationTarget
	{
		/// <summary>
		/// Handle position as a fraction of the track. The public setter clamps it to 0..1, and the
		/// layout pass clamps it again.
		/// </summary>
		[SerializeField]
		[global::UnityEngine.Range(0f, 1f)]
		private float mainValue;

		/// <summary>
		/// Value the next bar stretches toward from the handle. It can be above or below mainValue.
		/// </summary>
		[SerializeField]
		[global::UnityEngine.Range(0f, 1f)]
		private float nextValue;

		/// <summary>
		/// The two target ends may be given in either order, because ComputeTargetRect sorts them
		/// before building the range.
		/// </summary>
		[SerializeField]
		[global::UnityEngine.Range(0f, 1f)]
		private float targetMinValue;

		[SerializeField]
		[global::UnityEngine.Range(0f, 1f)]
		private float targetMaxValue;

		/// <summary>
		/// When a gradient is set, its atom index becomes the primitive's GradientId. When no
		/// gradient is set, -1 is written instead.
		/// </summary>
		[SerializeField]
		private UIGradient.Reference backgroundGradient;

		[SerializeField]
		private UIGradient.Reference mainBarGradient;

		[SerializeField]
		private UIGradient.Reference handleGradient;

		[SerializeField]
		private UIGradient.Reference nextBarGradient;

		[SerializeField]
		private UIGradient.Reference glowGradient;

		/// <summary>
		/// Passed to the textured glow draw in RenderHandle, and cleared in Unload.
		/// </summary>
		[NonSerialized]
		private Material glowTextureResolvedMaterial;

		[Header("Target")]
		[SerializeField]
		private bool hasTarget;

		[Header("Lock Icon")]
		[SerializeField]
		private bool showLockIcon;

		[SerializeField]
		private float lockIconYOffset;

		[SerializeField]
		[UIMaterialIdAttribute(UIPrimitiveType.Rect)]
		private UIMaterialId lockTextureMaterial;

		/// <summary>
		/// Resolved in SetupLockAtoms from lockTextureMaterial, and passed to both lock rect draws
		/// in Render.
		/// </summary>
		[NonSerialized]
		private Material lockTextureResolvedMaterial;

		[SerializeField]
		private Color backgroundColor = Color.black;

		[Header("Main Value")]
		[SerializeField]
		private Color mainBarColor = Color.white;

		[Header("Main Value - Handle")]
		[SerializeField]
		private Color handleColor = Color.white;

		[Header("Next Value")]
		[SerializeField]
		private bool hasNextValue = true;

		[SerializeField]
		private Color nextBarColor = Color.white;

		[Header("Glow")]
		[SerializeField]
		private Color glowColor = Color.white;

		[SerializeField]
		private float glowSize = 8f;

		[SerializeField]
		private UITexture glowTexture = UITexture.None;

		[SerializeField]
		private Color targetColor = Color.white;

		[SerializeField]
		[UIVector2("Width :", "Height :", 24f, 24f)]
		private Vector2 lockWidthHeight = new Vector2(24f, 24f);

		[SerializeField]
		private Color lockTextureColor = Color.white;

		[SerializeField]
		private Color lockStrokeTextureColor = Color.white;

		[SerializeField]
		private UITexture lockTexture = UITexture.None;

		[SerializeField]
		private UITexture lockStrokeTexture = UITexture.None;

		/// <summary>
		/// Atom handles start out Invalid. AllocateAtoms fills them, DeallocateAtoms releases them,
		/// and every Setup method and Render call passes them by ref.
		/// </summary>
		private UIAtomId backgroundSquircleId = UIAtomId.Invalid;

		private UIAtomId mainBarSquircleId = UIAtomId.Invalid;

		private UIAtomId nextBarSquircleId = UIAtomId.Invalid;

		private UIAtomId handleCircleId = UIAtomId.Invalid;

		private UIAtomId glowCircleId = UIAtomId.Invalid;

		private UIAtomId targetSquircleId = UIAtomId.Invalid;

		private UIAtomId lockRectId = UIAtomId.Invalid;

		private UIAtomId lockStrokeRectId = UIAtomId.Invalid;

		/// <summary>
		/// Cached geometry in the transform's local space. ComputeRectsAndSetupAllAtoms writes
		/// these rects, and the Setup methods read them, so a color-only change can re-send one
		/// atom without recomputing the layout.
		/// </summary>
		private Rect backgroundSquircleRect = Rect.zero;

		private Rect mainBarSquircleRect = Rect.zero;

		private Rect nextBarSquircleRect = Rect.zero;

		private Rect targetSquircleRect = Rect.zero;

		private Rect handleCircleRect = Rect.zero;

		private Rect glowCircleRect = Rect.zero;

		/// <summary>
		/// A single rect shared by the lock fill atom and the lock stroke atom, so the two layers
		/// always overlap exactly.
		/// </summary>
		private Rect lockRectRect = Rect.zero;

		/// <summary>
		/// The setter stores the clamped value and reruns the whole layout, because the main bar,
		/// the next bar, the glow and the lock icon all follow the handle's position.
		/// </summary>
		public float MainValue
		{
			get
			{
				return mainValue;
			}
			set
			{
				mainValue = global::UnityEngine.Mathf.Clamp01(value);
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Only a flag. Render reads it each frame, so toggling it rebuilds nothing.
		/// </summary>
		public bool HasNextValue
		{
			get
			{
				return hasNextValue;
			}
			set
			{
				hasNextValue = value;
			}
		}

		/// <summary>
		/// A value of 1.5 is stored as 1. A value equal to MainValue collapses the next bar to an
		/// empty rect on the next layout pass.
		/// </summary>
		public float NextValue
		{
			get
			{
				return nextValue;
			}
			set
			{
				nextValue = global::UnityEngine.Mathf.Clamp01(value);
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Both target setters rerun the layout, because the target rect is built from handle rects
		/// at the two ends.
		/// </summary>
		public float TargetMinValue
		{
			get
			{
				return targetMinValue;
			}
			set
			{
				targetMinValue = global::UnityEngine.Mathf.Clamp01(value);
				ComputeRectsAndSetupAllAtoms();
			}
		}

		public float TargetMaxValue
		{
			get
			{
				return targetMaxValue;
			}
			set
			{
				targetMaxValue = global::UnityEngine.Mathf.Clamp01(value);
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// The incoming gradient's buffer is invalidated before the reference is stored, then the
		/// atom is rebuilt so GradientId follows the new gradient. Assigning null clears the
		/// gradient and writes -1.
		/// </summary>
		public UIGradient BackgroundGradient
		{
			get
			{
				return backgroundGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				backgroundGradient.SetValue(value);
				SetupBackgroundAtom();
			}
		}

		/// <summary>
		/// A color change leaves the geometry as it is, so only the main bar atom is re-sent, from
		/// the cached mainBarSquircleRect.
		/// </summary>
		public Color MainBarColor
		{
			get
			{
				return mainBarColor;
			}
			set
			{
				mainBarColor = value;
				SetupMainBarAtom();
			}
		}

		public UIGradient MainBarGradient
		{
			get
			{
				return mainBarGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				mainBarGradient.SetValue(value);
				SetupMainBarAtom();
			}
		}

		public Color HandleColor
		{
			get
			{
				return handleColor;
			}
			set
			{
				handleColor = value;
				SetupHandleAtom();
			}
		}

		public UIGradient HandleGradient
		{
			get
			{
				return handleGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				handleGradient.SetValue(value);
				SetupHandleAtom();
			}
		}

		public Color NextBarColor
		{
			get
			{
				return nextBarColor;
			}
			set
			{
				nextBarColor = value;
				SetupNextBarAtom();
			}
		}

		public UIGradient NextBarGradient
		{
			get
			{
				return nextBarGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				nextBarGradient.SetValue(value);
				SetupNextBarAtom();
			}
		}

		public Color GlowColor
		{
			get
			{
				return glowColor;
			}
			set
			{
				glowColor = value;
				SetupGlowAtom();
			}
		}

		public UIGradient GlowGradient
		{
			get
			{
				return glowGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				glowGradient.SetValue(value);
				SetupGlowAtom();
			}
		}

		/// <summary>
		/// Runs the full layout, because the glow rect is derived from the handle rect inside that
		/// pass.
		/// </summary>
		public float GlowSize
		{
			get
			{
				return glowSize;
			}
			set
			{
				glowSize = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Render checks showLockIcon every frame, so the lock atoms keep their data while they are
		/// hidden.
		/// </summary>
		public bool ShowLock
		{
			get
			{
				return showLockIcon;
			}
			set
			{
				showLockIcon = value;
			}
		}

		/// <summary>
		/// These private properties are what the Mutators setters call, so style and animation
		/// changes refresh the matching atom.
		/// </summary>
		private Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
				SetupBackgroundAtom();
			}
		}

		private UITexture GlowTexture
		{
			get
			{
				return glowTexture;
			}
			set
			{
				glowTexture = value;
				SetupGlowAtom();
			}
		}

		private Color TargetColor
		{
			get
			{
				return targetColor;
			}
			set
			{
				targetColor = value;
				SetupTargetAtom();
			}
		}

		/// <summary>
		/// The size is used when the lock rect is placed, which happens in the full layout pass.
		/// That is why this setter and LockIconYOffset recompute everything rather than only the
		/// lock atoms.
		/// </summary>
		private Vector2 LockWidthHeight
		{
			get
			{
				return lockWidthHeight;
			}
			set
			{
				lockWidthHeight = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		private float LockIconYOffset
		{
			get
			{
				return lockIconYOffset;
			}
			set
			{
				lockIconYOffset = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		private UITexture LockTexture
		{
			get
			{
				return lockTexture;
			}
			set
			{
				lockTexture = value;
				SetupLockAtoms();
			}
		}

		private Color LockTextureColor
		{
			get
			{
				return lockTextureColor;
			}
			set
			{
				lockTextureColor = value;
				SetupLockAtoms();
			}
		}

		private UITexture LockStrokeTexture
		{
			get
			{
				return lockStrokeTexture;
			}
			set
			{
				lockStrokeTexture = value;
				SetupLockAtoms();
			}
		}

		private Color LockStrokeTextureColor
		{
			get
			{
				return lockStrokeTextureColor;
			}
			set
			{
				lockStrokeTextureColor = value;
				SetupLockAtoms();
			}
		}

		/// <summary>
		/// Half the current transform height, applied to every corner so each bar reads as a pill.
		/// For example, a height of 20 gives a radius of 10 on all four corners.
		/// </summary>
		private float BarCornerRadiuses => UITransform.Height * 0.5f;

		/// <summary>
		/// Registers every mutator as an animatable item, including the four 0..1 values, which
		/// LoadStyles leaves out.
		/// </summary>
		void IUIAnimationTarget.CreateAnimationItems(IUIAnimationItemsCollection animationItemsCollection)
		{
			animationItemsCollection.Add<LinearGauge, float>(Mutators.MainValue);
			animationItemsCollection.Add<LinearGauge, float>(Mutators.NextValue);
			animationItemsCollection.Add<LinearGauge, float>(Mutators.TargetMinValue);
			animationItemsCollection.Add<LinearGauge, float>(Mutators.TargetMaxValue);
			animationItemsCollection.Add<LinearGauge, Color>(Mutators.BackgroundColor);
			animationItemsCollection.Add<LinearGauge, Color>(Mutators.MainBarColor);
			animationItemsCollection.Add<LinearGauge, UIGradient>(Mutators.MainBarGradient);
			animationItemsCollection.Add<LinearGauge, Color>(Mutators.NextBarColor);
			animationItemsCollection.Add<LinearGauge, UIGradient>(Mutators.NextBarGradient);
			animationItemsCollection.Add<LinearGauge, Color>(Mutators.HandleColor);
			animationItemsCollection.Add<LinearGauge, UIGradient>(Mutators.HandleGradient);
			animationItemsCollection.Add<LinearGauge, Color>(Mutators.GlowColor);
			animationItemsCollection.Add<LinearGauge, UIGradient>(Mutators.GlowGradient);
			animationItemsCollection.Add<LinearGauge, Vector2>(Mutators.LockWidthHeight);
			animationItemsCollection.Add<LinearGauge, float>(Mutators.LockYOffset);
			animationItemsCollection.Add<LinearGauge, UITexture>(Mutators.LockTexture);
			animationItemsCollection.Add<LinearGauge, Color>(Mutators.LockTextureColor);
			animationItemsCollection.Add<LinearGauge, UITexture>(Mutators.LockStrokeTexture);
			animationItemsCollection.Add<LinearGauge, Color>(Mutators.LockStrokeTextureColor);
		}

		/// <summary>
		/// Texture assets are requested before the first layout pass, so their coordinates are
		/// available when the atoms are first filled.
		/// </summary>
		protected override void Load()
		{
			base.Load();
			glowTexture.RequestAsset();
			lockTexture.RequestAsset();
			lockStrokeTexture.RequestAsset();
			ComputeRectsAndSetupAllAtoms();
		}

		/// <summary>
		/// The cached materials are dropped before base.Unload. SetupLockAtoms resolves the lock
		/// material again on the next layout pass.
		/// </summary>
		protected override void Unload()
		{
			glowTextureResolvedMaterial = null;
			lockTextureResolvedMaterial = null;
			base.Unload();
		}

		/// <summary>
		/// Editor edits write the serialized fields directly, bypassing the setters. So once the
		/// widget is loaded, this invalidates all five gradient buffers and reruns the layout to
		/// pick up the changes.
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();
			if (Loaded)
			{
				BackgroundGradient?.InvalidateBufferContent();
				MainBarGradient?.InvalidateBufferContent();
				NextBarGradient?.InvalidateBufferContent();
				HandleGradient?.InvalidateBufferContent();
				GlowGradient?.InvalidateBufferContent();
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Geometry is recomputed when global visibility changes, but only when loaded.
		/// </summary>
		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			if (Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Every rect depends on LocalRect and the pivot, so any resize or move of the local rect
		/// reruns the layout. This sealed override does not call the base method.
		/// </summary>
		protected sealed override void OnTransformLocalRectChanged()
		{
			if (Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Allocates eight atoms in total: four squircles (background, main bar, next bar, target),
		/// two circles (handle, glow) and two rects (lock fill, lock stroke). Each must be released
		/// with its matching container type in DeallocateAtoms.
		/// </summary>
		protected override void AllocateAtoms()
		{
			backgroundSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			mainBarSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			nextBarSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			targetSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			handleCircleId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			glowCircleId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			lockRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			lockStrokeRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
		}

		protected override void DeallocateAtoms()
		{
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref backgroundSquircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref mainBarSquircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref nextBarSquircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref targetSquircleId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref handleCircleId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref glowCircleId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref lockRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref lockStrokeRectId);
		}

		/// <summary>
		/// The primitives are drawn in this order: background, target, main bar, next bar, lock,
		/// and finally the glow with the handle over it. The hasTarget, hasNextValue and
		/// showLockIcon flags are read here every frame. This is why the HasNextValue and ShowLock
		/// setters do not need to rebuild any atoms.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			drawer.Squircle(ref backgroundSquircleId);
			if (hasTarget)
			{
				drawer.Squircle(ref targetSquircleId);
			}
			drawer.Squircle(ref mainBarSquircleId);
			if (hasNextValue)
			{
				drawer.Squircle(ref nextBarSquircleId);
			}
			if (showLockIcon)
			{
				// The stroke layer is submitted first so the fill rect is drawn over it. Both
				// draws pass the material resolved in SetupLockAtoms.
				drawer.Rect(ref lockStrokeRectId, lockStrokeTexture, lockTextureResolvedMaterial);
				drawer.Rect(ref lockRectId, lockTexture, lockTextureResolvedMaterial);
			}
			// Goes last so the glow and handle sit above the bars and the lock icon.
			RenderHandle(drawer, ref handleCircleId, ref glowCircleId);
		}

		/// <summary>
		/// Registers the style-settable items. The four value mutators are not listed here, so
		/// styles cannot set the gauge values, while animations can.
		/// </summary>
		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add<LinearGauge, Color>(Mutators.BackgroundColor);
			receiver.Add<LinearGauge, Color>(Mutators.MainBarColor);
			receiver.Add<LinearGauge>(Mutators.MainBarGradient);
			receiver.Add<LinearGauge, Color>(Mutators.NextBarColor);
			receiver.Add<LinearGauge>(Mutators.NextBarGradient);
			receiver.Add<LinearGauge, Color>(Mutators.HandleColor);
			receiver.Add<LinearGauge>(Mutators.HandleGradient);
			receiver.Add<LinearGauge, Color>(Mutators.GlowColor);
			receiver.Add<LinearGauge>(Mutators.GlowGradient);
			receiver.Add<LinearGauge, Vector2>(Mutators.LockWidthHeight);
			receiver.Add<LinearGauge, float>(Mutators.LockYOffset);
			receiver.Add<LinearGauge, UITexture>(Mutators.LockTexture);
			receiver.Add<LinearGauge, Color>(Mutators.LockTextureColor);
			receiver.Add<LinearGauge, UITexture>(Mutators.LockStrokeTexture);
			receiver.Add<LinearGauge, Color>(Mutators.LockStrokeTextureColor);
		}

		/// <summary>
		/// A textured glow is drawn only when glowTexture is defined. Either way the handle is
		/// drawn afterwards, so it covers the glow's centre.
		/// </summary>
		private void RenderHandle(UIPrimitiveDrawer drawer, ref UIAtomId handleId, ref UIAtomId glowId)
		{
			if (glowTexture.IsDefined)
			{
				drawer.Circle(ref glowId, glowTexture, glowTextureResolvedMaterial);
			}
			else
			{
				drawer.Circle(ref glowId);
			}
			drawer.Circle(ref handleId);
		}

		/// <summary>
		/// A single layout pass: it fills every cached rect from LocalRect and the current values,
		/// and then pushes data for all eight atoms.
		/// </summary>
		private void ComputeRectsAndSetupAllAtoms()
		{
			Rect localRect = UITransform.LocalRect;
			backgroundSquircleRect = localRect;
			// Clamps again because the serialized fields can be written without passing through
			// the clamping setters.
			float clampedMainValue = global::UnityEngine.Mathf.Clamp01(mainValue);
			float clampedNextValue = global::UnityEngine.Mathf.Clamp01(nextValue);
			ComputeHandleRect(clampedMainValue, ref handleCircleRect);
			glowCircleRect = handleCircleRect;
			// Expands the glow by glowSize on each side, keeping it centred on the handle. For
			// example, a 20×20 handle with glowSize 8 gives a 36×36 glow.
			glowCircleRect.xMin -= glowSize;
			glowCircleRect.xMax += glowSize;
			glowCircleRect.yMin -= glowSize;
			glowCircleRect.yMax += glowSize;
			ComputeTargetRect(ref targetSquircleRect);
			// The main bar starts at the track's left edge and ends at the handle's right edge, so
			// the handle's circle covers the bar's rounded end.
			mainBarSquircleRect = localRect;
			mainBarSquircleRect.xMax = handleCircleRect.xMax;
			// Equal values give no next bar. The next bar always starts at the handle and extends
			// in the direction of nextValue.
			if (nextValue >= 0f && !global::UnityEngine.Mathf.Approximately(clampedMainValue, clampedNextValue))
			{
				float valueDelta = clampedNextValue - clampedMainValue;
				nextBarSquircleRect = localRect;
				// Converts a 0..1 value into the same pivot-relative x space that
				// ComputeHandleRect uses.
				float pivotOffset = localRect.width * UITransform.Pivot.x;
				// Example: width 200, height 20, pivot 0.5, main 0.5, next 0.8. The handle spans
				// -10..10, and next maps to 160-100=60, so the bar spans -10..60. Max keeps the
				// bar at least as wide as the handle when next is just above main.
				if (valueDelta > 0f)
				{
					nextBarSquircleRect.xMin = handleCircleRect.xMin;
					nextBarSquircleRect.xMax = global::UnityEngine.Mathf.Max(handleCircleRect.xMax, clampedNextValue * localRect.width - pivotOffset);
				}
				else
				{
					// Example with next 0.2: the next value maps to 40-100=-60, and Min gives a
					// bar from -60 to the handle's right edge at 10.
					nextBarSquircleRect.xMax = handleCircleRect.xMax;
					nextBarSquircleRect.xMin = global::UnityEngine.Mathf.Min(handleCircleRect.xMin, clampedNextValue * localRect.width - pivotOffset);
				}
			}
			else
			{
				// A zero rect, so the atom draws nothing visible even when hasNextValue is true.
				nextBarSquircleRect = global::UnityEngine.Rect.zero;
			}
			// The lock is centred on the handle's centre and then shifted vertically by
			// lockIconYOffset. All four edges are reassigned below, so the position passed to the
			// constructor is only a starting value.
			Vector2 halfLockSize = lockWidthHeight * 0.5f;
			lockRectRect = new Rect(localRect.position, lockWidthHeight);
			// Example: handle -10..10 with a 24-wide lock gives xMin = -10 + 10 - 12 = -12 and
			// xMax = 12.
			lockRectRect.xMin = handleCircleRect.xMin + handleCircleRect.width * 0.5f - halfLockSize.x;
			lockRectRect.xMax = lockRectRect.xMin + lockWidthHeight.x;
			lockRectRect.yMin = handleCircleRect.yMin + handleCircleRect.height * 0.5f - halfLockSize.y + lockIconYOffset;
			lockRectRect.yMax = lockRectRect.yMin + lockWidthHeight.y;
			SetupAllAtoms();
		}

		/// <summary>
		/// Builds the target range from a handle rect at each end, so the range covers both end
		/// handles entirely. Example: width 200, height 20, pivot 0.5, targets 0.2 and 0.6 give a
		/// lower handle at -64 and an upper handle ending at 28, so the rect spans -64..28.
		/// </summary>
		private void ComputeTargetRect(ref Rect result)
		{
			Rect lowerHandleRect = Rect.zero;
			Rect upperHandleRect = Rect.zero;
			var lowerValue = global::UnityEngine.Mathf.Min(targetMaxValue, targetMinValue);
			var upperValue = global::UnityEngine.Mathf.Max(targetMaxValue, targetMinValue);
			ComputeHandleRect(global::UnityEngine.Mathf.Clamp01(lowerValue), ref lowerHandleRect);
			ComputeHandleRect(global::UnityEngine.Mathf.Clamp01(upperValue), ref upperHandleRect);
			result = lowerHandleRect;
			result.xMax = upperHandleRect.xMax;
		}

		/// <summary>
		/// Places a square handle whose side equals the track height. Its x position is measured
		/// from -width*Pivot.x, and its y position and height come from LocalRect.
		/// </summary>
		private void ComputeHandleRect(float value, ref Rect rect)
		{
			Rect localRect = UITransform.LocalRect;
			float pivotOffset = localRect.width * UITransform.Pivot.x;
			rect = new Rect(localRect.position, new Vector2(localRect.height, localRect.height));
			// Travel is width minus handle size, so the handle stays inside the track. Example:
			// width 200, height 20, pivot 0.5. Value 0 gives x=-100 (span -100..-80), value 0.5
			// gives x=-10, and value 1 gives x=80 (span 80..100).
			rect.x = value * localRect.width - value * rect.width - pivotOffset;
		}

		/// <summary>
		/// Re-sends every atom from the cached rects. It must run after the rects have been
		/// computed.
		/// </summary>
		private void SetupAllAtoms()
		{
			SetupBackgroundAtom();
			SetupMainBarAtom();
			SetupNextBarAtom();
			SetupHandleAtom();
			SetupGlowAtom();
			SetupTargetAtom();
			SetupLockAtoms();
		}

		private void SetupBackgroundAtom()
		{
			float barCornerRadiuses = BarCornerRadiuses;
			// Every atom is tied to the widget's matrix atom through TransformId, so the rect
			// positions stay in local space.
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = backgroundColor,
				CornerRadiuses = new Vector4(barCornerRadiuses, barCornerRadiuses, barCornerRadiuses, barCornerRadiuses),
				GradientId = (BackgroundGradient?.GetAtomId().Index ?? (-1)),
				MaterialPropertyOverridesId = -1,
				Position = backgroundSquircleRect,
				StrokeWidth = -1f,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref backgroundSquircleId, ref data);
		}

		private void SetupMainBarAtom()
		{
			float barCornerRadiuses = BarCornerRadiuses;
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = mainBarColor,
				CornerRadiuses = new Vector4(barCornerRadiuses, barCornerRadiuses, barCornerRadiuses, barCornerRadiuses),
				GradientId = (MainBarGradient?.GetAtomId().Index ?? (-1)),
				MaterialPropertyOverridesId = -1,
				Position = mainBarSquircleRect,
				StrokeWidth = -1f,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref mainBarSquircleId, ref data);
		}

		private void SetupNextBarAtom()
		{
			float barCornerRadiuses = BarCornerRadiuses;
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = nextBarColor,
				CornerRadiuses = new Vector4(barCornerRadiuses, barCornerRadiuses, barCornerRadiuses, barCornerRadiuses),
				GradientId = (NextBarGradient?.GetAtomId().Index ?? (-1)),
				MaterialPropertyOverridesId = -1,
				Position = nextBarSquircleRect,
				StrokeWidth = -1f,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref nextBarSquircleId, ref data);
		}

		private void SetupHandleAtom()
		{
			// The handle is a circle, so it takes no corner radii. It is filled with the plain
			// white texture coordinates, tinted by handleColor or by the gradient.
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = handleColor,
				GradientId = (HandleGradient?.GetAtomId().Index ?? (-1)),
				MaterialPropertyOverridesId = -1,
				Position = handleCircleRect,
				StrokeWidth = -1f,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref handleCircleId, ref data);
		}

		private void SetupGlowAtom()
		{
			// The only circle that samples a configurable texture. Its Texcoords come from
			// glowTexture.
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = glowColor,
				GradientId = (GlowGradient?.GetAtomId().Index ?? (-1)),
				MaterialPropertyOverridesId = -1,
				Position = glowCircleRect,
				StrokeWidth = -1f,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = glowTexture.Coordinates
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref glowCircleId, ref data);
		}

		/// <summary>
		/// GradientId is always -1, so the target range is coloured only by targetColor.
		/// </summary>
		private void SetupTargetAtom()
		{
			float barCornerRadiuses = BarCornerRadiuses;
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = targetColor,
				CornerRadiuses = new Vector4(barCornerRadiuses, barCornerRadiuses, barCornerRadiuses, barCornerRadiuses),
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = targetSquircleRect,
				StrokeWidth = -1f,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref targetSquircleId, ref data);
		}

		/// <summary>
		/// Requests both lock textures on every call before reading their Coordinates. It also
		/// re-resolves the Rect alpha-blend material from lockTextureMaterial, because Unload
		/// clears it.
		/// </summary>
		private void SetupLockAtoms()
		{
			lockTexture.RequestAsset();
			lockStrokeTexture.RequestAsset();
			lockTextureResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Alpha, lockTextureMaterial.Id);
			UIPrimitiveRectData data = new UIPrimitiveRectData
			{
				Color = lockTextureColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = lockRectRect,
				StrokeWidth = -1f,
				Texcoords = lockTexture.Coordinates,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0u,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref lockRectId, ref data);
			// The same data struct is reused for the stroke layer. Only the color and texture
			// coordinates differ, and the position stays lockRectRect.
			data = new UIPrimitiveRectData
			{
				Color = lockStrokeTextureColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = lockRectRect,
				StrokeWidth = -1f,
				Texcoords = lockStrokeTexture.Coordinates,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0u,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref lockStrokeRectId, ref data);
		}

		/// <summary>
		/// Each entry pairs a style identifier with a getter and a setter. Getters mostly read
		/// fields directly, while setters always go through the properties so that clamping and the
		/// atom refresh still happen.
		/// </summary>
		internal static class Mutators
		{
			internal static readonly MutatorSet<LinearGauge, float> MainValue = new MutatorSet<LinearGauge, float>(StyleItemIdentifiers.MainValue, t => t.MainValue, (t, x) => t.MainValue = x);

			internal static readonly MutatorSet<LinearGauge, float> NextValue = new MutatorSet<LinearGauge, float>(StyleItemIdentifiers.NextValue, t => t.NextValue, (t, x) => t.NextValue = x);

			/// <summary>
			/// Reads the raw field, which the setter keeps clamped to 0..1.
			/// </summary>
			internal static readonly MutatorSet<LinearGauge, float> TargetMinValue = new MutatorSet<LinearGauge, float>(StyleItemIdentifiers.TargetMinValue, t => t.targetMinValue, (t, x) => t.TargetMinValue = x);

			internal static readonly MutatorSet<LinearGauge, float> TargetMaxValue = new MutatorSet<LinearGauge, float>(StyleItemIdentifiers.TargetMaxValue, t => t.targetMaxValue, (t, x) => t.TargetMaxValue = x);

			internal static readonly MutatorSet<LinearGauge, Color> BackgroundColor = new MutatorSet<LinearGauge, Color>(StyleItemIdentifiers.BackgroundColor, t => t.backgroundColor, (t, x) => t.BackgroundColor = x);

			internal static readonly MutatorSet<LinearGauge, Color> MainBarColor = new MutatorSet<LinearGauge, Color>(StyleItemIdentifiers.MainBarColor, t => t.mainBarColor, (t, x) => t.MainBarColor = x);

			internal static readonly MutatorSet<LinearGauge, UIGradient> MainBarGradient = new MutatorSet<LinearGauge, UIGradient>(StyleItemIdentifiers.MainBarGradient, t => t.MainBarGradient, (t, x) => t.MainBarGradient = x);

			internal static readonly MutatorSet<LinearGauge, Color> NextBarColor = new MutatorSet<LinearGauge, Color>(StyleItemIdentifiers.NextBarColor, t => t.nextBarColor, (t, x) => t.NextBarColor = x);

			internal static readonly MutatorSet<LinearGauge, UIGradient> NextBarGradient = new MutatorSet<LinearGauge, UIGradient>(StyleItemIdentifiers.NextBarGradient, t => t.NextBarGradient, (t, x) => t.NextBarGradient = x);

			internal static readonly MutatorSet<LinearGauge, Color> HandleColor = new MutatorSet<LinearGauge, Color>(StyleItemIdentifiers.HandleColor, t => t.handleColor, (t, x) => t.HandleColor = x);

			internal static readonly MutatorSet<LinearGauge, UIGradient> HandleGradient = new MutatorSet<LinearGauge, UIGradient>(StyleItemIdentifiers.HandleGradient, t => t.HandleGradient, (t, x) => t.HandleGradient = x);

			internal static readonly MutatorSet<LinearGauge, Color> GlowColor = new MutatorSet<LinearGauge, Color>(StyleItemIdentifiers.GlowColor, t => t.glowColor, (t, x) => t.GlowColor = x);

			internal static readonly MutatorSet<LinearGauge, UIGradient> GlowGradient = new MutatorSet<LinearGauge, UIGradient>(StyleItemIdentifiers.GlowGradient, t => t.GlowGradient, (t, x) => t.GlowGradient = x);

			internal static readonly MutatorSet<LinearGauge, Vector2> LockWidthHeight = new MutatorSet<LinearGauge, Vector2>(StyleItemIdentifiers.LockWidthHeight, t => t.lockWidthHeight, (t, x) => t.LockWidthHeight = x);

			internal static readonly MutatorSet<LinearGauge, float> LockYOffset = new MutatorSet<LinearGauge, float>(StyleItemIdentifiers.LockYOffset, t => t.lockIconYOffset, (t, x) => t.LockIconYOffset = x);

			internal static readonly MutatorSet<LinearGauge, UITexture> LockTexture = new MutatorSet<LinearGauge, UITexture>(StyleItemIdentifiers.LockTexture, t => t.LockTexture, (t, x) => t.LockTexture = x);

			internal static readonly MutatorSet<LinearGauge, Color> LockTextureColor = new MutatorSet<LinearGauge, Color>(StyleItemIdentifiers.LockTextureColor, t => t.lockTextureColor, (t, x) => t.LockTextureColor = x);

			internal static readonly MutatorSet<LinearGauge, UITexture> LockStrokeTexture = new MutatorSet<LinearGauge, UITexture>(StyleItemIdentifiers.LockStrokeTexture, t => t.LockStrokeTexture, (t, x) => t.LockStrokeTexture = x);

			internal static readonly MutatorSet<LinearGauge, Color> LockStrokeTextureColor = new MutatorSet<LinearGauge, Color>(StyleItemIdentifiers.LockStrokeTextureColor, t => t.lockStrokeTextureColor, (t, x) => t.LockStrokeTextureColor = x);
		}
	}
}
