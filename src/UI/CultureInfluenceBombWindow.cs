/*
 * Floating panel showing which beliefs influence the territory under the cultural-affinity cursor.
 * It appears only while that cursor is active, and Refresh reads the cursor's selected territory.
 * It collects every belief whose relative influence is at least Epsilon, sorts them strongest
 * first, and fills as many fixed slots as fit the table width, showing the etc marker when some do
 * not fit. The panel is placed at the screen position of the territory's visual-center tile and
 * re-placed every frame so it follows the camera. The lastTerritoryIndex and lastTileIndex caches
 * avoid rebuilding when nothing changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Windows;
using Utils = Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class CultureInfluenceBombWindow : GameWindow
    {
        #region Private Types

        /// <summary>
        /// One belief's entry in the influence list; sorting reorders these, and BeliefIndex is
        /// what the item uses to pick its icon and color.
        /// </summary>
        internal struct InfluenceData
        {
            #region Fields

            public int BeliefIndex;
            public FixedPoint Influence;

            #endregion
        }

        #endregion

        #region Fields

        [SerializeField] private UIShowable contentShowable = null;
        [SerializeField] private UITransform contentGroup = null;
        [SerializeField] private UITransform backgroundGroup = null;

        [SerializeField] private UILabel influencerLabel = null;

        [SerializeField] private UITable1D influenceItemsTable = null;
        [SerializeField] private CultureInfluenceBombWindow_InfluenceItem influenceItemSample = null;

        [SerializeField] private UITransform etcGroup = null;

        [SerializeField] private float bottomPadding = 36f;

        /// <summary>
        /// Number of item slots that fit in the table, computed once in PostLoad; -1 until then.
        /// </summary>
        private int numberOfInfluenceItems = -1;

        private CultureInfluenceBombWindow_InfluenceItem[] allInfluenceItems = null;
        private InfluenceData[] allInfluenceData = null;

        /// <summary>
        /// Held only while the active cursor is a CulturalAffinityAbilitySocietyCursor; Refresh
        /// dereferences it unchecked.
        /// </summary>
        private CulturalAffinityAbilitySocietyCursor cursor = null;

        /// <summary>
        /// Territory last bound, or -1 to force a rebuild on the next Refresh.
        /// </summary>
        private int lastTerritoryIndex = -1;
        /// <summary>
        /// Tile used for positioning; while it is -1 the per-frame repositioning stops.
        /// </summary>
        private int lastTileIndex = -1;



        private Cyrotor.Graphics.CameraGraphicService cameraGraphicsService = null;

        #endregion

        #region Public Methods

        /// <summary>
        /// The camera service is fetched after presentation start; RefreshPosition needs it for
        /// world-to-screen projection.
        /// </summary>
        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            this.cameraGraphicsService = Cyrotor.Graphics.RenderContextAccess.GetInstance<Cyrotor.Graphics.CameraGraphicService>();
        }

        public override void OnPresentationShuttingDown()
        {
            this.cameraGraphicsService = null;

            base.OnPresentationShuttingDown();
        }

        /// <summary>
        /// Subscribes when a matching cursor becomes active and unsubscribes when any other cursor
        /// replaces it. While one matching cursor is held, a new matching cursor is ignored.
        /// </summary>
        public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
        {
            base.OnCursorChange(cursor);

            if (cursor is CulturalAffinityAbilitySocietyCursor typedCursor)
            {
                if (this.cursor == null)
                {
                    this.cursor = typedCursor;
                    this.cursor.HoveredTerritoryChanged += Dirtyfy;
                }
            }
            else
            {
                if (this.cursor != null)
                {
                    this.cursor.HoveredTerritoryChanged -= Dirtyfy;
                    this.cursor = null;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Slot count uses n*itemWidth + (n-1)*spacing &lt;= width - 2*margin, hence the added
        /// spacing. For example, width 300, margin 10, spacing 8 and item 40 give (300-20+8)/48 = 6
        /// slots. The children are reserved from the sample before they are collected into
        /// allInfluenceItems.
        /// </summary>
        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();

            // Reserve influenceItems (computed)
            float width = this.influenceItemsTable.UITransform.Width;
            float margin = this.influenceItemsTable.Margin;
            float spacing = this.influenceItemsTable.Spacing;

            float itemWidth = this.influenceItemSample.UITransform.Width;
            this.numberOfInfluenceItems = Mathf.FloorToInt((width - 2 * margin + spacing) / (itemWidth + spacing));

            yield return this.influenceItemsTable.UITransform.DoReserveChildren(this.numberOfInfluenceItems, this.influenceItemSample.transform, "Item");

            // Other
            this.allInfluenceItems = this.influenceItemsTable.GetComponentsInChildren<CultureInfluenceBombWindow_InfluenceItem>();
        }

        protected override void PreUnload()
        {
            this.allInfluenceItems = null;
            base.PreUnload();
        }

        /// <summary>
        /// Clearing both caches makes the next Refresh rebind even if the same territory is still
        /// selected.
        /// </summary>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            this.lastTerritoryIndex = -1;
            this.lastTileIndex = -1;
        }

        /// <summary>
        /// Repositions every frame while a tile is known, so the panel follows the camera.
        /// </summary>
        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();

            if (this.lastTileIndex >= 0)
            {
                RefreshPosition();
            }
        }

        /// <summary>
        /// Skips all work when the territory is unchanged and hides the content when none is
        /// selected. Otherwise it binds the territory and places the panel at its visual-center
        /// tile.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();

            // Check if refresh needed
            int territoryIndex = this.cursor.SelectedTerritoryIndex;

            if (territoryIndex == this.lastTerritoryIndex)
            {
                return;
            }

            this.lastTerritoryIndex = territoryIndex;

            // Hide if no territory
            if (territoryIndex < 0)
            {
                this.contentShowable.Hide();
                return;
            }

            // If couldn't bind faction, hide and save for next time
            if (TryBindTerritory(territoryIndex) == false)
            {
                this.lastTerritoryIndex = territoryIndex;
                this.lastTileIndex = -1;
            }

            // Setup position
            this.lastTerritoryIndex = territoryIndex;
            this.lastTileIndex = Snapshots.GameSnapshot.PresentationData.TerritoryInfo[territoryIndex].VisualCenter.ToTileIndex();
            RefreshPosition();
        }

        /// <summary>
        /// Sorts by influence, highest first, with the lower belief index first on ties. For
        /// example, (1, 0.3), (0, 0.3), (2, 0.5) sorts to 2, 0, 1.
        /// </summary>
        private static int SortInfluenceData(InfluenceData lhs, InfluenceData rhs)
        {
            int result = -lhs.Influence.CompareTo(rhs.Influence);
            if (result == 0)
            {
                result = lhs.BeliefIndex.CompareTo(rhs.BeliefIndex);
            }

            return result;
        }

        /// <summary>
        /// Returns false and hides when the territory has no influencer. Otherwise it fills the
        /// label, the list and the etc marker. Hide(true) followed by Show restarts the show from
        /// hidden. Height is measured after Show and applied to both the showable and the
        /// background, with bottomPadding added.
        /// </summary>
        private bool TryBindTerritory(int territoryIndex)
        {
            int empireIndex = Snapshots.SocietyCursorSnapshot.PresentationData.BeliefInfoPerTerritory.Data[territoryIndex].InfluencerBeliefIndex;
            if (empireIndex < 0)
            {
                // No influencer, hide widget
                this.contentShowable.Hide();
                return false;
            }

            // Refresh label
            this.influencerLabel.Text = Utils.GameUtils.GetEmpireName(empireIndex);

            // Refresh data
            int numberOfData = RefreshData(territoryIndex);
            int numberOfItems = RefreshItems(numberOfData);

            // Setup etc
            this.etcGroup.VisibleSelf = numberOfItems < numberOfData;

            // Refresh content
            this.contentShowable.Hide(true);
            this.contentShowable.Show();
            float contentHeight = this.contentGroup.Height + this.bottomPadding;
            this.contentShowable.UITransform.Height = contentHeight;
            this.backgroundGroup.Height = contentHeight;
            return true;
        }

        /// <summary>
        /// The array is grown or shrunk to the belief count and cleared, so kept entries fill its
        /// front. Beliefs below Epsilon are dropped, and the count of kept entries is returned.
        /// </summary>
        private int RefreshData(int territoryIndex)
        {
            int numberOfBeliefs = Snapshots.SocietyCursorSnapshot.PresentationData.BeliefCount;

            Array.Resize(ref this.allInfluenceData, numberOfBeliefs);
            Array.Clear(this.allInfluenceData, 0, numberOfBeliefs);

            // Setup all influenceData
            int numberOfData = 0;
            for (int i = 0; i < numberOfBeliefs; ++i)
            {
                FixedPoint beliefInfluence = Snapshots.SocietyCursorSnapshot.PresentationData.GetRelativeBeliefInfluence(i, territoryIndex);
                if (beliefInfluence >= FixedPoint.Epsilon)
                {
                    this.allInfluenceData[numberOfData++] = new InfluenceData()
                    {
                        BeliefIndex = i,
                        Influence = beliefInfluence
                    };
                }
            }

            // Sort based on influence
            Array.Sort(this.allInfluenceData, SortInfluenceData);

            return numberOfData;
        }

        /// <summary>
        /// Shows min(slots, data) items and hides the remaining slots. With 6 slots and 9 entries,
        /// 6 are shown and TryBindTerritory turns on the etc marker. With 6 slots and 2 entries, 2
        /// are shown and 4 hidden.
        /// </summary>
        private int RefreshItems(int numberOfData)
        {
            // Setup all items
            int numberOfVisibleItems = Mathf.Min(this.numberOfInfluenceItems, numberOfData);
            for (int i = 0; i < numberOfVisibleItems; ++i)
            {
                if (i >= numberOfData)
                {
                    break;
                }

                this.allInfluenceItems[i].Refresh(this.allInfluenceData[i].BeliefIndex, this.allInfluenceData[i].Influence);
                this.allInfluenceItems[i].UITransform.VisibleSelf = true;
            }

            for (int i = numberOfVisibleItems; i < this.numberOfInfluenceItems; ++i)
            {
                this.allInfluenceItems[i].UITransform.VisibleSelf = false;
            }
            return numberOfVisibleItems;
        }

        /// <summary>
        /// Projects the cached tile through the current camera; requires lastTileIndex to be valid
        /// and the camera service set.
        /// </summary>
        private void RefreshPosition()
        {
            this.contentShowable.UITransform.Position2D = UI.Helpers.PositioningUtils.ComputeScreenPosition(this.lastTileIndex, this.cameraGraphicsService.Camera);
        }

        #endregion
    }
}
