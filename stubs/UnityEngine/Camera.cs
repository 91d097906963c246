// Stand-in for the engine's Camera.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private readonly Dictionary<CameraEvent, List<CommandBuffer>> commandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
		private Matrix4x4? customProjection;
		private float? customAspect;

		public delegate void CameraCallback(Camera cam);

		public static CameraCallback onPreCull;
		public static CameraCallback onPreRender;
		public static CameraCallback onPostRender;

		public static Camera main
		{
			get
			{
				foreach (Camera camera in Engine.FindObjectsOfType<Camera>(false))
				{
					if (camera.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Always null in this stub, whereas Unity returns the camera that is rendering while
		/// rendering is in progress.
		/// </summary>
		public static Camera current => null;
		public static Camera[] allCameras => Engine.FindObjectsOfType<Camera>(false);
		public static int allCamerasCount => allCameras.Length;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public int targetDisplay { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public DepthTextureMode depthTextureMode { get; set; }
		public bool allowHDR { get; set; } = true;
		public bool allowMSAA { get; set; } = true;
		public bool allowDynamicResolution { get; set; }
		public bool useOcclusionCulling { get; set; } = true;
		public bool useJitteredProjectionMatrixForTransparentRendering { get; set; } = true;
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public CameraType cameraType { get; set; } = CameraType.Game;
		public float[] layerCullDistances { get; set; } = new float[32];
		public bool layerCullSpherical { get; set; }
		public OpaqueSortMode opaqueSortMode { get; set; }
		public TransparencySortMode transparencySortMode { get; set; }
		public ulong overrideSceneCullingMask { get; set; }
		public int commandBufferCount => this.CountCommandBuffers();
		public int pixelWidth => (int)this.pixelRect.width;
		public int pixelHeight => (int)this.pixelRect.height;
		/// <summary>
		/// These equal pixelWidth and pixelHeight here, whereas Unity scales them by the dynamic
		/// resolution factor.
		/// </summary>
		public int scaledPixelWidth => this.pixelWidth;
		public int scaledPixelHeight => this.pixelHeight;
		public Matrix4x4 nonJitteredProjectionMatrix { get => this.projectionMatrix; set => this.projectionMatrix = value; }
		/// <summary>
		/// Built from this frame's matrices, whereas Unity gives the previous frame's
		/// view-projection matrix.
		/// </summary>
		public Matrix4x4 previousViewProjectionMatrix => this.projectionMatrix * this.worldToCameraMatrix;
		/// <summary>
		/// Always zero here, whereas Unity reports the camera's velocity.
		/// </summary>
		public Vector3 velocity => Vector3.zero;

		public Rect pixelRect
		{
			get
			{
				float w = this.targetTexture != null ? this.targetTexture.width : Screen.width;
				float h = this.targetTexture != null ? this.targetTexture.height : Screen.height;
				Rect r = this.rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
			set
			{
				float w = this.targetTexture != null ? this.targetTexture.width : Screen.width;
				float h = this.targetTexture != null ? this.targetTexture.height : Screen.height;
				this.rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public float aspect
		{
			get
			{
				if (this.customAspect.HasValue)
				{
					return this.customAspect.Value;
				}
				Rect r = this.pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set => this.customAspect = value;
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (this.customProjection.HasValue)
				{
					return this.customProjection.Value;
				}
				if (this.orthographic)
				{
					float halfHeight = this.orthographicSize;
					float halfWidth = halfHeight * this.aspect;
					return Matrix4x4.Ortho(-halfWidth, halfWidth, -halfHeight, halfHeight, this.nearClipPlane, this.farClipPlane);
				}
				return Matrix4x4.Perspective(this.fieldOfView, this.aspect, this.nearClipPlane, this.farClipPlane);
			}
			set => this.customProjection = value;
		}

		public Matrix4x4 worldToCameraMatrix
		{
			get => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * this.transform.worldToLocalMatrix;
			// The setter ignores its value, so the matrix always follows the transform and
			// ResetWorldToCameraMatrix has nothing to undo. Unity keeps a set matrix until
			// ResetWorldToCameraMatrix is called.
			set
			{
			}
		}

		public Matrix4x4 cameraToWorldMatrix => this.worldToCameraMatrix.inverse;

		public void ResetProjectionMatrix()
		{
			this.customProjection = null;
		}

		public void ResetAspect()
		{
			this.customAspect = null;
		}

		public void ResetWorldToCameraMatrix()
		{
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector4 clip = this.projectionMatrix * this.worldToCameraMatrix.MultiplyPoint3x4(position).ToPoint();
			Vector3 cameraSpace = this.worldToCameraMatrix.MultiplyPoint3x4(position);
			if (clip.w == 0f)
			{
				return new Vector3(0.5f, 0.5f, -cameraSpace.z);
			}
			return new Vector3((clip.x / clip.w + 1f) * 0.5f, (clip.y / clip.w + 1f) * 0.5f, -cameraSpace.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 viewport = this.WorldToViewportPoint(position);
			return this.ViewportToScreenPoint(viewport);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = this.pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = this.pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverse = (this.projectionMatrix * this.worldToCameraMatrix).inverse;
			Vector3 ndc = new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, 0.95f);
			Vector3 far = inverse.MultiplyPoint(ndc);
			Vector3 origin = this.orthographic ? inverse.MultiplyPoint(new Vector3(ndc.x, ndc.y, -1f)) : this.transform.position;
			Vector3 direction = (far - origin).normalized;
			float along = Vector3.Dot(direction, this.transform.forward);
			if (this.orthographic)
			{
				Vector3 nearPoint = inverse.MultiplyPoint(new Vector3(ndc.x, ndc.y, -1f));
				return nearPoint + this.transform.forward * (position.z - this.nearClipPlane);
			}
			return along != 0f ? origin + direction * (position.z / along) : origin;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return this.ViewportToWorldPoint(this.ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 nearPoint = this.ViewportToWorldPoint(new Vector3(position.x, position.y, this.nearClipPlane));
			Vector3 farPoint = this.ViewportToWorldPoint(new Vector3(position.x, position.y, this.farClipPlane));
			return new Ray(nearPoint, farPoint - nearPoint);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return this.ViewportPointToRay(this.ScreenToViewportPoint(position));
		}

		/// <summary>
		/// A null or short array returns silently, and the eye argument is unused. Unity throws
		/// when the array is null or has fewer than four elements.
		/// </summary>
		public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
		{
			if (outCorners == null || outCorners.Length < 4)
			{
				return;
			}
			float halfHeight = this.orthographic ? this.orthographicSize : z * Mathf.Tan(this.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfWidth = halfHeight * this.aspect;
			float x0 = Mathf.Lerp(-halfWidth, halfWidth, viewport.xMin);
			float x1 = Mathf.Lerp(-halfWidth, halfWidth, viewport.xMax);
			float y0 = Mathf.Lerp(-halfHeight, halfHeight, viewport.yMin);
			float y1 = Mathf.Lerp(-halfHeight, halfHeight, viewport.yMax);
			outCorners[0] = new Vector3(x0, y0, z);
			outCorners[1] = new Vector3(x0, y1, z);
			outCorners[2] = new Vector3(x1, y1, z);
			outCorners[3] = new Vector3(x1, y0, z);
		}

		/// <summary>
		/// Only the culling mask is filled and the result is always true, whereas Unity fills the
		/// whole parameter set and can return false.
		/// </summary>
		public bool TryGetCullingParameters(out ScriptableCullingParameters cullingParameters)
		{
			cullingParameters = new ScriptableCullingParameters { cullingMask = this.cullingMask };
			return true;
		}

		public bool TryGetCullingParameters(bool stereoAware, out ScriptableCullingParameters cullingParameters)
		{
			return this.TryGetCullingParameters(out cullingParameters);
		}

		/// <summary>
		/// Draws nothing, whereas Unity renders the camera immediately.
		/// </summary>
		public void Render()
		{
		}

		/// <summary>
		/// Copies only these fields, whereas Unity copies all camera settings and also matches the
		/// other camera's transform.
		/// </summary>
		public void CopyFrom(Camera other)
		{
			this.fieldOfView = other.fieldOfView;
			this.nearClipPlane = other.nearClipPlane;
			this.farClipPlane = other.farClipPlane;
			this.orthographic = other.orthographic;
			this.orthographicSize = other.orthographicSize;
			this.depth = other.depth;
			this.cullingMask = other.cullingMask;
			this.clearFlags = other.clearFlags;
			this.backgroundColor = other.backgroundColor;
			this.rect = other.rect;
			this.targetTexture = other.targetTexture;
		}

		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (!this.commandBuffers.TryGetValue(evt, out List<CommandBuffer> list))
			{
				list = new List<CommandBuffer>();
				this.commandBuffers[evt] = list;
			}
			list.Add(buffer);
		}

		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (this.commandBuffers.TryGetValue(evt, out List<CommandBuffer> list))
			{
				list.Remove(buffer);
			}
		}

		public void RemoveCommandBuffers(CameraEvent evt)
		{
			this.commandBuffers.Remove(evt);
		}

		public void RemoveAllCommandBuffers()
		{
			this.commandBuffers.Clear();
		}

		public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
		{
			return this.commandBuffers.TryGetValue(evt, out List<CommandBuffer> list) ? list.ToArray() : new CommandBuffer[0];
		}

		private int CountCommandBuffers()
		{
			int count = 0;
			foreach (List<CommandBuffer> list in this.commandBuffers.Values)
			{
				count += list.Count;
			}
			return count;
		}

		public enum MonoOrStereoscopicEye
		{
			Left = 0,
			Right = 1,
			Mono = 2
		}
	}

	internal static class CameraMath
	{
		internal static Vector4 ToPoint(this Vector3 v)
		{
			return new Vector4(v.x, v.y, v.z, 1f);
		}
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	[System.Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2,
		MotionVectors = 4
	}

	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		VertexLit = 0,
		Forward = 1,
		DeferredLighting = 2,
		DeferredShading = 3
	}

	[System.Flags]
	public enum CameraType
	{
		Game = 1,
		SceneView = 2,
		Preview = 4,
		VR = 8,
		Reflection = 16
	}

	public enum OpaqueSortMode
	{
		Default = 0,
		FrontToBack = 1,
		NoDistanceSort = 2
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2,
		CustomAxis = 3
	}
}
