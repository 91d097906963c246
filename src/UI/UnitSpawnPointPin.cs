#if (UNITY_EDITOR || DEVELOPMENT_BUILD)
#define ODIN_INSPECTOR
#endif
#pragma warning disable
#define INCLUDE_ODIN
#define INCLUDE_CSHARP

using UnityEngine;
using System;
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
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    [UnityEngine.HelpURL("https://docs.example/sites/HGGameDesign/Shared%20Documents/Forms/AllItems.aspx?id=%2Fsites%2FHGGameDesign%2FShared%20Documents%2FPods%2FBattle%2FPitch%2FBattle%5FArmyControlFlow%5F1%5FArmyModelAndLabel%2Epptx&parent=%2Fsites%2FHGGameDesign%2FShared%20Documents%2FPods%2FBattle%2FPitch")]
    public class UnitSpawnPointPin : Pin<Cyrotor.Mercury.Interop.UnitSpawnInfo>
    {
        #region Constants
        /// <summary> Defines a constant value representing the height, including vertical paddings, of the pin's stripe. </summary>
        public const float StripeHeightWithMargins = 8f;

        /// <summary> Defines a constant value representing the height, including vertical paddings, of the pin's health gauge. </summary>
        public const float HealthGaugeHeightWithMargins = 8f;

        /// <summary> Defines a constant value representing the speed of the pin's background animation. </summary>
        public const float BackgroundAnimationSpeed = 10f;
        #endregion

        #region Serialized Fields
        [SerializeField]
        private Cyrotor.UI.UITransform pinGroup;

        [SerializeField]
        private Cyrotor.UI.UITransform pinLine;

        [SerializeField]
        private Cyrotor.UI.Windows.UIShowable pinLineShowable;

        [Header("Selection Toggle")]
        [SerializeField]
        private RoundToggle selectionToggle;

        [Header("ShieldGroup")]
        [SerializeField]
        private Cyrotor.UI.UITransform shieldGroup;

        [SerializeField]
        private Cyrotor.UI.Interactables.UITooltip unitSpawnTooltip;

        [Header("Animations")]
        [SerializeField]
        private float minimizedScale = 0.66f;

        [SerializeField]
        private FuzzyFloatAnimator scaleAnimator = new FuzzyFloatAnimator();

        [Header("Others")]
        [SerializeField]
        private Cyrotor.UI.UITransform pinAndLineTable;

        [SerializeField]
        private Cyrotor.UI.Renderers.UIMaterialModifier pinMaterialModifier;
        #endregion

        #region Fields
        [System.NonSerialized]
        private Cyrotor.Mercury.Simulation.ConstructionFailureFlags failureFlags;

        private UnityEngine.Vector2 initialIconWidthHeight = UnityEngine.Vector2.zero;

        private UnityEngine.Vector2 initialShapeWidthHeight = UnityEngine.Vector2.zero;

        private float currentScale = 1f;
        #endregion

        #region Properties
        public Cyrotor.UI.UITransform PinGroup { get { return this.pinGroup; } }
        public Cyrotor.UI.UITransform PinLine { get { return this.pinLine; } }
        #endregion

        #region Methods (Presentation Methods)
        public override void Bind(Cyrotor.Mercury.Interop.UnitSpawnInfo unitSpawnInfo)
        {
            base.Bind(unitSpawnInfo);

            Cyrotor.UI.UIMapper actionMapper = Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(this.PresentationInfo.SpawnType);
            this.unitSpawnTooltip.Bind(
                Cyrotor.Mercury.UI.Helpers.TooltipUtils.TitleAndDescription,
                new Cyrotor.Mercury.UI.Tooltips.TitleAndDescription(
                    actionMapper,
                    Cyrotor.Mercury.UI.Helpers.FailureUtils.GenerateFailures(this.failureFlags).Translate()
                )
            );

            this.RefreshNow();
        }

        public override void Unbind()
        {
            this.failureFlags = (Cyrotor.Mercury.Simulation.ConstructionFailureFlags)0;

            base.Unbind();
        }

        public override bool IsBoundTo(Cyrotor.Mercury.Interop.UnitSpawnInfo presentationInfo)
        {
            return this.PresentationInfo.WorldPosition == presentationInfo.WorldPosition;
        }

        public void SelectUnitSpawn(bool isSelected)
        {
            this.selectionToggle.State = isSelected;

            this.RefreshNow();
        }
        #endregion

        #region Methods (Commands)
        protected override void Load()
        {
            this.selectionToggle.LoadIfNecessary();
            this.pinMaterialModifier.LoadIfNecessary();

            base.Load();

            this.selectionToggle.Switch += this.SelectionToggle_Switch;

            this.initialIconWidthHeight = this.selectionToggle.IconWidthHeight;
            this.initialShapeWidthHeight = this.shieldGroup.WidthHeight;

            this.scaleAnimator.Load(() => this.currentScale, x => this.currentScale = x);
        }

        protected override void Unload()
        {
            this.scaleAnimator.Unload();

            this.selectionToggle.Switch -= this.SelectionToggle_Switch;

            this.initialIconWidthHeight = UnityEngine.Vector2.zero;
            this.initialShapeWidthHeight = UnityEngine.Vector2.zero;

            base.Unload();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            this.SelectUnitSpawn(this.PresentationInfo.IsSelected);
            this.RefreshPinState(true);
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            this.selectionToggle.State = false;
        }

        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();

            this.UITransform.Height = this.pinAndLineTable.Height;

            this.scaleAnimator.SpecificUpdate();
            this.selectionToggle.IconWidthHeight = this.initialIconWidthHeight * currentScale;
            this.shieldGroup.WidthHeight = this.initialShapeWidthHeight * currentScale;
        }

        protected override void Refresh()
        {
            base.Refresh();
            this.RefreshData();
            this.RefreshPinState();
        }

        private void RefreshData()
        {
            Cyrotor.UI.UIMapper unitSpawnMapper = Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(PresentationInfo.SpawnType);
            this.selectionToggle.Icon = unitSpawnMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto);

            if (this.failureFlags != this.PresentationInfo.FailureFlag)
            {
                this.failureFlags = this.PresentationInfo.FailureFlag;

                this.unitSpawnTooltip.Bind(
                    Cyrotor.Mercury.UI.Helpers.TooltipUtils.TitleAndDescription,
                    new Cyrotor.Mercury.UI.Tooltips.TitleAndDescription(
                        unitSpawnMapper,
                        Cyrotor.Mercury.UI.Helpers.FailureUtils.GenerateFailures(this.failureFlags).Translate()
                    )
                );
            }

            this.selectionToggle.UITransform.InteractiveSelf = this.failureFlags == (Cyrotor.Mercury.Simulation.ConstructionFailureFlags)0;
        }

        private void RefreshPinState(bool instant = false)
        {
            Cyrotor.Mercury.Data.UI.UnitSpawnPointPinsConfig pinsConfig = this.GetPinsConfig<Cyrotor.Mercury.Data.UI.UnitSpawnPointPinsConfig>();

            this.pinLineShowable.UpdateVisibility(UnitSpawnPointPinsConfig.ContainsFlags(pinsConfig.ConfigFlags, UnitSpawnPointPinsConfig.Flags.ShowLine), instant);

            bool minimized = UnitSpawnPointPinsConfig.ContainsFlags(pinsConfig.ConfigFlags, UnitSpawnPointPinsConfig.Flags.Minimize);
            this.scaleAnimator.AnimateTo(minimized ? this.minimizedScale : 1.0f, instant);
        }

        private void SelectionToggle_Switch(Cyrotor.UI.Interactables.IUIToggle toggle, bool state)
        {
            if (state == true)
            {
                SandboxManager.PostOrder(new OrderChangeUnitSpawnPosition()
                {
                    SettlementGUID = Cyrotor.Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
                    UnitSpawnType = this.PresentationInfo.SpawnType,
                    WorldPosition = this.PresentationInfo.WorldPosition,
                });
            }
        }
        #endregion
    }
}
