// Stand-in for the maker's UI blur drawer (nothing is blurred).
using System;
using UnityEngine;

namespace Cyrotor.UI.Renderers
{
	public class UIBlurDrawer : IDisposable
	{
		public bool InProgress { get; private set; }

		public void Begin(Matrix4x4 localToGlobalMatrix, Rect rect, UIMaterialId material, UIPrimitiveDrawer drawer)
		{
			this.InProgress = true;
		}

		public void End(UIPrimitiveDrawer drawer, bool preserveAlpha)
		{
			this.InProgress = false;
		}

		public void AddToMaterialProperties(ref UIMaterialPropertyOverrides propertyOverrides)
		{
		}

		public void Dispose()
		{
			this.InProgress = false;
		}
	}
}
