/*
 * Drives a map pin for a camp settlement by extending the base settlement pin with camp-only
 * visuals and a docket of camp actions. The base class calls the Load, BindData, Refresh,
 * UnbindData and Unload overrides, and each one forwards to the base and also updates the tooltip,
 * the docket, or the minor and emblematic groups. Refresh rereads the settlement entry from the
 * pins subset by SettlementIndex on every call. The pin also acts as the docket's client: docket
 * input reaches the explicit interface members below, which post simulation orders, move the
 * camera, open or hide the all-settlements window, or toggle a frontier highlight preview, all
 * keyed on the pin's settlement GUID.
 */
using Cyrotor.Graphics.Profiling;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    /// <summary>
    /// Represents a Camp Pin.
    /// </summary>
    public class CampPin : AbstractSettlementPin, CampPin_Docket.IClient
    {
        #region Fields

        [Header("Camp")]
        [SerializeField]
        private UITransform beingSettledGroup;
        [SerializeField]
        private UILabel beingSettlementDurationLabel;
        [SerializeField]
        private UITransform minorGroup;
        [SerializeField]
        private UITooltip minorCampPinCategoryPictoTooltip;
        [SerializeField]
        private UITransform emblematicGroup;
        [SerializeField]
        private CampPin_Docket docket;

        /// <summary>
        /// Fixed localization keys for the minor-camp picto tooltip, created once per pin and bound
        /// in every Load.
        /// </summary>
        private TitleAndDescription minorCampPinCategoryTooltipTarget = new TitleAndDescription("%MinorCampPinTitle", "%MinorCampPinDescription");

        #endregion

        #region Implementation of AbstractSettlementPin

        /// <inheritdoc/>
        protected override void Load()
        {
            // The tooltip is loaded before the base load and bound only after it, so Bind always
            // runs on a loaded tooltip.
            this.minorCampPinCategoryPictoTooltip.LoadIfNecessary();

            base.Load();

            this.minorCampPinCategoryPictoTooltip.Bind(TooltipUtils.TitleAndDescription, this.minorCampPinCategoryTooltipTarget);
        }

        /// <inheritdoc/>
        protected override void Unload()
        {
            // Unbinding before the base unload mirrors the order used in Load.
            this.minorCampPinCategoryPictoTooltip.Unbind(true);

            base.Unload();
        }

        /// <inheritdoc/>
        protected override void BindData(ref SettlementInfo settlementInfo, int index)
        {
            base.BindData(ref settlementInfo, index);

            // The pin passes itself as the docket's client, so later docket input calls back into
            // the interface members of this class.
            this.docket.Bind(ref settlementInfo, this);
        }

        /// <inheritdoc/>
        protected override void UnbindData()
        {
            this.docket.Unbind();
            // Refresh is the only other place that sets this group, so hiding it here keeps the
            // picto from staying visible while no settlement is bound.
            this.emblematicGroup.VisibleSelf = false;

            base.UnbindData();
        }

        /// <inheritdoc/>
        protected override void Refresh()
        {
            base.Refresh();

            int index = this.SettlementIndex;
            // A negative index means no settlement is bound, and then only the base refresh runs.
            if (index >= 0)
            {
                ref var info = ref this.PinsSubset.GetData(index);
                this.RefreshState(ref info);
                this.RefreshEmblematicPicto(ref info);

                // RefreshVisibility returns whether the Docket flag is set in the camp pins
                // config, so docket content is rebuilt only while the docket is shown.
                if (this.docket.RefreshVisibility(this.PinsSubset.GetPinsConfig<CampPinsConfig>().ConfigFlags))
                    this.docket.Refresh(ref info);
            }
        }

        #endregion

        #region CampPin_Docket.IClient implementation

        /// <summary>
        /// Looked up by the current index on every access and returned by ref, so the docket always
        /// reads the live subset entry; it is meaningful only while SettlementIndex is not
        /// negative.
        /// </summary>
        ref SettlementInfo CampPin_Docket.IClient.SettlementInfo => ref this.PinsSubset.GetData(this.SettlementIndex);

        void CampPin_Docket.IClient.SwitchAttachTerritoryMode(bool enable)
        {
            var allSettlementsWindow = WindowsUtils.GetWindow<AllSettlementsWindow>();

            var settlementGuid = this.SettlementGUID;
            // Enabling opens the window for this settlement, with the GUID cast to ulong and the
            // unicity popup suppressed; disabling hides the window fetched above.
            if (enable)
                AllSettlementsWindow.Show((ulong)settlementGuid, showUnicityPopupIfNecessary: false);
            else
                WindowsUtils.HideWindow(allSettlementsWindow, false);
        }

        void CampPin_Docket.IClient.StartPreviewAttachTerritory()
        {
            Presentation.Presentation.PresentationFrontiersController.StartHighlightAttachSettlementPreview(this.SettlementGUID);
        }

        void CampPin_Docket.IClient.StopPreviewAttachTerritory()
        {
            Presentation.Presentation.PresentationFrontiersController.StopHighlightAttachSettlementPreview();
        }

        void CampPin_Docket.IClient.RequestAttachCamp()
        {
            // The settlement cursor's settlement is the target city and this camp is the source;
            // any other cursor logs its type name, or "Null", and posts nothing.
            if (Presentation.Presentation.PresentationCursorController.CurrentCursor is SettlementCursor settlementCursor)
            {
                SandboxManager.PostOrder(new OrderAttachTerritoryToCity
                {
                    CampSettlementGUID = this.SettlementGUID,
                    CitySettlementGUID = settlementCursor.SettlementGUID
                });
            }
            else
                Diagnostics.LogError($"Invalid Cursor '{Presentation.Presentation.PresentationCursorController.CurrentCursor?.GetType().Name ?? "Null"}'");
        }

        void CampPin_Docket.IClient.FocusNextGivableCamp()
        {
            var data = Snapshots.GiveCampCursorSnapshot.PresentationData;
            var indexForCurrent = data.IndexOfSortedInfo(this.SettlementGUID);
            // Wraps to the first entry after the last one: with 3 sorted entries and the current
            // camp at index 2, the next index is (2 + 1) % 3 = 0.
            var indexForNext = (indexForCurrent + 1) % data.LocalEmpireSortedGiveCampInfo.Length;

            ref var next = ref data.LocalEmpireSortedGiveCampInfo.Data[indexForNext];

            // The sorted entry stores an index into the game snapshot's settlement table, which
            // supplies the tile the camera centers on.
            ref var settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[next.SettlementInfoIndex];
            Presentation.Presentation.PresentationCameraController.CenterCameraAt(settlementInfo.TileIndex);
        }

        void CampPin_Docket.IClient.RequestGiveCamp()
        {
            if (Presentation.Presentation.PresentationCursorController.CurrentCursor is GiveCampCursor giveCampCursor)
            {
                SandboxManager.PostOrder(new OrderGiveCampToMinorFaction
                {
                    ArmyGUID = giveCampCursor.ArmyGUID,
                    SettlementGUID = this.SettlementGUID
                });
                // After the order is posted, Back is called on the cursor that was matched above.
                Presentation.Presentation.PresentationCursorController.CurrentCursor.Back();
            }
            else
                Diagnostics.LogError($"Invalid Cursor '{Presentation.Presentation.PresentationCursorController.CurrentCursor?.GetType().Name ?? "Null"}'");
        }

        #endregion

        #region Internal

        private void RefreshState(ref SettlementInfo info)
        {
            // Any empire that is not major counts as minor here.
            bool isMinor = !GameUtils.IsMajorEmpire(info.EmpireIndex);
            bool isBeingSettled = info.SettlementStatus == Data.Simulation.SettlementStatuses.Camp;

            this.minorGroup.VisibleSelf = isMinor;
            // Both the being-settled group and the duration label's parent follow this flag. A
            // minor camp with status Camp shows both, with the remaining production turns as the
            // label; a major empire's camp, or a minor settlement with any other status, hides
            // both.
            bool isMinorBeingSettled = isMinor & isBeingSettled;
            this.beingSettledGroup.VisibleSelf = isMinorBeingSettled;
            this.beingSettlementDurationLabel.UITransform.Parent.VisibleSelf = isMinorBeingSettled;
            if (isMinorBeingSettled)
            {
                ref readonly var currentConstructionInfo = ref info.CurrentConstructionInfo;
                this.beingSettlementDurationLabel.Text = FormatUtils.FormatDuration(currentConstructionInfo.NumberOfRemainingProductionTurn);
            }
        }

        private void RefreshEmblematicPicto(ref SettlementInfo info)
        {
            bool displayEmblematic = false;
            // Only major empires can show the picto, and only when their faction's emblematic
            // extension is a FakeEmblematicCamp; minor camps always have it hidden.
            if (GameUtils.IsMajorEmpire(info.EmpireIndex))
            {
                FactionDefinition factionDefinition = GameUtils.GetFactionDefinition(info.EmpireIndex);
                displayEmblematic = factionDefinition.EmblematicExtensionDefinition != null && factionDefinition.EmblematicExtensionDefinition is Data.Simulation.FakeEmblematicCamp;
            }

            this.emblematicGroup.VisibleSelf = displayEmblematic;
        }

        #endregion
    }
}
