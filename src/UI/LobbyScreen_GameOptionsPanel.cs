/*
 * Shows one game option as a row of state cards. Bind reads the header option name and state
 * mapper prefix from a group mapper, builds one card per option state and subscribes to each
 * card's Selection event; Unbind undoes this in reverse. Picking a card switches the other cards'
 * toggles off and forwards the chosen state value to the lobby screen. Refresh does nothing until
 * SetSession supplies a session. After that it syncs each card's toggle with the option's current
 * value, disables cards whose visibility has Disabled, and titles the current state.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
	public class LobbyScreen_GameOptionsPanel: UIPanel, GameOptionsGroup.IClient, IGameOptionClient {
		[SerializeField]
		private UITransform optionCardsTable;
		[SerializeField]
		private Transform optionCardSample;
		[SerializeField]
		private UILabel selectedOptionStateTitle;
		[SerializeField]
		private GameOptionsGroup gameOptionsGroup;

		private StaticString gameOptionName = StaticString.Empty;
		private string uiMapperPrefix;
		private LobbyScreen lobbyScreen;
		private Session.Session session;
		private IGameOptionsService gameOptionService;
		private GameOptionCard[] allOptionCards;

		/// <summary>
		/// Only the host may edit, and never on a multiplayer save; Refresh applies the same rule
		/// to the option cards table.
		/// </summary>
		bool GameOptionsGroup.IClient.CanEditOptions {
			get { return this.session != null && this.session.IsHosting && this.lobbyScreen.IsMultiplayerSave == false; }
		}

		public void Bind(OptionsGroupUIMapper optionsGroup, LobbyScreen lobbyScreen) {
			this.gameOptionName = optionsGroup.HeaderOptionName;
			this.uiMapperPrefix = optionsGroup.StatesUIMapperPrefix;
			this.lobbyScreen = lobbyScreen;
			this.gameOptionService = Services.GetService<IGameOptionsService>();
			this.gameOptionsGroup.PostLoad(optionsGroup, true, this);
			// LoadOptionCards reads gameOptionName, uiMapperPrefix and gameOptionService, so these
			// must be assigned before it runs.
			this.LoadOptionCards();
		}
		public void Unbind() {
			this.UnloadOptionCards();
			this.gameOptionsGroup.PreUnload();
			this.gameOptionName = StaticString.Empty;
			this.uiMapperPrefix = null;
			this.lobbyScreen = null;
			this.gameOptionService = null;
		}
		public void SetSession(Session.Session session) {
			this.session = session;
		}
		
		/// <summary>
		/// No per-option restriction applies here, so CanEditOptions is the only editing gate.
		/// </summary>
		bool GameOptionsGroup.IClient.CanEditOption(IGameOption gameOption) {
			return true;
		}
		bool GameOptionsGroup.IClient.TryGetGameOption(StaticString name, out IGameOption gameOption, out OptionUIMapper uiMapper) {
			// An option is listed only when the service knows it and a UI mapper of its name exists.
			IGameOptionsService service = this.gameOptionService ?? Services.GetService<IGameOptionsService>();
			// The service is the bound one, or a fresh lookup before Bind or after Unbind; a null
			// service leaves gameOption null, and the method then returns false.
			gameOption = service?.GetOption(name);
			uiMapper = Utils.DataUtils.GetUIMapper<OptionUIMapper>(name);
			return gameOption != null && uiMapper != null;
		}
		void IGameOptionClient.SetGameOption(IGameOption gameOption, string newValue) {
			lobbyScreen.SetGameOption(gameOption, newValue);
		}
		protected override void Refresh() {
			if(this.session == null) {
				return;
			}
			base.Refresh();
			IGameOption gameOption = this.gameOptionService.GetOption(this.gameOptionName);
			int optionCardCount = this.allOptionCards?.Length ?? 0;
			for(int i = 0; i < optionCardCount; i++) {
				GameOptionCard optionCard = this.allOptionCards[i];
				// Example: with states Low, Normal and High and current value Normal, only the
				// second card's toggle ends up on.
				optionCard.Toggle.State = (optionCard.OptionStateValue == gameOption.CurrentValue);
				// Visibility is looked up by the card's array index i, so card i is treated as
				// state i.
				OptionVisibilityState visibility = gameOption.GetStateVisibility(i);
				optionCard.UITransform.InteractiveSelf = visibility.HasFlag(OptionVisibilityState.Disabled) == false;
			}
			this.optionCardsTable.InteractiveSelf = this.session.IsHosting && this.lobbyScreen.IsMultiplayerSave == false;
			// The title key is the mapper prefix joined to the current value; for example, prefix
			// "P_" and value "High" give "P_High".
			this.selectedOptionStateTitle.Text = Utils.DataUtils.GetTitle(new StaticString(this.uiMapperPrefix + gameOption.CurrentValue));
			this.gameOptionsGroup.Refresh();
		}
		
		private void LoadOptionCards() {
			IGameOption gameOption = this.gameOptionService.GetOption(this.gameOptionName);
			// One child per state is reserved from the sample, and each is then bound to its
			// state's value with the shared prefix and this panel as client.
			this.optionCardsTable.ReserveChildren(gameOption.OptionDefinition.States.Length, this.optionCardSample, "OptionCard");
			this.optionCardsTable.RefreshChildren<GameOptionCard, OptionState>(gameOption.OptionDefinition.States, (GameOptionCard optionCard, OptionState optionState, int index) => {
				optionCard.Bind((GameOption)gameOption, optionState.Value, this.uiMapperPrefix, this);
			});
			// The cards are read back from the table's children; Refresh and OptionCard_Selection
			// both work from this array.
			this.allOptionCards = this.optionCardsTable.GetComponentsInChildren<GameOptionCard>();
			int optionCardCount = this.allOptionCards?.Length ?? 0;
			for(int i = 0; i < optionCardCount; i++) { 
				this.allOptionCards[i].Selection += this.OptionCard_Selection; 
			}
		}
		private void UnloadOptionCards() {
			// With no cards, the fallback of -1 starts the loop at -2, so the body never runs.
			int optionCardCount = this.allOptionCards?.Length ?? -1;
			for(int i = optionCardCount - 1; i >= 0; i--) {
				this.allOptionCards[i].Selection -= this.OptionCard_Selection;
				this.allOptionCards[i].Unbind();
			}
			// Clearing the array makes later Refresh and selection loops run zero times until Bind
			// loads the cards again.
			this.allOptionCards = null;
		}
		private void OptionCard_Selection(GameOptionCard optionCard) {
			int optionCardCount = this.allOptionCards?.Length ?? 0;
			for(int i = 0; i < optionCardCount; i++) {
				// The clicked card keeps its own toggle and every other card is switched off, so
				// at most one state looks chosen.
				if(this.allOptionCards[i] != optionCard) {
					this.allOptionCards[i].Toggle.State = false;
				}
			}
			IGameOption gameOption = this.gameOptionService.GetOption(this.gameOptionName);
			// The option is fetched again by name, and the lobby screen applies the new value.
			this.lobbyScreen.SetGameOption(gameOption, optionCard.OptionStateValue);
		}
	}
}
