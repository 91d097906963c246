/*
 * Forwards every BaseInput query unchanged to UnityEngine.Input, giving the event system the live
 * mouse and touch state. It overrides the same members as NullBaseInput.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZALRETIA.Ggp.Inputs
{
	public class UnityBaseInput : BaseInput
	{
		public override bool mousePresent => UnityEngine.Input.mousePresent;

		/// <summary>
		/// Input.mousePosition is a Vector3, and the cast drops its z component.
		/// </summary>
		public override Vector2 mousePosition => (Vector2)UnityEngine.Input.mousePosition;

		public override Vector2 mouseScrollDelta => UnityEngine.Input.mouseScrollDelta;

		public override bool touchSupported => UnityEngine.Input.touchSupported;

		public override int touchCount => UnityEngine.Input.touchCount;

		public override bool GetMouseButtonDown(int button)
		{
			return UnityEngine.Input.GetMouseButtonDown(button);
		}

		public override bool GetMouseButtonUp(int button)
		{
			return UnityEngine.Input.GetMouseButtonUp(button);
		}

		public override bool GetMouseButton(int button)
		{
			return UnityEngine.Input.GetMouseButton(button);
		}

		public override Touch GetTouch(int index)
		{
			// The index is passed through unchecked, so it must be below touchCount.
			return UnityEngine.Input.GetTouch(index);
		}
	}
}
