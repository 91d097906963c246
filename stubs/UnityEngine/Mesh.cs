// Stand-in for the engine's Mesh.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private readonly List<int[]> subMeshes = new List<int[]> { new int[0] };
		private readonly List<MeshTopology> topologies = new List<MeshTopology> { MeshTopology.Triangles };

		public Mesh()
		{
		}

		/// <summary>
		/// Properties hand out and keep the stored arrays themselves, so editing a returned array
		/// changes the mesh, unlike Unity, whose getters and setters copy.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Vector2[] uv3 { get; set; } = new Vector2[0];
		public Vector2[] uv4 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Bounds bounds { get; set; }
		public IndexFormat indexFormat { get; set; }
		/// <summary>
		/// Always true here, even after UploadMeshData(true), which in Unity makes the mesh
		/// unreadable.
		/// </summary>
		public bool isReadable => true;
		public int vertexCount => this.vertices.Length;
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];

		public int subMeshCount
		{
			get => this.subMeshes.Count;
			set
			{
				while (this.subMeshes.Count < value)
				{
					this.subMeshes.Add(new int[0]);
					this.topologies.Add(MeshTopology.Triangles);
				}
				while (this.subMeshes.Count > value && this.subMeshes.Count > 1)
				{
					this.subMeshes.RemoveAt(this.subMeshes.Count - 1);
					this.topologies.RemoveAt(this.topologies.Count - 1);
				}
			}
		}

		public int[] triangles
		{
			get => this.subMeshes[0];
			set => this.SetTriangles(value, 0);
		}

		public void Clear()
		{
			this.Clear(true);
		}

		/// <summary>
		/// Leaves uv3 and uv4 as they were, unlike Unity, which clears every vertex channel.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			this.vertices = new Vector3[0];
			this.normals = new Vector3[0];
			this.tangents = new Vector4[0];
			this.uv = new Vector2[0];
			this.uv2 = new Vector2[0];
			this.colors = new Color[0];
			this.colors32 = new Color32[0];
			this.subMeshes.Clear();
			this.subMeshes.Add(new int[0]);
			this.topologies.Clear();
			this.topologies.Add(MeshTopology.Triangles);
		}

		public void SetVertices(List<Vector3> inVertices) => this.vertices = inVertices.ToArray();
		public void SetVertices(Vector3[] inVertices) => this.vertices = (Vector3[])inVertices.Clone();
		public void SetNormals(List<Vector3> inNormals) => this.normals = inNormals.ToArray();
		public void SetNormals(Vector3[] inNormals) => this.normals = (Vector3[])inNormals.Clone();
		public void SetTangents(List<Vector4> inTangents) => this.tangents = inTangents.ToArray();
		public void SetColors(List<Color> inColors) => this.colors = inColors.ToArray();
		public void SetColors(List<Color32> inColors) => this.colors32 = inColors.ToArray();
		public void SetColors(Color[] inColors) => this.colors = (Color[])inColors.Clone();
		public void SetColors(Color32[] inColors) => this.colors32 = (Color32[])inColors.Clone();
		public void SetUVs(int channel, List<Vector2> uvs) => this.SetUVArray(channel, uvs.ToArray());
		public void SetUVs(int channel, Vector2[] uvs) => this.SetUVArray(channel, (Vector2[])uvs.Clone());

		/// <summary>
		/// Keeps only x and y of each value, unlike Unity, which stores every component.
		/// </summary>
		public void SetUVs(int channel, List<Vector3> uvs)
		{
			Vector2[] converted = new Vector2[uvs.Count];
			for (int i = 0; i < uvs.Count; i++)
			{
				converted[i] = uvs[i];
			}
			this.SetUVArray(channel, converted);
		}

		public void SetUVs(int channel, List<Vector4> uvs)
		{
			Vector2[] converted = new Vector2[uvs.Count];
			for (int i = 0; i < uvs.Count; i++)
			{
				converted[i] = uvs[i];
			}
			this.SetUVArray(channel, converted);
		}

		private void SetUVArray(int channel, Vector2[] values)
		{
			switch (channel)
			{
				case 0: this.uv = values; break;
				case 1: this.uv2 = values; break;
				case 2: this.uv3 = values; break;
				default: this.uv4 = values; break;
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			this.SetIndices(triangles, MeshTopology.Triangles, submesh);
		}

		/// <summary>
		/// calculateBounds is ignored and bounds never change here, unlike Unity, which recomputes
		/// them by default.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
		{
			this.SetIndices(triangles, MeshTopology.Triangles, submesh);
		}

		public void SetTriangles(List<int> triangles, int submesh)
		{
			this.SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh);
		}

		public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds)
		{
			this.SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh);
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			// Grows subMeshCount to fit, unlike Unity, which reports an out-of-range submesh as an
			// error.
			if (submesh >= this.subMeshCount)
			{
				this.subMeshCount = submesh + 1;
			}
			this.subMeshes[submesh] = indices == null ? new int[0] : (int[])indices.Clone();
			this.topologies[submesh] = topology;
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
		{
			this.SetIndices(indices, topology, submesh);
		}

		public void SetIndices(List<int> indices, MeshTopology topology, int submesh)
		{
			this.SetIndices(indices.ToArray(), topology, submesh);
		}

		public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds)
		{
			this.SetIndices(indices.ToArray(), topology, submesh);
		}

		public int[] GetTriangles(int submesh) => (int[])this.subMeshes[submesh].Clone();
		public int[] GetIndices(int submesh) => (int[])this.subMeshes[submesh].Clone();
		public MeshTopology GetTopology(int submesh) => this.topologies[submesh];
		public uint GetIndexCount(int submesh) => (uint)this.subMeshes[submesh].Length;
		public void GetVertices(List<Vector3> vertices) => vertices.AddRange(this.vertices);
		public void GetNormals(List<Vector3> normals) => normals.AddRange(this.normals);

		public void RecalculateBounds()
		{
			if (this.vertices.Length == 0)
			{
				this.bounds = default(Bounds);
				return;
			}
			Bounds result = new Bounds(this.vertices[0], Vector3.zero);
			foreach (Vector3 vertex in this.vertices)
			{
				result.Encapsulate(vertex);
			}
			this.bounds = result;
		}

		public void RecalculateNormals()
		{
			Vector3[] result = new Vector3[this.vertices.Length];
			foreach (int[] indices in this.subMeshes)
			{
				for (int i = 0; i + 2 < indices.Length; i += 3)
				{
					Vector3 a = this.vertices[indices[i]];
					Vector3 b = this.vertices[indices[i + 1]];
					Vector3 c = this.vertices[indices[i + 2]];
					Vector3 normal = Vector3.Cross(b - a, c - a);
					result[indices[i]] += normal;
					result[indices[i + 1]] += normal;
					result[indices[i + 2]] += normal;
				}
			}
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = result[i].normalized;
			}
			this.normals = result;
		}

		/// <summary>
		/// Computes nothing here, unlike Unity.
		/// </summary>
		public void RecalculateTangents()
		{
		}

		public void MarkDynamic()
		{
		}

		public void UploadMeshData(bool markNoLongerReadable)
		{
		}

		public void Optimize()
		{
		}
	}

	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
		LineStrip = 4,
		Points = 5
	}
}
