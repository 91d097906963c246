// Stand-in for the maker's UI container: a showable that refreshes when made dirty.
namespace Cyrotor.UI.Windows
{
	public class UIContainer : UIShowable
	{
		private bool dirty;

		public bool IsDirty
		{
			get
			{
				return this.dirty;
			}
		}

		public void Dirtyfy()
		{
			this.dirty = true;
		}

		public void RefreshNow()
		{
			this.dirty = false;
			this.Refresh();
		}

		protected virtual void Refresh()
		{
		}

		protected void RefreshIfDirty()
		{
			if (this.dirty && this.Shown)
			{
				this.RefreshNow();
			}
		}
	}
}
