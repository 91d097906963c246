// Stand-in for the maker's UI tooltip brick: binds to a tooltip's message, target and context.
using Cyrotor.UI.Interactables;

namespace Cyrotor.UI.Tooltips
{
	public class UITooltipBrick : UIComponent
	{
		public UITooltipBrickDefinition Definition { get; private set; }

		public bool Bind(UITooltipBrickDefinition definition, UITooltipData data)
		{
			this.Definition = definition;
			return this.Bind(data.Message, data.Target, data.Context);
		}

		public virtual void Unbind()
		{
			this.Definition = null;
		}

		public virtual void PostLoad()
		{
			this.LoadIfNecessary();
		}

		public virtual void PreUnload()
		{
		}

		protected virtual bool Bind(string message, object target, object context)
		{
			return true;
		}
	}
}
