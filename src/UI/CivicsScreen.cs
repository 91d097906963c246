/*
 * Shows the local empire's civics as pooled items laid out in a container, with a link drawn from
 * each civic to the civic it requires, plus an influence stock readout with a tooltip and a choice
 * panel for the selected civic. Each civic snapshot update or god mode toggle marks the screen
 * dirty, and Refresh then redraws the influence labels, checks whether a revolution has just
 * ended, rebuilds the items and links in snapshot order, and marks the panel dirty. The civics
 * snapshot is started transiently in OnPreShow, showing waits for its first refresh, and it is
 * stopped in OnEndHide. currentCivicsItems and civicsItemIndexPerDefinitionName are kept in step
 * so a civic's item can be found by definition name.
 */
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Data.Simulation;
using UnityEngine;
using Cyrotor.Framework.Extensions;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    using static Cyrotor.Mercury.Interop.Snapshots;
    using static Cyrotor.Mercury.Presentation.Presentation;
    public class CivicsScreen : Windows.GameWindow
    {
        /// <summary>
        /// One drawn link: Source is the item of the required civic and Destination is the item of
        /// the civic that requires it.
        /// </summary>
        public struct LinkData
        {
            public CivicsItem Source;

            public CivicsItem Destination;
        }

        #region UI references

        [SerializeField]
        private UITransform influenceStockLabelGroup;

        [NonSerialized]
        private UILabel[] influenceStockLabels;

        [SerializeField]
        private UITooltip influenceStockTooltip;

        [SerializeField]
        private UIButton debugInfluenceStockButton;
        #endregion

        #region Civics items
        [Header("Civics Items")]
        [SerializeField]
        private UITransform civicsItemsContainer;

        [SerializeField]
        private CivicsItem civicsItemPrefab;

        /// <summary>
        /// Each item it loads is hidden and has its Click handler attached; unloading detaches the
        /// handler.
        /// </summary>
        private Pool<CivicsItem> civicsItemPool;

        public static readonly float UnplacedCivicsItemVerticalSpacing = 90f;

        /// <summary>
        /// Mutable static, reset to 80 at the start of every item rebuild.
        /// </summary>
        public static float UnplacedCivicsItemOffsetY = 80f;

        [SerializeField]
        private UITransform civicsLinksContainer;

        [SerializeField]
        private Transform civicsLinkPrefab;

        #endregion

        #region Misc
        [Header("Misc")]
        [SerializeField]
        private SquircleToggle editionModeToggle;

        [SerializeField]
        private CivicsChoicePanel civicsChoicePanel;

        [SerializeField]
        private UIButton closeButton;
        #endregion

        private CultureTooltipTarget influenceStockTooltipTarget = new CultureTooltipTarget();

        /// <summary>
        /// Definition name to position in currentCivicsItems; during a rebuild, entries not yet
        /// visited still hold positions from the previous rebuild.
        /// </summary>
        private Dictionary<StaticString, int> civicsItemIndexPerDefinitionName = new Dictionary<StaticString, int>();

        private List<CivicsItem> currentCivicsItems = new List<CivicsItem>();

        /// <summary>
        /// Rebuilt from the snapshot after every item rebuild, and drawn by RefreshLinks in the
        /// same order as the container's link children.
        /// </summary>
        private ListOfStruct<LinkData> linkDatas = new ListOfStruct<LinkData>();

        private List<UITransform> allCivicsLinks = new List<UITransform>();

        /// <summary>
        /// Read and cleared in OnEndShow, so a requested civic is opened at most once per call.
        /// </summary>
        private StaticString civicsToOpenOnShow = StaticString.Empty;

        /// <summary>
        /// Created on first use and kept for later revolution-over messages.
        /// </summary>
        private MessageModalWindow.Message? revolutionOverMessage = null;

        /// <summary>
        /// Revolution state seen at the last refresh; comparing it with the current state shows a
        /// revolution has just ended.
        /// </summary>
        private bool wasInRevolution = false;

        #region Public API

        /// <summary>
        /// The civic is opened when the screen finishes showing; names not among the current items
        /// are ignored.
        /// </summary>
        public void OpenCivicsOnShow(StaticString civicsName)
        {
            civicsToOpenOnShow = civicsName;
        }

        #endregion

        #region Event handling

        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }

            // An exit event closes only the choice panel while it is open, and returning true
            // consumes it.
            if (inputEvent.IsExitEvent() && civicsChoicePanel.Shown)
            {
                civicsChoicePanel.Hide();
                return true;
            }
            return false;
        }

        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);

            // Points the influence tooltip at the new local empire and asks it to refresh its
            // content.
            ref readonly EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

            influenceStockTooltipTarget.EmpireGUID = currentEmpireInfo.SimulationEntityGuid;
            influenceStockTooltipTarget.CultureIndex = currentEmpireInfo.EmpireIndex;
            influenceStockTooltip.OnContentChanged();
        }

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            // Retrieve some data...
            CivicsScreenSnapshot.Start(CivicsScreenSnapshot.ActivationFlags.Transient);
            // Yields one frame at a time until the snapshot has fresh data, so the rebuild below
            // never reads stale civic info.
            while (!CivicsScreenSnapshot.HasBeenRefreshedSinceStarted)
            {
                yield return null;
            }

            // Sets the revolution baseline so the first Refresh does not report an ending that
            // happened before the presentation started.
            wasInRevolution = Utils.GameUtils.GetCurrentEmpireInfo().IsInRevolution;

            // Refresh civics items
            RefreshCivicsItems();

            CivicsScreenSnapshot.Stop(CivicsScreenSnapshot.ActivationFlags.Transient);
        }

        public override void OnPresentationShuttingDown()
        {
            wasInRevolution = false;

            base.OnPresentationShuttingDown();
        }

        /// <summary>
        /// Child controls are loaded before base.Load, the label lookup, the tooltip binding and
        /// the event subscriptions that follow.
        /// </summary>
        protected override void Load()
        {
            (editionModeToggle as IUIBehaviour).LoadIfNecessary();
            (closeButton as IUIBehaviour).LoadIfNecessary();
            (influenceStockLabelGroup as IUIBehaviour).LoadIfNecessary();
            (influenceStockTooltip as IUIBehaviour).LoadIfNecessary();
            (debugInfluenceStockButton as IUIBehaviour).LoadIfNecessary();

            base.Load();

            // Every label under the group gets the same influence text on each refresh.
            influenceStockLabels = influenceStockLabelGroup.GetComponentsInChildren<UILabel>();

            civicsItemPool.Load(civicsItemsContainer, civicsItemPrefab, LoadCivicsItem, UnloadCivicsItem);

            influenceStockTooltip.Bind(TooltipUtils.CultureEmpire, influenceStockTooltipTarget);

            editionModeToggle.Switch += EditionModeToggle_Switch;
            closeButton.LeftClick += CloseButton_LeftClick;
            debugInfluenceStockButton.LeftClick += DebugInfluenceStockButton_LeftClick;
        }

        protected override void Unload()
        {
            editionModeToggle.Switch -= EditionModeToggle_Switch;
            closeButton.LeftClick -= CloseButton_LeftClick;
            debugInfluenceStockButton.LeftClick -= DebugInfluenceStockButton_LeftClick;

            influenceStockTooltip.Unbind();

            civicsItemPool.Unload();
            influenceStockLabels = null;

            base.Unload();
        }

        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();

            // Post load data
            civicsChoicePanel.PostLoad();
            // Falls back to error text for the tooltip title and description when no culture
            // mapper exists.
            UIMapper influenceUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIResourceType.Culture);
            if (influenceUIMapper != null)
            {
                influenceStockTooltipTarget.Title = influenceUIMapper.Title;
                influenceStockTooltipTarget.Description = influenceUIMapper.Description;
            }
            else
            {
                influenceStockTooltipTarget.Title = Utils.TextUtils.ErrorText("Influence");
                influenceStockTooltipTarget.Description = Utils.TextUtils.ErrorText("Missing UIMapper");
            }
        }

        /// <summary>
        /// Clears the tooltip target and lets the choice panel release its data before the base
        /// teardown.
        /// </summary>
        protected override void PreUnload()
        {
            influenceStockTooltipTarget.Clear();
            civicsChoicePanel.PreUnload();
            base.PreUnload();
        }

        protected override void OnPreShow()
        {
            base.OnPreShow();

            // Paired with the Stop in OnEndHide; IsReadyForShowing holds the show until this
            // activation has produced a refresh.
            CivicsScreenSnapshot.Start(CivicsScreenSnapshot.ActivationFlags.Transient);
        }

        protected override bool IsReadyForShowing()
        {
            return base.IsReadyForShowing() && CivicsScreenSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            var civicsScreenSnapshot = CivicsScreenSnapshot;
            // Any civics or game snapshot change marks the screen dirty; OnBeginHide removes these
            // handlers in the same order.
            civicsScreenSnapshot.PresentationDataChanged += Dirtyfy;

            var gameSnapshot = GameSnapshot;
            gameSnapshot.PresentationDataChanged += Dirtyfy;

            GodMode.Toggled += GodMode_Toggled;

            PresentationTutorialController.SetScreenDomain(TutorialDomain.ScreenCivics);
        }

        protected override void OnEndShow(bool instant)
        {
            base.OnEndShow(instant);

            // Registered only once showing has finished and removed at the very start of hiding.
            UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);

            // The requested civic is opened through the same handler as a click, after items exist
            // and the screen is fully shown.
            if (!StaticString.IsNullOrEmpty(civicsToOpenOnShow))
            {
                // This can return null if the name is not among the current items;
                // no civic is opened then.
                CivicsItem civicsItem = FindCivicItem(civicsToOpenOnShow);
                if (civicsItem != null)
                {
                    CivicsItem_Click(civicsItem);
                }
                civicsToOpenOnShow = StaticString.Empty;
            }
        }

        protected override void OnBeginHide(bool instant)
        {
            // Undoes OnBeginShow's registrations before the base hide runs, so no snapshot or god
            // mode event dirties a hiding screen.
            UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);

            PresentationTutorialController.UnsetScreenDomain(TutorialDomain.ScreenCivics);
            PresentationTutorialController.UnsetScreenDomain(TutorialDomain.CivicsRunningTraditionDialog);

            var civicsScreenSnapshot = CivicsScreenSnapshot;
            civicsScreenSnapshot.PresentationDataChanged -= Dirtyfy;

            var gameSnapshot = GameSnapshot;
            gameSnapshot.PresentationDataChanged -= Dirtyfy;

            GodMode.Toggled -= GodMode_Toggled;

            // Make sure to close sub windows, and revert UI tab data to default
            civicsChoicePanel.Hide(instant);
            // The panel is hidden and unbound, so the next show starts with no civic selected.
            civicsChoicePanel.Unbind();

            base.OnBeginHide(instant);
        }

        protected override void OnEndHide(bool instant)
        {
            CivicsScreenSnapshot.Stop(CivicsScreenSnapshot.ActivationFlags.Transient);

            // Stops the availability effect on every civics item under the container, including
            // any not in currentCivicsItems.
            CivicsItem[] civicsItems = civicsItemsContainer.GetComponentsInChildren<CivicsItem>();

            for (int i = 0, count = civicsItems?.Length ?? 0; i < count; i++)
            {
                civicsItems[i]?.StartOrStopCivicsAvailableFx(false);
            }

            base.OnEndHide(instant);
        }

        /// <summary>
        /// Influence and revolution state are read from the same current empire info before items,
        /// links and the choice panel are rebuilt.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();

            ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

            RefreshInfluenceStock(ref currentEmpireInfo);

            RefreshRevolutionModal(ref currentEmpireInfo);

            RefreshCivicsItems();
            (civicsChoicePanel as UIContainer).Dirtyfy();
        }

        #endregion

        #region Shortcuts

        /// <summary>
        /// Toggles the screen: a shown screen is hidden; a hidden one is shown only if the banner's
        /// society button and civics access allow it.
        /// </summary>
        [PresentationShortcut(PresentationGameShortcut.ShortcutCivicScreen, "Presentation.Game.{0}")]
        private static void ShortcutCivicScreen()
        {
            CivicsScreen civicsScreen = WindowsUtils.GetWindow<CivicsScreen>();

            bool shouldShowSociety = !civicsScreen.Shown;

            if (shouldShowSociety)
            {
                shouldShowSociety &= ControlBanner.CanShowSocietyButton() && ControlBannerSocietyPopup.CanGoToCivicsScreen(out _);
            }
            
            WindowsUtils.UpdateWindowVisibility(civicsScreen, shouldShowSociety, false);
        }

        #endregion

        #region Civics item

        /// <summary>
        /// Pooled items start hidden; RefreshCivicsItems shows them when it binds them to a civic.
        /// </summary>
        private void LoadCivicsItem(CivicsItem item)
        {
            item.UITransform.VisibleSelf = false;
            item.Click += CivicsItem_Click;
        }

        private void UnloadCivicsItem(CivicsItem item)
        {
            item.Click -= CivicsItem_Click;
        }

        #endregion

        #region Influence stock

        /// <summary>
        /// Writes the signed influence stock to every label and passes both stock and net to the
        /// tooltip.
        /// </summary>
        private void RefreshInfluenceStock(ref EmpireInfo currentEmpireInfo)
        {
            string influenceStockText = Utils.FormatUtils.FormatAmount(currentEmpireInfo.InfluenceStock, displaySign: true);

            for (int i = 0, count = influenceStockLabels?.Length ?? 0; i < count; i++)
            {
                influenceStockLabels[i].Text = influenceStockText;
            }

            influenceStockTooltipTarget.CultureStock = currentEmpireInfo.InfluenceStock;
            influenceStockTooltipTarget.CultureNet = currentEmpireInfo.InfluenceNet;
            influenceStockTooltip.OnContentChanged();
        }

        #endregion

        #region Refreshing

        /// <summary>
        /// Reorders and reuses items so that currentCivicsItems matches the snapshot's civic order,
        /// binds pool items for new civics and releases items for civics that are gone.
        /// </summary>
        private void RefreshCivicsItems()
        {
            UnplacedCivicsItemOffsetY = 80;

            int localEmpireIndex = GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            CivicInfo[] civicInfo = CivicsScreenSnapshot.PresentationData.CivicInfo;

            int civicInfoCount = civicInfo.Length;
            int currentCivicsIndex = 0;
            for (int i = 0; i < civicInfoCount; i++)
            {
                ref CivicInfo civicsData = ref civicInfo[i];
                CivicsItem civicsItem = null;

                // Since the data might be out of order the we have to take these steps...
                if (civicsItemIndexPerDefinitionName.TryGetValue(civicsData.CivicDefinitionName, out int civicsItemIndex))
                {
                    // Each earlier pass inserted one item at the front section, shifting every old
                    // item right by currentCivicsIndex. Example: old [A,B,C], data order B,A,C: B
                    // at 1+0 gives [B,A,null,C]; A at 0+1 is found at 1, giving [B,A,null,null,C];
                    // C at 2+2 is found at 4.
                    civicsItemIndex += currentCivicsIndex;

                    // It's already in the list so get it...
                    civicsItem = currentCivicsItems[civicsItemIndex];
                    // Emptying the old slot stops ReleaseCivicsItems from unbinding an item that
                    // was reused.
                    currentCivicsItems[civicsItemIndex] = null;
                }
                else
                {
                    // Create and bind the item...
                    civicsItem = civicsItemPool.GetOrCreateItem();
                    civicsItem.Bind(ref civicsData, localEmpireIndex);
                    civicsItem.UITransform.VisibleSelf = true;
                }

                civicsItem.Refresh(ref civicsData, localEmpireIndex);

                currentCivicsItems.Insert(currentCivicsIndex, civicsItem);
                // Overwrites the old position with the new one, so after the loop the map matches
                // the first civicInfoCount list entries.
                civicsItemIndexPerDefinitionName[civicsData.CivicDefinitionName] = currentCivicsIndex;

                currentCivicsIndex++;
            }

            // Everything from civicInfoCount onward is a null emptied slot or an item whose civic
            // left the snapshot.
            ReleaseCivicsItems(currentCivicsIndex);

            RebuildLinksData();
            RefreshLinks();
        }

        private void RefreshRevolutionModal(ref EmpireInfo currentEmpireInfo)
        {
            // Shows the revolution-over message only when the revolution state goes from true to
            // false between two refreshes.
            if (wasInRevolution && !currentEmpireInfo.IsInRevolution)
            {
                revolutionOverMessage ??= new MessageModalWindow.Message
                {
                    Title = "%CivicsScreenRevolutionIsOverTitle",
                    Description = "%CivicsScreenRevolutionIsOverDescription",
                    Buttons = new MessageBoxButton.Data[]
                    {
                        new MessageBoxButton.Data(MessageBox.Choice.Ok, showSticky: true)
                    }
                };

                MessageModalWindow.ShowMessage(revolutionOverMessage.Value);
            }

            wasInRevolution = currentEmpireInfo.IsInRevolution;
        }

        /// <summary>
        /// This releases all the civicsItems that are stored in the <see cref="currentCivicsItems"/> list starting at
        /// the given index.
        /// </summary>
        /// <param name="startingIndex"></param>
        private void ReleaseCivicsItems(int startingIndex = 0)
        {
            // Non-null entries lose their map entry and are hidden and unbound before the whole
            // tail is cut from the list.
            int currentCivicsItemsCount = currentCivicsItems.Count;

            for (int i = startingIndex; i < currentCivicsItemsCount; i++)
            {
                CivicsItem civicsItem = currentCivicsItems[i];

                if (civicsItem != null)
                {
                    civicsItemIndexPerDefinitionName.Remove(civicsItem.CivicDefinitionName);
                    civicsItem.UITransform.VisibleSelf = false;
                    civicsItem.Unbind();
                }
            }

            currentCivicsItems.RemoveRange(startingIndex, currentCivicsItemsCount - startingIndex);
        }

        /// <summary>
        /// Uses NecessaryCivicIndex as a position in the snapshot's civic array; negative values
        /// mean the civic requires nothing and get no link.
        /// </summary>
        private void RebuildLinksData()
        {
            linkDatas.Clear();

            CivicInfo[] civicsInfos = CivicsScreenSnapshot.PresentationData.CivicInfo;
            int civicsInfoCount = civicsInfos.Length;

            for (int i = 0; i < civicsInfoCount; i++)
            {
                ref readonly CivicInfo sourceCivicInfo = ref civicsInfos[i];
                int destinationCivicInfosIndex = sourceCivicInfo.NecessaryCivicIndex;

                if (destinationCivicInfosIndex >= 0)
                {
                    ref readonly CivicInfo destinationCivicInfo = ref civicsInfos[destinationCivicInfosIndex];

                    CivicsItem source = FindCivicItem(sourceCivicInfo.CivicDefinitionName);
                    CivicsItem destination = FindCivicItem(destinationCivicInfo.CivicDefinitionName);

                    // A link is recorded only when both civics have an item in the map.
                    if (source != null && destination != null)
                    {
                        LinkData linkData;
                        linkData.Source = destination;
                        linkData.Destination = source;
                        linkDatas.Add(ref linkData);
                    }
                }
            }
        }

        private void RefreshLinks()
        {
            // Counted before ReserveChildren, so links left from a previous longer list can be
            // hidden below.
            int previousLinkCount = civicsLinksContainer.Children.Count;
            int currentLinkCount = linkDatas.Length;
            civicsLinksContainer.ReserveChildren(currentLinkCount, civicsLinkPrefab, "CivicsLink");
            ref PerformanceList<UITransform> civicLinks = ref civicsLinksContainer.Children;

            int i;
            for (i = 0; i < currentLinkCount; i++)
            {
                BindCivicsLink(civicLinks.Data[i], ref linkDatas.Data[i]);
            }

            // Example: with 5 children before and 3 links now, children 0 to 2 are bound and 3 and
            // 4 are hidden.
            for (; i < previousLinkCount; i++)
            {
                UnbindCivicsLink(civicLinks.Data[i]);
            }
        }

        /// <summary>
        /// Draws a straight two-point path from the required civic's item to the dependent civic's
        /// item at their current positions.
        /// </summary>
        private void BindCivicsLink(UITransform civicsLink, ref LinkData linkData)
        {
            UIPath uiPath = civicsLink.GetComponent<UIPath>();

            uiPath.ControlPoints = new PathControlPoint[]
            {
                new PathControlPoint
                {
                     Position = linkData.Source.UITransform.Position.xy()
                },
                new PathControlPoint
                {
                     Position = linkData.Destination.UITransform.Position.xy()
                }
            };

            // The toggle is on when the dependent civic is Enacted or Researched, and off
            // otherwise.
            bool isLinkVisible = linkData.Destination.CivicsStatus == CivicStatuses.Enacted || linkData.Destination.CivicsStatus == CivicStatuses.Researched;
            uiPath.GetComponent<UIToggle>().State = isLinkVisible;
            civicsLink.UITransform.VisibleSelf = true;
        }

        private void UnbindCivicsLink(UITransform civicsLink)
        {
            civicsLink.UITransform.VisibleSelf = false;
        }

        #endregion

        #region From children

        /// <summary>
        /// Map lookup into currentCivicsItems; null when the name has no entry.
        /// </summary>
        private CivicsItem FindCivicItem(StaticString definitionName)
        {
            int civicsItemIndexInCurrentCivicsItems = -1;
            if (!civicsItemIndexPerDefinitionName.TryGetValue(definitionName, out civicsItemIndexInCurrentCivicsItems))
            {
                return null;
            }

            return currentCivicsItems[civicsItemIndexInCurrentCivicsItems];
        }

        /// <summary>
        /// Searches the container's children by definition name instead of the map, and logs an
        /// error before returning null when none matches.
        /// </summary>
        private CivicsItem GetCivicsItem(StaticString civicsName)
        {
            foreach (CivicsItem civicsItem in civicsItemsContainer.GetChildren<CivicsItem>(true))
            {
                if (civicsItem.CivicDefinitionName == civicsName)
                {
                    return civicsItem;
                }
            }
            Diagnostics.LogError("Could not find CivicsItem for civics '{0}'", civicsName);

            return null;
        }

        private void CivicsItem_Click(CivicsItem civicsItem)
        {
            // The panel is hidden instantly and unbound before being bound to the clicked civic.
            civicsChoicePanel.Hide(instant: true);
            civicsChoicePanel.Unbind();

            // The panel is bound by reference to the civic's entry in the snapshot array, found by
            // the item's definition name.
            int civicInfoIndex = CivicsScreenSnapshot.PresentationData.IndexOfCivicInfo(civicsItem.CivicDefinitionName);
            civicsChoicePanel.Bind(ref CivicsScreenSnapshot.PresentationData.CivicInfo[civicInfoIndex], GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);

            civicsChoicePanel.Show();
        }

        /// <summary>
        /// Redraws every link at most once when the given item is an end of any recorded link.
        /// </summary>
        private void CivicsItem_PositionEdition(CivicsItem civicsItem)
        {
            // If civics item is one end of a link we refresh the links
            for (int i = linkDatas.Length, j = 0; j < i; j++)
            {
                LinkData linkData = linkDatas.Data[j];
                if (linkData.Source == civicsItem || linkData.Destination == civicsItem)
                {
                    RefreshLinks();
                    break;
                }
            }
        }

        #endregion

        #region From snapshot

        /// <summary>
        /// God mode changes mark the whole screen dirty.
        /// </summary>
        private void GodMode_Toggled(bool godModeEnabled)
        {
            Dirtyfy();
        }

        #endregion

        #region Misc

        private void EditionModeToggle_Switch(IUIToggle toggle, bool value)
        {
        }

        /// <summary>
        /// Hides this window without the instant flag.
        /// </summary>
        private void CloseButton_LeftClick(IUIButton source)
        {
            WindowsUtils.HideWindow(this, false);
        }

        private void DebugInfluenceStockButton_LeftClick(IUIButton source)
        {
            // The influence order is posted only when god mode is on.
            if (GodMode.Enabled)
            {
                int cheatAmount = CheatUtils.GetCheatAmount(500, 10);
                OrderGainInfluence influenceOrder = new()
                {
                    Gain = cheatAmount
                };
                SandboxManager.PostOrder(influenceOrder);
            }
        }

        #endregion
    }
}
