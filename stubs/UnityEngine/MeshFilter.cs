// Stand-in for the engine's MeshFilter.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		/// <summary>
		/// The getter hands back sharedMesh itself, unlike Unity, which first gives this filter its
		/// own copy.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (this.sharedMesh == null)
				{
					this.sharedMesh = new Mesh();
				}
				return this.sharedMesh;
			}
			set => this.sharedMesh = value;
		}
	}
}
