/*
 * An event-system input source that reports no mouse, no buttons and no touches, so anything
 * reading through it sees no pointer input at all.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZALRETIA.Ggp.Inputs {
	public class NullBaseInput : BaseInput
	{
		private static readonly Touch DefaultTouch = new Touch();

		public override bool mousePresent => false;

		public override Vector2 mousePosition => Vector2.zero;

		public override Vector2 mouseScrollDelta => Vector2.zero;

		public override bool touchSupported => false;

		public override int touchCount => 0;

		public override bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public override bool GetMouseButtonUp(int button)
		{
			return false;
		}

		public override bool GetMouseButton(int button)
		{
			return false;
		}

		/// <summary>
		/// The index is ignored and one shared default Touch is returned, even though touchCount is
		/// 0.
		/// </summary>
		public override Touch GetTouch(int index)
		{
			return DefaultTouch;
		}
	}
}
