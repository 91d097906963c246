/*
 * Per-pin cache entry: the data and pin slots it maps to, why it cannot be displayed, which
 * recomputations are pending, and the last world and screen positions it was placed at.
 */
using Cyrotor.Graphics.Views;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public struct PinCache
	{
		/// <summary>
		/// Template entry with both indexes at -1, meaning no data or pin slot; IsAllocated keeps
		/// its default of false.
		/// </summary>
		public static readonly PinCache Clear = new PinCache { DataIndex = -1, PinIndex = -1, DisplayFailure = DisplayFailures.None, Dirty = DirtyFlags.None, LastWorldPosition = Vector3.zero, LastScreenPosition = Vector2.zero };

		public bool IsAllocated;
		public int DataIndex;
		public int PinIndex;

		[Flags]
		public enum DisplayFailures
		{
			None = 0,
			IrrelevantData = 1 << 0,
			OffscreenPosition = 1 << 1
		}

		public DisplayFailures DisplayFailure;

		[Flags]
		public enum DirtyFlags
		{
			None = 0,
			Data = 1 << 0,
			WorldPositions = 1 << 1,
			ScreenPosition = 1 << 2,
			PinPosition = 1 << 3,

			UpdatePass = Data,
			/// <summary>
			/// The bitwise complement of UpdatePass, so it holds every flag except Data, including
			/// bits no member names.
			/// </summary>
			PreRenderPass = ~UpdatePass
		}

		public DirtyFlags Dirty;

		public Vector3 LastWorldPosition;
		public Vector2 LastScreenPosition;
	}
}
