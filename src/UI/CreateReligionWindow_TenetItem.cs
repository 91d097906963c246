/*
 * Shows one tenet choice in the religion creation window. Bind reads the tenet entry at a given
 * index of the religion snapshot and fills the title, picto and effects text. When no UI mapper
 * exists, it falls back to the raw definition name and no picture. The inner toggle's switch is
 * relayed as the Switch event carrying the bound definition name, and the window drives the
 * selected look back through State. ComputeHeight reports the content height so the window can
 * size its scroll view.
 */
using System;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.Text.Tags;
using Cyrotor.Graphics.UI.Mesh;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Steamworks;
using Cyrotor.UI;
using Cyrotor.UI.Event;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mesh;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;


namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class CreateReligionWindow_TenetItem : UIComponent
    {
        [SerializeField]
        private UILabel title;

        [SerializeField]
        private UIImage picto;

        [SerializeField]
        private UITransform effectsGroup;

        [SerializeField]
        private UILabel effects;

        /// <summary>
        /// Spacing between the 'effects' label and the 'holySiteGroup'.
        /// </summary>
        [SerializeField]
        private float effectsSpacing = 12f;

        [SerializeField]
        private UITransform holySiteGroup;

        [SerializeField]
        private UIToggle toggle;


        /// <summary>
        /// Raised on every toggle switch, whatever the new toggle state, with the name set by the
        /// last Bind; that name is empty after Unbind.
        /// </summary>
        public event Action<StaticString> Switch;

        #region Public Properties
        public StaticString TenetDefinitionName
        {
            get;
            private set;
        }

        #region State
        public bool State
        {
            get
            {
                return this.toggle.State;
            }
            set
            {
                // Writes the toggle only when the value actually differs.
                if (this.toggle.State != value)
                {
                    this.toggle.State = value;
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Adds the effects group's top and bottom anchor offsets to the effects text height, plus
        /// the spacing and holy-site height when that group is visible. Example: offsets 10 and 8
        /// with 40 of text give 58; a visible holy-site group 30 tall makes it 58 + 12 + 30 = 100.
        /// </summary>
        public float ComputeHeight()
        {
            float result = effectsGroup.TopAnchor.Offset + effectsGroup.BottomAnchor.Offset;

            result += effects.TextHeightWithMargins;

            if (holySiteGroup.VisibleSelf)
            {
                result += effectsSpacing + holySiteGroup.Height;
            }

            return result;
        }

        public void Bind(int tenetIndex)
        {
            // Indexes the snapshot's full TenetInfo array, so tenetIndex must be a valid index
            // into it, not a position among first-tier tenets.
            ref TenetInfo tenetInfo = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo.Data[tenetIndex];

            this.TenetDefinitionName = tenetInfo.TenetDefinitionName;

            UIMapper uiMapper = DataUtils.GetUIMapper(tenetInfo.TenetDefinitionName);
            if (uiMapper != null)
            {
                this.title.Text = uiMapper.Title;
                this.picto.Texture = uiMapper.GetImage(DataUtils.ImageSize.Picto);
            }
            else
            {
                this.title.Text = tenetInfo.TenetDefinitionName.ToString();
                this.picto.Texture = UITexture.None;
            }

            TenetDefinition definition = null;
            // Both branches hide the holy-site group, so right after Bind ComputeHeight skips that
            // term. A missing definition leaves the effects empty and logs an error instead of
            // throwing.
            if (GameUtils.Religion.TryGetTenetDefinition(tenetInfo.TenetDefinitionName, out definition))
            {
                this.effects.Text = definition.TranslateEffects();

                this.holySiteGroup.VisibleSelf = false;
            }
            else
            {
                this.effects.Text = string.Empty;
                this.holySiteGroup.VisibleSelf = false;
                Diagnostics.LogError($"Invalid TenetDefinition '{tenetInfo.TenetDefinitionName}'");
            }
        }

        public void Unbind()
        {
            // Only the name is cleared; the title, picto and effects keep their last values until
            // the next Bind.
            this.TenetDefinitionName = StaticString.Empty;
        }

        /// <inheritdoc/>
        protected override void Load()
        {
            toggle.LoadIfNecessary();

            base.Load();

            toggle.Switch += this.Button_Switch;
        }

        /// <inheritdoc/>
        protected override void Unload()
        {
            toggle.Switch -= this.Button_Switch;

            base.Unload();
        }

        private void Button_Switch(IUIToggle source, bool state)
        {
            this.Switch?.Invoke(this.TenetDefinitionName);
        }
    }
}
