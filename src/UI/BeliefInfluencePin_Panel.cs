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
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    public abstract class BeliefInfluencePin_Panel : Cyrotor.UI.Windows.UIPanel
    {
        #region Serialized Fields
        [UnityEngine.SerializeField]
        private float bottomPadding = 0x30;

        [UnityEngine.SerializeField]
        private Cyrotor.UI.UITransform backgroundGroup;

        [UnityEngine.SerializeField]
        private Cyrotor.UI.UITransform contentGroup;

        [UnityEngine.SerializeField]
        private Cyrotor.UI.Interactables.UIButton closeButton;
        #endregion

        #region Methods
        protected override void Load()
        {
            this.closeButton.LoadIfNecessary();

            base.Load();

            this.closeButton.LeftClick += this.CloseButton_LeftClick;
        }

        protected override void Unload()
        {
            this.closeButton.LeftClick -= this.CloseButton_LeftClick;

            base.Unload();
        }

        protected override void Refresh()
        {
            base.Refresh();
            this.RefreshHeight();
        }

        protected void RefreshHeight()
        {
            float newHeight = this.contentGroup.Height + this.bottomPadding;

            this.UITransform.Height = newHeight;
            this.backgroundGroup.Height = newHeight;
        }

        private void CloseButton_LeftClick(Cyrotor.UI.Interactables.IUIButton source)
        {
            this.OnClose();
        }

        protected abstract void OnClose();
        #endregion
    }
}
