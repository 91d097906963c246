// Stand-in for the maker's UI render request: collects the render commands of an owner per view.
using System;
using System.Collections.Generic;

namespace Cyrotor.UI
{
	public abstract class UIAbstractRenderRequest
	{
		protected UIComponent owner;

		private readonly List<UIRenderCommand> renderCommands = new List<UIRenderCommand>();

		protected UIAbstractRenderRequest(UIComponent owner)
		{
			this.owner = owner;
		}

		public UIComponent Owner
		{
			get
			{
				return this.owner;
			}
		}

		public IReadOnlyList<UIRenderCommand> RenderCommands
		{
			get
			{
				return this.renderCommands;
			}
		}

		public abstract void BindRenderCommands(UIView view);

		public void ClearRenderCommands()
		{
			this.renderCommands.Clear();
		}

		protected void AddRenderCommand(UIView view, ref UIRenderCommand renderCommand)
		{
			this.renderCommands.Add(renderCommand);
		}
	}
}
