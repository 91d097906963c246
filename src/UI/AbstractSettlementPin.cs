/*
 * Base behaviour for a map pin that stands for one settlement: a pins subset binds it to an index
 * in its settlement data, and the pin then reads that entry by reference on each refresh instead
 * of keeping a copy. Binding stores the index and GUID and makes the toggle interactive. Unbinding
 * resets the index to -1, which the refresh paths check before they read data. Refresh colours the
 * shield and pin line by the owning empire, refills the trade road tooltip and rebuilds the
 * tutorial stamp tags. Toggle events report hover start and stop to the frontiers controller, and
 * switching the toggle on changes the cursor to a settlement cursor for this settlement.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;
using static Cyrotor.Mercury.UI.AllSettlementsWindow;

namespace Cyrotor.Mercury.UI
{
    public abstract class AbstractSettlementPin : UIPanel, IPin
    {
        #region Fields
        /// <summary>
        /// Assigned from code rather than the inspector; every data read uses it together with
        /// settlementIndex.
        /// </summary>
        [NonSerialized]
        public AbstractSettlementPinsSubset PinsSubset;

        [SerializeField]
        private SettlementShield shield = null;

        [SerializeField]
        private UIToggle toggle = null;

        [SerializeField]
        private Cyrotor.UI.UITransform pinLine = null;

        [SerializeField]
        private DynamicColorMixerComponent pinLineColorMixer = null;

        [SerializeField]
        private UITooltip tradeRoadTooltip = null;

        [SerializeField]
        private StyleAdditionalTagListeners highlightStyleTagsListeners;


        /// <summary>
        /// A single target instance is bound to the tooltip in Load, and
        /// RefreshTradeRoadTooltipTarget overwrites its fields on each refresh.
        /// </summary>
        private SettlementTradeRoadTooltipTarget tradeRoadTooltipTarget = new SettlementTradeRoadTooltipTarget();

        /// <summary>
        /// -1 means unbound; Unbind, RefreshData, Refresh and RefreshStamps check it before they
        /// index PinsSubset.
        /// </summary>
        private int settlementIndex = -1;

        private SimulationEntityGUID settlementGuid = SimulationEntityGUID.Zero;
        #endregion

        #region Events
        /// <summary>
        /// Raised from OnEndHide with this pin as the argument, so a listener learns when the pin
        /// has finished hiding.
        /// </summary>
        public event Action<IPin> OnVisibleFalse = null;

        #endregion

        #region Properties
        public float PinLineHeight { set => this.pinLine.Height = value; }
        public SimulationEntityGUID SettlementGUID => this.settlementGuid;
        protected int SettlementIndex => this.settlementIndex;

        Cyrotor.UI.UITransform IPin.UITransform => this.UITransform;
        bool IPin.AlwaysOnForeground => false;
        #endregion

        #region Methods
        /// <summary>
        /// Checks in order, returning false at the first failure: no settlement, constructible
        /// placement or give-camp cursor is active; the settlement has no cultural osmosis event
        /// (the lookup returns a negative index when there is none); the settlement belongs to the
        /// current empire; attach outpost or absorb city mode is visible for it; and, if the
        /// all-settlements window is shown in merge mode, that window is merging this same
        /// settlement.
        /// </summary>
        public static bool IsAttachTerritoryModeToggleShown(ref SettlementInfo settlementInfo)
        {
            // Hide the toggle if the player is in placement mode.
            Presentation.Cursor currentCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor;
            if (currentCursor is SettlementCursor ||
                currentCursor is BaseConstructiblePlacementCursor ||
                currentCursor is GiveCampCursor)
            {
                return false;
            }

            ulong settlementGuid = settlementInfo.SimulationEntityGUID;

            int eventIndex = Mercury.Interop.Snapshots.CulturalOsmosisSnapshot.PresentationData.IndexOfCulturalOsmosisEventInfo(settlementGuid);
            if (eventIndex >= 0)
            {
                return false;
            }

            if (settlementInfo.EmpireIndex != Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex)
            {
                return false;
            }

            if (!Utils.GameUtils.Settlement.Merge.IsAttachOutpostModeVisible(ref settlementInfo) && !Utils.GameUtils.Settlement.Merge.IsAbsorbCityModeVisible(ref settlementInfo))
            {
                return false;
            }

            AllSettlementsWindow allSettlementsWindow = WindowsUtils.GetWindow<AllSettlementsWindow>();
            if (allSettlementsWindow.Shown && allSettlementsWindow.CurrentMode == Mode.MergeTerritories && allSettlementsWindow.CurrentMergeTerritoriesCache.SettlementGuid != settlementGuid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// All tags are cleared first, so passing false leaves the listeners with no highlight tag
        /// once ApplyTags runs.
        /// </summary>
        public void SetHighlighted(bool highlight)
        {
            this.highlightStyleTagsListeners.ClearTags();

            if (highlight)
                this.highlightStyleTagsListeners.AddTag(Helpers.StyleAdditionalTagsIdentifiers.Highlighted, apply: true);

            this.highlightStyleTagsListeners.ApplyTags();
        }

        public void SetState(bool value)
        {
            this.toggle.State = value;
        }

        /// <summary>
        /// The entry is read through the pin's own PinsSubset field, not the pinsSubset argument,
        /// and BindData then stores its GUID and index.
        /// </summary>
        void IPin.Bind(ref PinCache pinCache, IPinsSubset pinsSubset)
        {
            ref SettlementInfo settlementInfo = ref this.PinsSubset.GetData(pinCache.DataIndex);
            BindData(ref settlementInfo, pinCache.DataIndex);
        }

        void IPin.Unbind()
        {
            // Only a bound pin is unbound, so a pin that never received data is left untouched.
            if (this.settlementIndex >= 0)
            {
                UnbindData();
            }
        }

        /// <summary>
        /// If the cache now points to an index other than the bound one, the pin unbinds and
        /// returns. Otherwise a bound pin calls Dirtyfy.
        /// </summary>
        void IPin.RefreshData(ref PinCache pinCache, IPinsSubset pinsSubset)
        {
            if (pinCache.DataIndex != this.settlementIndex)
            {
                UnbindData();
                return;
            }

            if(this.settlementIndex >= 0)
            {
                ref SettlementInfo settlementInfo = ref this.PinsSubset.GetData(this.settlementIndex);
                Dirtyfy();
            }
        }

        /// <summary>
        /// Overrides that skip the base call leave settlementIndex at -1, so Refresh and
        /// RefreshStamps would then skip the data.
        /// </summary>
        protected virtual void BindData(ref SettlementInfo settlementInfo, int index)
        {
            this.settlementGuid = settlementInfo.SimulationEntityGUID;
            this.settlementIndex = index;
            this.toggle.UITransform.InteractiveSelf = true;
        }

        /// <summary>
        /// Restores the unbound state: the toggle is not interactive, the GUID is zero and the
        /// index is -1.
        /// </summary>
        protected virtual void UnbindData()
        {
            this.toggle.UITransform.InteractiveSelf = false;
            this.settlementGuid = SimulationEntityGUID.Zero;
            this.settlementIndex = -1;
        }

        /// <summary>
        /// Child toggle and tooltip are loaded before base.Load and the handlers are attached after
        /// it; Unload detaches them before calling base.Unload.
        /// </summary>
        protected override void Load()
        {
            this.toggle.LoadIfNecessary();
            this.tradeRoadTooltip.LoadIfNecessary();

            base.Load();

            this.highlightStyleTagsListeners.Reload();

            this.toggle.Switch += this.Toggle_Switch;
            this.toggle.MouseEnter += this.Toggle_MouseEnter;
            this.toggle.MouseLeave += this.Toggle_MouseLeave;

            this.tradeRoadTooltip.Bind(TooltipUtils.TradeRoadNode, this.tradeRoadTooltipTarget);
        }

        protected override void Unload()
        {
            this.tradeRoadTooltip.Unbind(true);

            this.toggle.Switch -= this.Toggle_Switch;
            this.toggle.MouseEnter -= this.Toggle_MouseEnter;
            this.toggle.MouseLeave -= this.Toggle_MouseLeave;

            this.highlightStyleTagsListeners.Unload();

            base.Unload();
        }

        /// <summary>
        /// Rebuilding the stamps here clears their tags; RefreshStamps adds tags back only if the
        /// pin still reports Shown.
        /// </summary>
        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            this.RefreshStamps();
        }

        protected override void OnEndHide(bool instant)
        {
            base.OnEndHide(instant);

            OnVisibleFalse?.Invoke(this);
        }

        /// <summary>
        /// When bound, the shield and pin line take the owning empire's index and primary colour,
        /// and the tooltip is refilled. Stamps are refreshed in either case, so an unbound pin ends
        /// with cleared tags.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();

            if (this.settlementIndex >= 0)
            {
                ref SettlementInfo settlementInfo = ref this.PinsSubset.GetData(this.settlementIndex);
                this.shield.Refresh(settlementInfo.EmpireIndex);

                this.pinLineColorMixer.DynamicColor = Utils.GameUtils.GetEmpireColor((int)settlementInfo.EmpireIndex, EmpireColor.Primary);

                this.RefreshTradeRoadTooltip(ref settlementInfo);
            }

            this.RefreshStamps();
        }

        /// <summary>
        /// Tags are cleared on each loaded stamp first, so a hidden or unbound pin ends with no
        /// stamp tags. Otherwise both stamps get empire tags, plus the settlement status tag when
        /// that status is not empty. Only the toggle stamp gets the militarist action tag, and only
        /// when the tutorial snapshot names this settlement's GUID.
        /// </summary>
        private void RefreshStamps()
        {
            bool isShieldStampLoaded = this.shield.Stamp.IsLoaded;
            bool isToggleStampLoaded = this.toggle.Stamp.IsLoaded;

            if (isShieldStampLoaded)
            {
                this.shield.Stamp.ClearTags();
            }
            if (isToggleStampLoaded)
            {
                this.toggle.Stamp.ClearTags();
            }

            if (!this.Shown ||
                this.settlementIndex < 0)
            {
                return;
            }

            ref SettlementInfo settlementInfo = ref this.PinsSubset.GetData(this.settlementIndex);
            // EmpireInfo is indexed by the settlement's empire index, so that index must lie
            // inside the snapshot's array.
            ref EmpireInfo empireInfo = ref Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)settlementInfo.EmpireIndex];
            StaticString settlementStatus = TutorialHelper.GetSettlementStatusStaticString(settlementInfo.SettlementStatus);

            if (isShieldStampLoaded)
            {
                TutorialHelper.SetEmpireInfoTags(ref empireInfo, ref this.shield.Stamp, empireInfo.IsPeaceful);

                if (!StaticString.IsNullOrEmpty(settlementStatus))
                {
                    this.shield.Stamp.AddTag(settlementStatus);
                }
            }
            if (isToggleStampLoaded)
            {
                TutorialHelper.SetEmpireInfoTags(ref empireInfo, ref this.toggle.Stamp, empireInfo.IsPeaceful);

                if (!StaticString.IsNullOrEmpty(settlementStatus))
                {
                    this.toggle.Stamp.AddTag(settlementStatus);
                }

                if (Mercury.Interop.Snapshots.TutorialSnapshot.PresentationData.SettlementGUIDForWarmongerAbility == this.settlementGuid)
                {
                    this.toggle.Stamp.AddTag(TutorialTags.AffinityActionMilitaristAvailable);
                }
            }
        }

        private void RefreshTradeRoadTooltip(ref SettlementInfo settlementInfo)
        {
            this.RefreshTradeRoadTooltipTarget(ref settlementInfo);
            // Tells the tooltip its content changed after the target fields have been overwritten.
            this.tradeRoadTooltip.OnContentChanged();
        }

        private void RefreshTradeRoadTooltipTarget(ref SettlementInfo settlementInfo)
        {
            this.tradeRoadTooltipTarget.Title = settlementInfo.EntityName.ToString();
            this.tradeRoadTooltipTarget.Description = "%TradeRoadPathTypesLandTitle";
            this.tradeRoadTooltipTarget.TradeRoadCount = settlementInfo.TradeRoadCount;
            this.tradeRoadTooltipTarget.TradeRoadIndexes = settlementInfo.TradeRoadIndexes;
        }

        private void Toggle_MouseEnter(IUIControl source, Vector2 mousePosition)
        {
            Presentation.Presentation.PresentationFrontiersController.OnSettlementPinHoveredStart(this.SettlementGUID);
        }

        private void Toggle_MouseLeave(IUIControl source, Vector2 mousePosition)
        {
            Presentation.Presentation.PresentationFrontiersController.OnSettlementPinHoveredStop(this.SettlementGUID);
        }

        /// <summary>
        /// Only switching on has an effect: the interaction is reported to the tutorial controller
        /// with the toggle stamp, then the cursor changes to a settlement cursor for this
        /// settlement. PinsSubset is read at settlementIndex without a bound check, because
        /// UnbindData makes the toggle non-interactive.
        /// </summary>
        private void Toggle_Switch(IUIToggle source, bool state)
        {
            if (state)
            {
                ref SettlementInfo settlementInfo = ref this.PinsSubset.GetData(this.settlementIndex);
                Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.toggle.Stamp);
                Presentation.Presentation.PresentationCursorController.ChangeToSettlementCursor(settlementInfo.SimulationEntityGUID);
            }
        }
        #endregion
    }
}
