// Stand-in for the engine's CommandBuffer.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public class CommandBuffer : IDisposable
	{
		private readonly List<string> commands = new List<string>();

		public string name { get; set; } = string.Empty;
		/// <summary>
		/// Counts recorded calls, not bytes as Unity's sizeInBytes does: after BeginSample and then
		/// Blit it is 2.
		/// </summary>
		public int sizeInBytes => this.commands.Count;
		/// <summary>
		/// Unity's CommandBuffer has no such property; it exposes the recorded labels so callers
		/// can check which commands were issued and in what order.
		/// </summary>
		public IReadOnlyList<string> Commands => this.commands;

		/// <summary>
		/// Every command method records only a label, plus the name or keyword for samples and
		/// keywords, and drops all other arguments, so nothing is drawn; SetGlobal calls never
		/// reach Shader's globals either, since ExecuteCommandBuffer does nothing here, unlike
		/// Unity.
		/// </summary>
		private void Add(string command)
		{
			this.commands.Add(command);
		}

		public void Clear() => this.commands.Clear();
		public void Release() => this.commands.Clear();
		public void Dispose() => this.Release();
		public void BeginSample(string name) => this.Add("BeginSample " + name);
		public void EndSample(string name) => this.Add("EndSample " + name);
		public void SetRenderTarget(RenderTargetIdentifier rt) => this.Add("SetRenderTarget");
		public void SetRenderTarget(RenderTargetIdentifier color, RenderTargetIdentifier depth) => this.Add("SetRenderTarget");
		public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) => this.Add("ClearRenderTarget");
		public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth) => this.Add("ClearRenderTarget");
		public void GetTemporaryRT(int nameID, int width, int height) => this.Add("GetTemporaryRT");
		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer) => this.Add("GetTemporaryRT");
		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) => this.Add("GetTemporaryRT");
		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format) => this.Add("GetTemporaryRT");
		public void ReleaseTemporaryRT(int nameID) => this.Add("ReleaseTemporaryRT");
		public void Blit(Texture source, RenderTargetIdentifier dest) => this.Add("Blit");
		public void Blit(Texture source, RenderTargetIdentifier dest, Material mat) => this.Add("Blit");
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => this.Add("Blit");
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) => this.Add("Blit");
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass) => this.Add("Blit");
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) => this.Add("DrawMesh");
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex) => this.Add("DrawMesh");
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass) => this.Add("DrawMesh");
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass, MaterialPropertyBlock properties) => this.Add("DrawMesh");
		public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices) => this.Add("DrawMeshInstanced");
		public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices, int count) => this.Add("DrawMeshInstanced");
		public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties) => this.Add("DrawMeshInstanced");
		public void DrawRenderer(Renderer renderer, Material material) => this.Add("DrawRenderer");
		public void DrawRenderer(Renderer renderer, Material material, int submeshIndex) => this.Add("DrawRenderer");
		public void DrawRenderer(Renderer renderer, Material material, int submeshIndex, int shaderPass) => this.Add("DrawRenderer");
		public void DrawProcedural(Matrix4x4 matrix, Material material, int shaderPass, MeshTopology topology, int vertexCount) => this.Add("DrawProcedural");
		public void DrawProcedural(Matrix4x4 matrix, Material material, int shaderPass, MeshTopology topology, int vertexCount, int instanceCount) => this.Add("DrawProcedural");
		public void DrawProcedural(Matrix4x4 matrix, Material material, int shaderPass, MeshTopology topology, int vertexCount, int instanceCount, MaterialPropertyBlock properties) => this.Add("DrawProcedural");
		public void DrawProceduralIndirect(Matrix4x4 matrix, Material material, int shaderPass, MeshTopology topology, ComputeBuffer bufferWithArgs) => this.Add("DrawProceduralIndirect");
		public void SetGlobalFloat(int nameID, float value) => this.Add("SetGlobalFloat");
		public void SetGlobalFloat(string name, float value) => this.Add("SetGlobalFloat");
		public void SetGlobalInt(int nameID, int value) => this.Add("SetGlobalInt");
		public void SetGlobalVector(int nameID, Vector4 value) => this.Add("SetGlobalVector");
		public void SetGlobalVector(string name, Vector4 value) => this.Add("SetGlobalVector");
		public void SetGlobalColor(int nameID, Color value) => this.Add("SetGlobalColor");
		public void SetGlobalMatrix(int nameID, Matrix4x4 value) => this.Add("SetGlobalMatrix");
		public void SetGlobalMatrix(string name, Matrix4x4 value) => this.Add("SetGlobalMatrix");
		public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) => this.Add("SetGlobalTexture");
		public void SetGlobalTexture(string name, RenderTargetIdentifier value) => this.Add("SetGlobalTexture");
		public void SetGlobalBuffer(int nameID, ComputeBuffer value) => this.Add("SetGlobalBuffer");
		public void SetGlobalVectorArray(int nameID, Vector4[] values) => this.Add("SetGlobalVectorArray");
		public void SetGlobalFloatArray(int nameID, float[] values) => this.Add("SetGlobalFloatArray");
		public void SetViewProjectionMatrices(Matrix4x4 view, Matrix4x4 proj) => this.Add("SetViewProjectionMatrices");
		public void SetViewport(Rect pixelRect) => this.Add("SetViewport");
		public void EnableShaderKeyword(string keyword) => this.Add("EnableShaderKeyword " + keyword);
		public void DisableShaderKeyword(string keyword) => this.Add("DisableShaderKeyword " + keyword);
	}
}
