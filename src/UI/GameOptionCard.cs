/*
 * Shows one selectable state of a game option as a card with artwork, title and tooltip, and
 * reports when the player picks it. Bind stores the option, its state value and the owning panel,
 * then looks up a UI mapper whose key is built from a prefix and the state value, and fills the
 * visuals from it. When the card's toggle switches, the card raises Selection with itself as the
 * argument, so a listener can tell which state was chosen. Load attaches the toggle handler and
 * Unload detaches it.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class GameOptionCard : UIComponent
    {
        [SerializeField]
        private UIToggle toggle;

        [SerializeField]
        private UIImage artwork;

        [SerializeField]
        private UILabel title;

        [SerializeField]
        private UITooltip tooltip;

        private GameOption gameOption;

        private string optionStateValue;

        private LobbyScreen_GameOptionsPanel optionsPanel;

        public event Action<GameOptionCard> Selection;

        public UIToggle Toggle => this.toggle;
        public string OptionStateValue => this.optionStateValue;

        public void Bind(GameOption gameOption, string optionStateValue, string uiMapperPrefix, LobbyScreen_GameOptionsPanel optionsPanel)
        {
            this.gameOption = gameOption;
            this.optionStateValue = optionStateValue;
            this.optionsPanel = optionsPanel;

            // The mapper key is the prefix followed by the state value, e.g. prefix "Speed" and
            // value "Fast" give "SpeedFast".
            StaticString uiMapperFullName = new StaticString(uiMapperPrefix + optionStateValue);
            UIMapper uiMapper = Utils.DataUtils.GetUIMapper(uiMapperFullName);

            // With no mapper found, the artwork falls back to a plain white texture and the
            // tooltip shows error text naming the key that was looked up.
            this.artwork.Texture = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Small) ?? UITexture.White;
            this.title.Text = uiMapper?.Title   ?? ((DatatableElement)uiMapper)?.Name.ToString();
            this.tooltip.Message = uiMapper?.Description ?? TextUtils.ErrorText($"Missing UIMapper for '{uiMapperFullName}'");
        }

        public void Unbind()
        {
            // Only the title is cleared here; artwork and tooltip keep their last values until the
            // next Bind.
            this.title.Text = null;

            this.gameOption = null;
            this.optionStateValue = null;
            this.optionsPanel = null;
        }

        protected override void Load()
        {
            // The toggle is loaded before the base load so it is ready before the Switch handler
            // is attached.
            toggle.LoadIfNecessary();
            base.Load();

            this.toggle.Switch += this.Toggle_Switch;
        }

        protected override void Unload()
        {
            this.toggle.Switch -= this.Toggle_Switch;

            base.Unload();
        }

        /// <summary>
        /// The new state is ignored, so switching either on or off raises Selection.
        /// </summary>
        private void Toggle_Switch(IUIToggle toggle, Boolean state)
        {
            this.Selection?.Invoke(this);
        }
    }
}
