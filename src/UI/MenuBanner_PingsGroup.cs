/*
 * Shows one toggle item per ping content in the menu banner and keeps them in sync with the ping
 * snapshot and the presentation cursor. PostLoad builds and binds the items and the modal button
 * data, and PreUnload undoes it. OnPresentationStarted and OnPresentationShuttingDown subscribe to
 * and unsubscribe from cursor and snapshot events, which call Dirtyfy. Refresh then regroups
 * visible pings by content, skipping snapshot frames it has already processed, and pushes the
 * selected content to each item. Turning an item on opens a modal whose buttons pick a target
 * filter and switch to a ping cursor.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class MenuBanner_PingsGroup : UIPanel
    {
        [SerializeField]
        private MenuBanner_PingItem pingToggleItemSample;

        [SerializeField]
        private UITransform pingTogglesContainer;

        /// <summary>
        /// One button per PingTargetFilter value, built once in PostLoad and shared by every modal
        /// this panel opens.
        /// </summary>
        private MessageBoxButton.Data[] modalButtonsData;

        /// <summary>
        /// Indexed by the integer value of PingContent, so GetItem and the loops over the first
        /// three entries depend on PostLoad binding item i to (PingContent)i.
        /// </summary>
        private MenuBanner_PingItem[] pingItemPerContent;

        /// <summary>
        /// Max_None marks that no ping content is selected.
        /// </summary>
        private PingContent selectedPingContent = PingContent.Max_None;

        /// <summary>
        /// Snapshot frame last turned into item data, with -1 meaning none yet.
        /// </summary>
        private int lastSnapshotFrame;

        public void OnPresentationStarted()
        {
            lastSnapshotFrame = -1;
            // Unsubscribed in OnPresentationShuttingDown in reverse order; both handlers must stay
            // paired with these lines.
            Presentation.Presentation.PresentationCursorController.CursorChange += PresentationCursorController_CursorChange;
            Snapshots.PingSnapshot.PresentationDataChanged += Dirtyfy;
        }

        public void OnPresentationShuttingDown()
        {
            Snapshots.PingSnapshot.PresentationDataChanged -= Dirtyfy;
            Presentation.Presentation.PresentationCursorController.CursorChange -= PresentationCursorController_CursorChange;
        }

        public void PostLoad()
        {
            // ReserveChildren and GetComponentsInChildren are trusted to give at least three items
            // in content order.
            int pingContentCount = 3;
            pingTogglesContainer.ReserveChildren(pingContentCount, pingToggleItemSample.transform, "Item");
            pingItemPerContent = pingTogglesContainer.GetComponentsInChildren<MenuBanner_PingItem>();
            for (int i = 0; i < pingContentCount; i++)
            {
                pingItemPerContent[i].Bind((PingContent)i, this);
                pingItemPerContent[i].Switch += PingItem_Switch;
            }
            InitButtonsData();
        }

        public void PreUnload()
        {
            modalButtonsData = null;
            // The null check lets PreUnload run even when PostLoad never filled the array.
            int itemCount = pingItemPerContent?.Length ?? 0;
            for (int i = 0; i < itemCount; i++)
            {
                // Only bound items were subscribed in PostLoad, so only they are unsubscribed and
                // unbound.
                if (pingItemPerContent[i].IsBound)
                {
                    pingItemPerContent[i].Switch -= PingItem_Switch;
                    pingItemPerContent[i].Unbind();
                }
            }
            pingItemPerContent = null;
        }

        public void DirtyfyAndForceRefreshData()
        {
            // Clearing the frame stops RefreshPingItemsData from returning early when the snapshot
            // frame has not moved.
            lastSnapshotFrame = -1;
            Dirtyfy();
        }

        public void OnLocalEmpireChange(int empireIndex)
        {
            // Reads the selection back from the live cursor, so a ping cursor left active keeps
            // its content selected.
            PingCursor pingCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as PingCursor;
            if (pingCursor != null)
            {
                selectedPingContent = pingCursor.PingContent;
            }
            else
            {
                selectedPingContent = PingContent.Max_None;
            }
            DirtyfyAndForceRefreshData();
        }

        protected override bool IsReadyForShowing()
        {
            // Keeps the panel hidden until the ping snapshot has been refreshed once since the
            // presentation started.
            return base.IsReadyForShowing() && Snapshots.PingSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void Refresh()
        {
            base.Refresh();
            // Without a refreshed snapshot the items keep whatever state they had.
            if (Snapshots.PingSnapshot.HasBeenRefreshedSinceStarted)
            {
                RefreshPingItemsData();
                RefreshTogglesStates();
            }
        }

        private void InitButtonsData()
        {
            PingTargetFilter[] filters = Enum.GetValues(typeof(PingTargetFilter)) as PingTargetFilter[];
            int filterCount = filters.Length;
            Array.Resize(ref modalButtonsData, filterCount);
            for (int i = 0; i < filterCount; i++)
            {
                var filter = filters[i];
                var uIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(filter);
                // A missing UI mapper still yields a visible error text rather than a null
                // parameter.
                var text = TextUtils.StartLocalize("%PingPlacementModalWindowButtonDescription", 1).AddParam(uIMapper?.Description ?? TextUtils.ErrorText($"Missing UIMapper for enum {filter.GetType().Name}.{filter}")).Translate();
                modalButtonsData[i] = new MessageBoxButton.Data(uIMapper?.Title ?? TextUtils.ErrorText($"{filter}"),
                    text, () =>
                    {
                        // The lambda captures this iteration's filter but reads
                        // selectedPingContent when clicked, so one button array serves whichever
                        // item opened the modal.
                        MessageModalWindow_SelectTarget(selectedPingContent, filter);
                        return true;
                    },
                    new StaticString($"{filter}"),
                    false);
            }
        }

        private void RefreshPingItemsData()
        {
            PingSnapshot.Data data = Snapshots.PingSnapshot.PresentationData;
            // The same frame means the items already hold this data, so the rebuild is skipped.
            if (lastSnapshotFrame == data.Pings.Frame)
            {
                return;
            }
            lastSnapshotFrame = data.Pings.Frame;
            int pingContentCount = 3;
            // Every item is reset first, so contents with no visible ping end with tile -1 and an
            // empty list.
            for (int i = 0; i < pingContentCount; i++)
            {
                MenuBanner_PingItem menuBanner_PingItem = pingItemPerContent[i];
                menuBanner_PingItem.LocalEmpirePingTileIndex = -1;
                menuBanner_PingItem.ClearTileIndexList();
            }
            ref DiplomaticEmpireSummary summary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary;
            int ownerEmpireIndex = summary.OwnerEmpireIndex;
            int length = data.Pings.Length;
            for (int j = 0; j < length; j++)
            {
                ref PingInfo source = ref data.Pings.Data[j];
                if (source.PoolAllocationIndex >= 0 && GameUtils.IsPingVisibleBy(ref source, ref summary, true))
                {
                    MenuBanner_PingItem menuBanner_PingItem2 = GetItem(source.PingContent);
                    // Example: visible pings for one content at tiles 40 (local empire), 12 and 77
                    // give that item LocalEmpirePingTileIndex 40 and tiles 12 and 77 in its list.
                    // If the local empire had two such pings, the later one in the array would
                    // win.
                    if (source.SourceEmpireIndex == ownerEmpireIndex)
                    {
                        menuBanner_PingItem2.LocalEmpirePingTileIndex = source.TileIndex;
                    }
                    else
                    {
                        menuBanner_PingItem2.AddTileIndex(source.TileIndex);
                    }
                }
            }
        }

        private void RefreshTogglesStates()
        {
            int pingContentCount = 3;
            for (int i = 0; i < pingContentCount; i++)
            {
                // Each item gets the selected content, not a flag, and compares it with its own.
                pingItemPerContent[i].Refresh(selectedPingContent);
            }
        }

        private void MessageModalWindow_SelectTarget(PingContent pingContent, PingTargetFilter pingTarget)
        {
            var pingContentUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(pingContent);
            var pingTargetUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(pingTarget);
            // The cursor is changed before the instruction window is shown for it, and the
            // CursorChange handler then syncs the selection from that cursor.
            Presentation.Presentation.PresentationCursorController.ChangeToPingCursor(pingContent, pingTarget);
            UserInstructionWindow.ShowForCursor(
                TextUtils.StartLocalize("%PingPlacementInstruction", 2)
                .AddParam(pingContentUIMapper?.Title ?? pingContent.ToString())
                .AddParam(pingTargetUIMapper?.Description ?? pingTarget.ToString())
                .Translate($"Click to place your ping {pingContent} for target {pingTarget}."));
        }

        private bool MessageModalWindow_Dismiss()
        {
            // Clears the selection and calls Dirtyfy, returning true like the modal button
            // callbacks.
            selectedPingContent = PingContent.Max_None;
            Dirtyfy();
            return true;
        }

        private void PingItem_Switch(PingContent pingContent, bool state)
        {
            // Switching on selects the content and asks for a target filter through the modal.
            if (state)
            {
                selectedPingContent = pingContent;
                var uIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(pingContent);
                MessageModalWindow.ShowMessage(new MessageModalWindow.Message
                {
                    Title = uIMapper?.Title ?? TextUtils.ErrorText(pingContent.ToString()),
                    Description = "%PingPlacementModalWindowDescription",
                    Buttons = modalButtonsData,
                });
            }
            else if (pingContent == selectedPingContent)
            {
                selectedPingContent = PingContent.Max_None;
                Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
            }
            else
            {
                // Switching off any other content centres the camera on the local empire's ping
                // tile for it.
                Presentation.Presentation.PresentationCameraController.CenterCameraAt(GetItem(pingContent).LocalEmpirePingTileIndex);
            }
            Dirtyfy();
        }

        private void PresentationCursorController_CursorChange(Presentation.Cursor cursor)
        {
            PingContent pingContent = selectedPingContent;
            PingCursor pingCursor = cursor as PingCursor;
            if (pingCursor != null)
            {
                selectedPingContent = pingCursor.PingContent;
            }
            else
            {
                selectedPingContent = PingContent.Max_None;
            }
            // Dirtyfy is called only when the selection actually changed, so cursor changes
            // between unrelated cursors cost nothing.
            if (selectedPingContent != pingContent)
            {
                Dirtyfy();
            }
        }

        private MenuBanner_PingItem GetItem(PingContent pingContent)
        {
            // No range check: Max_None or any value past the third would fall outside the items
            // built in PostLoad.
            return pingItemPerContent[(int)pingContent];
        }
    }
}
