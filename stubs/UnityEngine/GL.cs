// Stand-in for the engine's GL and Graphics: drawing is inert.
namespace UnityEngine
{
	public sealed class GL
	{
		public const int TRIANGLES = 4;
		public const int TRIANGLE_STRIP = 5;
		public const int QUADS = 7;
		public const int LINES = 1;
		public const int LINE_STRIP = 2;

		public static bool sRGBWrite { get; set; }
		public static bool invertCulling { get; set; }
		public static bool wireframe { get; set; }
		public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void LoadIdentity()
		{
		}

		public static void LoadOrtho()
		{
		}

		public static void LoadPixelMatrix()
		{
		}

		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
		}

		public static void LoadProjectionMatrix(Matrix4x4 mat)
		{
		}

		public static void MultMatrix(Matrix4x4 m)
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Vertex(Vector3 v)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}

		public static void Color(Color c)
		{
		}

		public static void TexCoord(Vector3 v)
		{
		}

		public static void TexCoord2(float x, float y)
		{
		}

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
		}

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
		{
		}

		public static void Viewport(Rect pixelRect)
		{
		}

		public static void Flush()
		{
		}

		public static void IssuePluginEvent(System.IntPtr callback, int eventID)
		{
		}
	}

	public class Graphics
	{
		public static RenderBuffer activeColorBuffer => default(RenderBuffer);
		public static RenderBuffer activeDepthBuffer => default(RenderBuffer);

		public static void DrawTexture(Rect screenRect, Texture texture)
		{
		}

		public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
		{
		}

		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder)
		{
		}

		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color)
		{
		}

		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat)
		{
		}

		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
		}

		public static void Blit(Texture source, Material mat)
		{
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
		}

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer)
		{
		}

		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
		{
		}

		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex)
		{
		}

		public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices)
		{
		}

		public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count)
		{
		}

		public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties)
		{
		}

		public static void DrawProcedural(Material material, Bounds bounds, MeshTopology topology, int vertexCount)
		{
		}

		public static void DrawProcedural(Material material, Bounds bounds, MeshTopology topology, int vertexCount, int instanceCount)
		{
		}

		public static void ExecuteCommandBuffer(Rendering.CommandBuffer buffer)
		{
		}

		public static void SetRenderTarget(RenderTexture rt)
		{
		}

		public static void CopyTexture(Texture src, Texture dst)
		{
		}
	}

	public struct RenderBuffer
	{
	}
}
