/*
 * One toggle in the lobby's symbol list. Bind shows the symbol's texture and keeps its name and
 * the screen, and switching the toggle sends that name to the screen through SetEmpireSymbol.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	public class FTUXLobbyPanel_EmpireSymbolItem : UIComponent
	{
		public bool State
		{
			get
			{
				return this.toggle.State;
			}
			set
			{
				this.toggle.State = value;
			}
		}

		public StaticString SymbolDefinitionName
		{
			get
			{
				return this.symbolDefinitionName;
			}
		}

		public void Bind(EmpireSymbolDefinition symbolDefinition, IFTUXScreen client)
		{
			this.playerPicto.Texture = symbolDefinition.Texture;
			this.symbolDefinitionName = symbolDefinition.Name;
			this.client = client;
		}

		public void Unbind()
		{
			this.client = null;
			// An empty name marks the item as unbound. The texture stays as the last Bind set it.
			this.symbolDefinitionName = StaticString.Empty;
		}

		protected override void Load()
		{
			this.toggle.LoadIfNecessary();
			base.Load();
			this.toggle.Switch += this.Toggle_Switch;
		}

		protected override void Unload()
		{
			this.toggle.Switch -= this.Toggle_Switch;
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// Called for either toggle state, so switching the toggle off still reports the name.
			this.client.SetEmpireSymbol(this.symbolDefinitionName);
		}

		[SerializeField]
		private UIImage playerPicto;

		[SerializeField]
		private UIToggle toggle;

		private StaticString symbolDefinitionName = StaticString.Empty;

		private IFTUXScreen client;
	}
}
