// Stand-in for the engine's Scene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int handleValue;

		public int handle => this.handleValue;
		public string name => this.handleValue == 0 ? string.Empty : "Main";
		public string path => string.Empty;
		public int buildIndex => this.handleValue == 0 ? -1 : 0;
		public bool isLoaded => this.handleValue != 0;
		public bool IsValid() => this.handleValue != 0;
		public int rootCount => this.handleValue == 0 ? 0 : this.GetRootGameObjects().Length;

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			this.GetRootGameObjects(roots);
			return roots.ToArray();
		}

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			if (this.handleValue == 0)
			{
				return;
			}
			foreach (GameObject root in Engine.roots)
			{
				if (!root.isDestroyed)
				{
					rootGameObjects.Add(root);
				}
			}
		}

		public static bool operator ==(Scene lhs, Scene rhs) => lhs.handleValue == rhs.handleValue;
		public static bool operator !=(Scene lhs, Scene rhs) => lhs.handleValue != rhs.handleValue;
		public override bool Equals(object other) => other is Scene scene && scene.handleValue == this.handleValue;
		public override int GetHashCode() => this.handleValue;
	}
}
