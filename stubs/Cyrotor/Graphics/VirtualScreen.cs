// Stand-in for the graphics layer's virtual screen: holds the magnifying factor and viewport translation; renders nothing.
using UnityEngine;

namespace Cyrotor.Graphics
{
	public static class VirtualScreen
	{
		public static float MagnifyingFactor { get; private set; } = 1f;

		public static Vector2 ViewportTranslation { get; private set; }

		public static void SetMagnifyingFactor(float magnifyingFactor, Vector2 viewportTranslation, bool notify = false)
		{
			VirtualScreen.MagnifyingFactor = magnifyingFactor;
			VirtualScreen.ViewportTranslation = viewportTranslation;
		}
	}
}
