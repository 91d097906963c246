using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// One titled group of options; forwards its lifecycle calls to the inner GameOptionsGroup.
	/// </summary>
	public class InGameOptionsWindow_GameOptionsGroup : UIComponent
	{
		public void PostLoad(OptionsGroupUIMapper optionsGroup, GameOptionsGroup.IClient client)
		{
			title.Text = Utils.TextUtils.Localize(optionsGroup.Title);
			// Builds the items with the header option; values are filled by the later Refresh.
			this.gameOptionGroup.PostLoad(optionsGroup, ignoreHeaderOption: false, client);
		}

		public void PreUnload()
		{
			this.gameOptionGroup.PreUnload();
		}

		public void Refresh()
		{
			this.gameOptionGroup.Refresh();
		}

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private GameOptionsGroup gameOptionGroup;
	}
}
