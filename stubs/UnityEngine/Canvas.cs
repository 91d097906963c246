// Stand-in for the engine's Canvas, CanvasGroup, RenderMode and AdditionalCanvasShaderChannels.
using System;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public static event Action willRenderCanvases;

		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public bool pixelPerfect { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public float referencePixelsPerUnit { get; set; } = 100f;
		public int targetDisplay { get; set; }
		public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
		public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);
		public bool isRootCanvas => this.transform.parent == null || this.transform.parent.GetComponentInParent<Canvas>() == null;
		/// <summary>
		/// Mirrors sortingOrder in this stub, whereas Unity reports the order in which the canvas
		/// is emitted for rendering.
		/// </summary>
		public int renderOrder => this.sortingOrder;

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				Transform current = this.transform.parent;
				while (current != null)
				{
					Canvas canvas = current.GetComponent<Canvas>();
					if (canvas != null)
					{
						root = canvas;
					}
					current = current.parent;
				}
				return root;
			}
		}

		public static void ForceUpdateCanvases()
		{
			willRenderCanvases?.Invoke();
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[Flags]
	public enum AdditionalCanvasShaderChannels
	{
		None = 0,
		TexCoord1 = 1,
		TexCoord2 = 2,
		TexCoord3 = 4,
		Normal = 8,
		Tangent = 16
	}
}
