// Stand-in for the engine's Scene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int handleValue;

		private SceneManager.SceneRecord Record => SceneManager.Find(this.handleValue);

		public int handle => this.handleValue;
		public string name => this.Record?.name ?? string.Empty;
		/// <summary>
		/// Built from the name under a fixed folder, not from the scene asset's real path as in
		/// Unity; isDirty below is always false.
		/// </summary>
		public string path => this.Record != null ? "Assets/Scenes/" + this.Record.name + ".unity" : string.Empty;
		public int buildIndex => this.Record?.buildIndex ?? -1;
		public bool isLoaded => this.Record != null && this.Record.isLoaded;
		public bool isDirty => false;
		public int rootCount => this.GetRootGameObjects().Length;

		public bool IsValid()
		{
			return this.Record != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			this.GetRootGameObjects(roots);
			return roots.ToArray();
		}

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			foreach (GameObject root in Engine.roots)
			{
				if (!root.isDestroyed && root.sceneHandle == this.handleValue)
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
