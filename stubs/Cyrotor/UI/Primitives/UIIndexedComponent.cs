// Stand-in for the maker's UI component that binds render commands to a view.
using Cyrotor.UI.Interactables;

namespace Cyrotor.UI
{
	public class UIIndexedComponent : UIComponent
	{
		public bool IsUpToDate
		{
			get
			{
				return this.Loaded;
			}
		}

		public int GroupIndex { get; set; }

		public int LayerIdentifier { get; set; }

		public IndexRange SortingRange { get; private set; }

		public int SortingIndex { get; set; }

		public virtual void BindRenderCommands(UIView view)
		{
		}

		protected override void OnReactivityChanged(ref UIReactivityState reactivityState, bool instant)
		{
		}

		protected virtual void OnSortingRangeChanged(IndexRange previousRange, IndexRange currentRange)
		{
		}
	}
}
