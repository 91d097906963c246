#if (UNITY_EDITOR || DEVELOPMENT_BUILD)
#define ODIN_INSPECTOR
#endif
#pragma warning disable
#define INCLUDE_ODIN
#define INCLUDE_CSHARP

using UnityEngine;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Extensions;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animators;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Texts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Transitions;
using Cyrotor.UI.Binders;
using Cyrotor.UI.Fluxs;
using Cyrotor.UI.Virtuals;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Lists;
using Cyrotor.UI.Tables;
using Cyrotor.UI.Tiles;
using Cyrotor.UI.Legacy;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Abstract class agnostic of the belief
    /// </summary>
    public abstract class BeliefInfluenceStrengthPin : Pin<Cyrotor.Mercury.Interop.BaseBeliefSnapshotData.InfluenceStrength>
    {
        #region Serialized Fields

        [SerializeField]
        private RoundBackgroundWidget background;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel valueLabel;

        [SerializeField]
        private Cyrotor.UI.Interactables.UIButton button;

        [SerializeField]
        private Cyrotor.UI.Interactables.UITooltip tooltip;
        #endregion

        #region Properties

        public override bool AlwaysOnForeground { get { return true; } }

        #endregion

        #region Methods

        public override bool IsBoundTo(Cyrotor.Mercury.Interop.BaseBeliefSnapshotData.InfluenceStrength presentationInfo)
        {
            return true;
        }

        public override void Bind(Cyrotor.Mercury.Interop.BaseBeliefSnapshotData.InfluenceStrength presentationInfo)
        {
            base.Bind(presentationInfo);

            this.background.OuterBorderColor = this.GetBorderColor(ref presentationInfo);
        }

        protected override void Refresh()
        {
            base.Refresh();

            this.tooltip.Message = this.TranslateTooltip(ref this.PresentationInfoRef);
            this.valueLabel.Text = this.PresentationInfoRef.Value.Format();
        }

        protected override void Load()
        {
            this.button.LoadIfNecessary();

            base.Load();

            this.button.LeftClick += this.Button_LeftClick;
        }

        protected override void Unload()
        {
            this.button.LeftClick -= this.Button_LeftClick;

            base.Unload();
        }

        protected abstract UnityEngine.Color GetBorderColor(ref Cyrotor.Mercury.Interop.BaseBeliefSnapshotData.InfluenceStrength data);

        protected abstract string TranslateTooltip(ref Cyrotor.Mercury.Interop.BaseBeliefSnapshotData.InfluenceStrength presentationInfo);

        private void Button_LeftClick(Cyrotor.UI.Interactables.IUIButton source)
        {
            this.OnClicked();
        }

        protected abstract void OnClicked();
        #endregion
    }
}
