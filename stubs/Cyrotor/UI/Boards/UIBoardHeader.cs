// Stand-in for the maker's UI board column header.
namespace Cyrotor.UI.Boards
{
	public class UIBoardHeader : UIComponent
	{
		public IUIBoardProxy Proxy { get; private set; }

		public UIBoardColumnDefinition Definition { get; private set; }

		public virtual void Load(IUIBoardProxy proxy, UIBoardColumnDefinition definition)
		{
			this.Proxy = proxy;
			this.Definition = definition;
			this.LoadIfNecessary();
		}

		public new virtual void Unload()
		{
			this.Proxy = null;
			this.Definition = null;
		}

		public virtual void Refresh()
		{
		}
	}
}
