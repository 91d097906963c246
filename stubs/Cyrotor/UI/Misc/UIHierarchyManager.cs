// Stand-in for the maker's UI hierarchy manager: the main fullscreen view and the UI scale.
using UnityEngine;

namespace Cyrotor.UI
{
	public class UIHierarchyManager : MonoBehaviour
	{
		private static UIHierarchyManager instance;

		private UIFullscreenView mainFullscreenView;

		public static UIHierarchyManager Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject gameObject = new GameObject("UIHierarchyManager");
					instance = gameObject.AddComponent<UIHierarchyManager>();
				}

				return instance;
			}
		}

		public static float GlobalScale { get; set; } = 1f;

		public string[] LayerNames { get; set; } = new string[0];

		public UIFullscreenView MainFullscreenView
		{
			get
			{
				if (this.mainFullscreenView == null)
				{
					this.mainFullscreenView = this.gameObject.AddComponent<UIFullscreenView>();
				}

				return this.mainFullscreenView;
			}
		}

		public Vector2 StandardizedWidthHeight
		{
			get
			{
				return this.MainFullscreenView.EditionWidthHeight;
			}
		}
	}
}
