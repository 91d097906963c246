// Stand-in for the maker's UI render command.
using System;

namespace Cyrotor.UI
{
	public struct UIRenderCommand
	{
		public int SortingIndex;

		public UIView View;

		public int LayerIdentifier;

		public Action<UIPrimitiveDrawer> Render;

		public UIComponent Owner;

		public UIRenderCommand(int sortingIndex, UIView view, int layerIdentifier, Action<UIPrimitiveDrawer> render, UIComponent owner)
		{
			this.SortingIndex = sortingIndex;
			this.View = view;
			this.LayerIdentifier = layerIdentifier;
			this.Render = render;
			this.Owner = owner;
		}
	}
}
