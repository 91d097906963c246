/*
 * Shows one game scenario as a toggleable card with artwork, title and tooltip, and raises
 * Selection when its toggle switches on. Bind pulls the display data from the UI mapper found by
 * the scenario's name, Unbind drops the scenario and the tooltip binding, and Load and Unload
 * attach and detach the toggle handler.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animators;
using Cyrotor.UI.Events;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.UI
{
    public class ScenarioCard : UIComponent
    {
        [SerializeField]
        [FormerlySerializedAs("Toggle")]
        private UIToggle toggle;
        [SerializeField]
        private UISquircleImage artwork;
        [SerializeField]
        private UILabel title;
        [SerializeField]
        private UITooltip tooltip;
        private GameScenarioDefinition scenarioDefinition;
        /// <summary>
        /// Raised with this card only when the toggle turns on; turning it off raises nothing.
        /// </summary>
        public event Action<ScenarioCard> Selection;

        public GameScenarioDefinition ScenarioDefinition
        {
            get { return this.scenarioDefinition; }
        }

        public void Bind(GameScenarioDefinition scenarioDefinition)
        {
            this.scenarioDefinition = scenarioDefinition;
            // The mapper may be null, and each read below then falls back: a white texture for the
            // artwork, and error-marked text for the title and the tooltip message.
            UIMapper scenarioUIMapper = Utils.DataUtils.GetUIMapper(this.scenarioDefinition.Name);
            this.artwork.Texture = scenarioUIMapper?.GetImage(DataUtils.ImageSize.ScenarioCard) ?? UITexture.White;
            this.title.Text = scenarioUIMapper?.Title ?? Utils.TextUtils.ErrorText(this.scenarioDefinition.Name.ToString());
            // The tooltip is bound even when the mapper is null, and its message is then replaced
            // by the mapper's description or by an error text naming the scenario.
            this.tooltip.Bind(new TitleAndDescription(scenarioUIMapper), null);
            this.tooltip.Message = scenarioUIMapper?.Description ?? Utils.TextUtils.ErrorText(string.Format("Missing UIMapper for {0}: '{1}'.", "GameScenarioDefinition", this.scenarioDefinition.Name));
        }

        public void Unbind()
        {
            this.scenarioDefinition = null;
            this.tooltip.Unbind();
        }

        public void SetState(bool state)
        {
            this.toggle.State = state;
        }

        protected override void Load()
        {
            // The toggle is loaded first, before the base load and before the Switch handler is
            // attached.
            this.toggle.LoadIfNecessary();
            base.Load();

            this.toggle.Switch += this.Toggle_Switch;
        }

        protected override void Unload()
        {
            this.toggle.Switch -= this.Toggle_Switch;

            base.Unload();
        }

        private void Toggle_Switch(IUIToggle toggle, bool state)
        {
            if (state)
            {
                this.Selection?.Invoke(this);
            }
        }
    }
}
