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
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public abstract class BeliefInfluencePin : Pin<TerritoryBeliefInfo>, Cyrotor.UI.Styles.Scene.IUIStyleTarget
    {
        #region Nested Types
        private static class Mutators
        {
            public static MutatorSet<BeliefInfluencePin, float> Scale = 
            new MutatorSet<BeliefInfluencePin, float>("ContentScale", 
                (t) => t.contentGroup.Scale.x, // Getter
                (t, v) => t.SetContentScale(v) // Setter
            );
        }
        #endregion

        #region Serialized Fields
        [SerializeField]
        [Header("Content")]
        private Cyrotor.UI.UITransform contentGroup;

        [SerializeField]
        private BeliefInfluencePin_SectorsGroup sectorsGroup;

        [SerializeField]
        private Cyrotor.UI.Renderers.UIImage ownerBeliefPicto;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel ownerBeliefInfluenceLabel;

        [Header("Belief_States")]
        [SerializeField]
        private Cyrotor.UI.Interactables.UIToggle toggle;

        [SerializeField]
        private Cyrotor.UI.Interactables.UITooltip tooltip;

        [SerializeField]
        private Cyrotor.UI.Styles.Scene.UIStyleController styleController;

        [SerializeField]
        private Cyrotor.Mercury.UI.UIFx.UIFxRenderer conversionFx;
        #endregion

        #region Fields
        private bool isConversionFxEnabled = false;
        #endregion

        #region Properties
        public override bool AlwaysOnForeground { get { return true; } }

        public int TerritoryIndex { get { return this.PresentationInfoIndex; } }

        public ref Cyrotor.UI.Styles.Scene.UIStyleController StyleController { get { return ref this.styleController; } }

        protected Cyrotor.UI.Interactables.UITooltip Tooltip { get { return this.tooltip; } }

        protected bool ToggleState
        {
            get
            {
                return this.toggle.State;
            }
        }

        public Cyrotor.Mercury.UI.EmpireColor OwnerColor = Cyrotor.Mercury.UI.EmpireColor.Primary;

        public Cyrotor.Mercury.UI.EmpireColor SectorColor = Cyrotor.Mercury.UI.EmpireColor.Primary;
        public abstract Cyrotor.Mercury.Interop.BaseBeliefSnapshotData BeliefSnapshotData { get; }
        #endregion

        #region Methods
        public bool IsStyleValueApplied(Cyrotor.StaticString identifier)
        {
            return this.styleController.ContainsValue(identifier);
        }

        public override bool IsBoundTo(Cyrotor.Mercury.Interop.TerritoryBeliefInfo presentationInfo)
        {
            return true;
        }

        public override void Bind(Cyrotor.Mercury.Interop.TerritoryBeliefInfo presentationInfo)
        {
            base.Bind(presentationInfo);

            this.sectorsGroup.Client = this;
        }

        public override void Unbind()
        {
            this.sectorsGroup.Clear();
            this.sectorsGroup.Client = null;

            FXUtils.StopFX(this.conversionFx, ref this.isConversionFxEnabled);

            base.Unbind();
        }

        protected override void Load()
        {
            this.toggle.LoadIfNecessary();
            this.sectorsGroup.LoadIfNecessary();

            base.Load();

            this.styleController.Bind(this);

            this.sectorsGroup.Client = this;

            this.toggle.Switch += this.Toggle_Switch;
        }

        protected override void Unload()
        {
            this.toggle.Switch -= this.Toggle_Switch;

            this.styleController.Unbind();

            this.sectorsGroup.Client = null;

            base.Unload();
        }

        protected override void Refresh()
        {
            base.Refresh();

            this.sectorsGroup.Refresh();

            bool isCurrentlyConverting = (this.BeliefSnapshotData.BeliefInfoPerTerritory[this.PresentationInfoIndex].ContestantBeliefIndex >= 0) && this.ToggleState == false;
            FXUtils.StartOrStopFX(this.conversionFx, isCurrentlyConverting, ref this.isConversionFxEnabled);

            int territoryIndex = this.PresentationInfoIndex;
            int ownerBeliefIndex = this.PresentationInfo.OwnerBeliefIndex;
            if (ownerBeliefIndex >= 0)
            {
                this.ownerBeliefPicto.Texture = this.GetOwnerPicto(ownerBeliefIndex);
                this.ownerBeliefPicto.Color = this.GetOwnerColor(ownerBeliefIndex);
                this.ownerBeliefInfluenceLabel.Text = this.BeliefSnapshotData.GetRelativeBeliefInfluence(ownerBeliefIndex, territoryIndex).Format(0, true, false);
                this.ownerBeliefInfluenceLabel.UITransform.VisibleSelf = true;
            }
            else
            {
                int territoryOwnerIndex = Snapshots.GameSnapshot.PresentationData.TerritoryInfo[territoryIndex].EmpireIndex;
                this.ownerBeliefPicto.Texture = GameUtils.GetEmpireIcon(territoryOwnerIndex);
                this.ownerBeliefPicto.Color = GameUtils.GetEmpireColor(territoryOwnerIndex, this.OwnerColor);
                this.ownerBeliefInfluenceLabel.UITransform.VisibleSelf = false;
            }

            this.toggle.State = this.BeliefSnapshotData.TerritoryIndex == this.PresentationInfoIndex;

            this.RefreshTooltip(this.tooltip);
        }

        protected override void OnReactivityChanged(ref Cyrotor.UI.Interactables.UIReactivityState reactivityState, bool instant)
        {
            this.styleController.UpdateReactivity(ref reactivityState, instant);
        }

        [Cyrotor.UI.Styles.Scene.MutatorsProvider]
        private static void LoadStyles(Cyrotor.UI.Styles.Scene.MutatorsReceiver receiver)
        {
            receiver.Add<BeliefInfluencePin, float>(Mutators.Scale);
        }

        private void SetContentScale(float ratio)
        {
            float width = this.UITransform.Width;
            float previousRatio = this.contentGroup.Scale.x;

            float newWidth = width * ratio / previousRatio;

            this.contentGroup.Scale = new UnityEngine.Vector3(ratio, ratio, 1f);

            this.UITransform.WidthHeight = new UnityEngine.Vector2(newWidth, newWidth);

        }

        public abstract Cyrotor.UI.UITexture GetOwnerPicto(int beliefIndex);

        public abstract UnityEngine.Color GetOwnerColor(int beliefIndex);

        public abstract UnityEngine.Color GetSectorColor(int beliefIndex);

        protected abstract void RefreshTooltip(Cyrotor.UI.Interactables.UITooltip tooltip);

        protected abstract void OnSwitched(bool state);

        private void Toggle_Switch(Cyrotor.UI.Interactables.IUIToggle source, bool state)
        {
            this.OnSwitched(state);
        }
        #endregion
    }
}
