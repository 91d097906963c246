/*
 * Shows a horizontally scrolling technology tree and drives both its layout and its research-queue
 * clicks. When the presentation starts, an async request fetches all technologies and eras for the
 * local empire. DoBindAll then places one pooled item per displayed technology on a grid taken
 * from each technology's UI mapper, records every era's horizontal extent, binds prerequisite
 * links, era separators, era numbers and the era header, and sorts the positions by x. While the
 * window is shown, causeOfMove records what is moving the content group's x: a drag, inertia, a
 * scroll, or an era or technology pick. SpecificUpdate uses it to update the current era, the era
 * markers, the culled item range and the link viewport. Refresh copies snapshot data into the
 * items, and an optional edit mode lets items be dragged onto grid cells whose coordinates are
 * written back to the mapper.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;

using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The era header, the filters and the search each receive this instance in PostLoad. The
	/// window is reset through IResetInteraction and reacts to input-device changes through
	/// IUIInputDeviceDependent.
	/// </summary>
	public class TechnologyScreen : GameWindow,
        ITechnologyScreen,
		IUIInputDeviceDependent, IResetInteraction
	{
		#region Private structures
		/// <summary>
		/// Records what is currently moving the content group. SpecificUpdate applies inertia,
		/// refreshes layout and decides when the move is over based on this value, and None skips
		/// all of that per-frame work.
		/// </summary>
		private enum CauseOfMove
		{
			None,
			Drag,
			/// <summary>
			/// Set when a drag ends, and kept until the decaying inertiaSpeed reaches zero.
			/// </summary>
			Inertia,
			Scroll,
			/// <summary>
			/// While this is the cause, UpdateCurrentEraIndex leaves the era header alone, because
			/// AnimateToEra has already set the era the user picked.
			/// </summary>
			EraPick,
			TechnologyPick,
		}
		/// <summary>
		/// One entry per displayed technology, holding its pixel position in content-group space.
		/// DoBindAll sorts the array by Position.x, so culling can treat visible items as one
		/// contiguous index range.
		/// </summary>
		public struct TechnologyPosition
		{
			public StaticString DefinitionName;
			public int EraIndex;
			public Vector2 Position;
		}
		/// <summary>
		/// MinX and MaxX start inverted, at float.MaxValue and float.MinValue. An era with no
		/// displayed item therefore keeps MinX &gt; MaxX, and the era loops use that test to skip
		/// it.
		/// </summary>
		public struct TechnologicalEraPosition
		{
			public StaticString EraDefinitionName;
			public int DisplayedTechnologyItems;
			public float MinX;
			public float MaxX;
		}
		#endregion

        #region Private Fields
        /// <summary>
        /// Holds the grid column and row, not pixels, that the last DragMove snapped an item to.
        /// DragArea_DragComplete writes these values into the technology's UI mapper.
        /// </summary>
        private Vector2 lastSnappedPosition = Vector2.zero;
		/// <summary>
		/// Turns on edit mode, in which items are dragged instead of the content being panned. In
		/// Refresh, edit mode also makes every visible item interactive whatever the state of its
		/// era.
		/// </summary>
		private bool enableTechnologyItemsDrag;
		private TechnologyItem draggedTechnologyItem;
		/// <summary>
		/// Created once and started again on every presentation start. HasPreComputed reads its
		/// status.
		/// </summary>
		private AllTechnologiesAsyncOperation allTechnologiesAsyncOperation;
		/// <summary>
		/// Pixel position of grid cell (0,0): the padding plus half the item size. It is shared by
		/// the layout in DoBindAll and the snapping in DragArea_DragMove.
		/// </summary>
		private Vector2 minTechnologyPosition;
		#endregion

		#region Serialized Fields
		[Header("Header")]
		[SerializeField]
		private TechnologyScreen_Filters filters;

		[SerializeField]
		private TechnologyScreen_EraHeader eraHeader;

		[SerializeField]
		private TechnologyScreen_Search search;

		[SerializeField]
		private global::Cyrotor.UI.Renderers.UILabel empireScienceNetLabel;

		[SerializeField]
		private global::Cyrotor.UI.Interactables.UITooltip empireScienceNetTooltip;

		/// <summary>
		/// Not serialized. Its EmpireGUID is set again on every presentation start and on every
		/// local empire change.
		/// </summary>
		private EmpirePropertyBreakdownTooltipTarget empireScienceNetTooltipTarget = new EmpirePropertyBreakdownTooltipTarget();

		[Header("Content")]
		[SerializeField]
		private UITransform contentGroup;
		[SerializeField]
		private UIDragArea contentGroupDragArea;
		[SerializeField]
		private UIControl contentGroupScrollControl;

		/// <summary>
		/// Drives contentGroup.X through ContentGroupAnimator_Set. The scroll handlers add to its
		/// Target, so consecutive scroll inputs add up before the animation catches up.
		/// </summary>
		[SerializeField]
		private FuzzyFloatAnimator contentGroupAnimator = new FuzzyFloatAnimator(); // horizontal abscissa
		/// <summary>
		/// Pixels moved per unit of scroll input; a wheel value of 1 moves the target by 100.
		/// </summary>
		[SerializeField]
		private float scrollSpeed = 100.0f;
		/// <summary>
		/// The share of the release speed removed from inertia each second, so the decay is linear.
		/// With 0.9 and a release at 900 px/s, the speed drops by 810 px/s each second and reaches
		/// zero after about 1.11 s.
		/// </summary>
		[SerializeField]
		private float dragDamping = 0.9f;
		/// <summary>
		/// Pixel width of one TechTreeX column. rowsSize below is the pixel height of one TechTreeY
		/// row.
		/// </summary>
		[SerializeField]
		private float columnsSize = 148.0f;
		[SerializeField]
		private float horizontalPadding = 16.0f;
		[SerializeField]
		private float rowsSize = 66.0f;
		[SerializeField]
		private float verticalPadding = 16.0f;

		/// <summary>
		/// The two colors that the era number color is blended between, by the value of
		/// eraColorCurve.
		/// </summary>
		[SerializeField]
		private Color minEraColor = new Color(120.0f / 255.0f, 107.0f / 255.0f, 135.0f / 255.0f, 38.0f / 255.0f);
		[SerializeField]
		private Color maxEraColor = new Color(120.0f / 255.0f, 107.0f / 255.0f, 135.0f / 255.0f, 10.0f / 255.0f);
		/// <summary>
		/// This default curve is flat at 0.5, so era numbers keep the midpoint color wherever the
		/// view is.
		/// </summary>
		[SerializeField]
		private AnimationCurve eraColorCurve = AnimationCurve.Linear(0.0f, 0.5f, 1.0f, 0.5f);

		[Header("Technologies")]
		[SerializeField]
		private PrefabReference technologyItemPrefab;
		[SerializeField]
		private UITransform technologiesItemGroup;
		[SerializeField]
		private TechnologyScreen_Links technologyLinks;

		[Header("Eras")]
		[SerializeField]
		private UITransform eraNumbersGroup;
		[SerializeField]
		private UILabel eraNumberSample;
		[SerializeField]
		private UITransform eraSeparatorsGroup;
		[SerializeField]
		private TechnologyScreen_EraSeparator eraSeparatorSample;

		[SerializeField]
		private UIButton closeButton;
		#endregion

		#region Private Members

		/// <summary>
		/// Items are taken from this pool in DoBindAll and returned in UnbindAll. Its load and
		/// unload callbacks subscribe and unsubscribe each item's Switch event.
		/// </summary>
		private Mercury.UI.Helpers.Pool<TechnologyItem> technologyItemsPool;

		/// <summary>
		/// Stays -1 until UpdateCurrentEraIndex first runs, and is set back to -1 in OnBeginHide.
		/// </summary>
		private int currentEraIndex = -1;

		/// <summary>
		/// Sorted by x after binding. firstVisibleItemIndex and lastVisibleItemIndex are indices
		/// into this array.
		/// </summary>
		private TechnologyPosition[] allTechnologyPositions;
		private TechnologicalEraPosition[] allTechnologicalEraPositions;
		/// <summary>
		/// Holds only technologies that are visible by default and have a UI mapper. Lookups from
		/// snapshot data that miss here are skipped silently.
		/// </summary>
		private Dictionary<StaticString, TechnologyItem> itemsByTechnologyName = new Dictionary<StaticString, TechnologyItem>();

		/// <summary>
		/// A value of -1 means no range has been applied yet. This makes the next
		/// RefreshTechnologyItemsVisibility apply the new range unless that range is also empty.
		/// </summary>
		private int firstVisibleItemIndex = -1;
		private int lastVisibleItemIndex = -1;

		private Vector2 technologyItemSize = Vector2.zero;
		private CauseOfMove causeOfMove;
		/// <summary>
		/// Content speed in pixels per second, measured from the last DragMove. inertiaSpeed starts
		/// from this value on release and then decays.
		/// </summary>
		private float draggingSpeed;
		private float inertiaSpeed;

		private IUIResetInteractionService resetInteractionService;

		/// <summary>
		/// Consumed and cleared by OnBeginShow. An empty value makes OnBeginShow fall back to the
		/// current research or to an inferred focus.
		/// </summary>
		private StaticString technologyToMoveOnShow = StaticString.Empty;

		UILabel[] allEraNumbers;
		TechnologyScreen_EraSeparator[] allEraSeparators;

		#endregion

		#region Public Methods
		/// <summary>
		/// Has no effect when accessibility is Reduced or higher, or when the state is already the
		/// requested one. Enabling edit mode unblocks right and middle buttons and disables the
		/// content drag area. Only items already in the dictionary get their drag handlers toggled.
		/// </summary>
		public void SetEnableTechnologyItemsDrag(bool value) 
        {
			if (Cyrotor.Framework.Application.Version.Accessibility >= ApplicationVersion.AccessibilityStatus.Reduced) 
            {
				return;
			}
            if (enableTechnologyItemsDrag==value) 
            {
				return;
			}
			// Block contentGroupDragArea's DragArea events
			SetupDragAreaBlockedEvents(blockMouseEvents: !value);
			// Block contentGroupDragArea's drag input
			contentGroupDragArea.UITransform.InteractiveSelf = !value;
			// Register all technology item
			foreach(KeyValuePair<StaticString, TechnologyItem> kp in itemsByTechnologyName) 
            {
				RegisterToTechnologyItemDrag(kp.Value, value);
			}
			enableTechnologyItemsDrag = value;
		}
		#endregion

		#region Private Event Handlers
		#region TechnologyItem Drag
		/// <summary>
		/// Remembers the TechnologyItem that owns the drag area being dragged. Drags from areas
		/// that have no TechnologyItem component are ignored.
		/// </summary>
		private void DragArea_DragStart(IUIDragArea source, UnityEngine.Vector2 mousePosition) 
        {
			TechnologyItem dragArea = (source as UIDragArea).GetComponent<TechnologyItem>();
			if (dragArea == null)
			{
				return;
			}
            draggedTechnologyItem = dragArea;
		}
		/// <summary>
		/// Converts the mouse position into content-group space and snaps it to the nearest grid
		/// cell. For example, with minTechnologyPosition.x at 76 and a local x of 400: (400-76)/148
		/// = 2.19, which rounds to column 2. The item is then placed at 2*148+76 = 372. Rows are
		/// snapped the same way using rowsSize.
		/// </summary>
		private void DragArea_DragMove(Cyrotor.UI.Interactables.IUIDragArea source, UnityEngine.Vector2 mousePosition, UnityEngine.Vector2 delta) 
        {
			if (draggedTechnologyItem!=null) 
            {
				// Apply 2D Position locking
				Vector2 currentReferential = new Vector2(mousePosition.x - this.contentGroup.X, mousePosition.y - this.contentGroup.Y);
                currentReferential.x -= minTechnologyPosition.x;
				currentReferential.x /= columnsSize;
				currentReferential.x = Mathf.RoundToInt(currentReferential.x);
                lastSnappedPosition.x = currentReferential.x;
                currentReferential.x *= columnsSize;
                currentReferential.x += minTechnologyPosition.x;

                currentReferential.y -= minTechnologyPosition.y;
                currentReferential.y /= rowsSize;
                currentReferential.y = Mathf.RoundToInt(currentReferential.y);
                lastSnappedPosition.y = currentReferential.y;
                currentReferential.y *= rowsSize;
                currentReferential.y += minTechnologyPosition.y;

				draggedTechnologyItem.UITransform.X = currentReferential.x;
                draggedTechnologyItem.UITransform.Y = currentReferential.y;
            }
		}
		/// <summary>
		/// Writes the last snapped column and row into the technology's UI mapper, clears the
		/// dragged item and rebuilds the link curves. The new grid cell is used for layout the next
		/// time DoBindAll runs.
		/// </summary>
		private void DragArea_DragComplete(Cyrotor.UI.Interactables.IUIDragArea source, UnityEngine.Vector2 mousePosition_Invalid) 
        {
			if (draggedTechnologyItem!=null) 
            {
                var mapper = Utils.DataUtils.GetUIMapper<TechnologyUIMapper>(draggedTechnologyItem.TechnologyDefinitionName);
                mapper.TechTreeX = Mathf.RoundToInt(lastSnappedPosition.x);
                mapper.TechTreeY = Mathf.RoundToInt(lastSnappedPosition.y);
                draggedTechnologyItem = null;
                technologyLinks.RebuildAllCurves();
            }
		}
		/// <summary>
		/// Uses DragArea.enabled as the registration flag, so handlers are added or removed only
		/// when the state actually changes, and never twice. Items that are missing a drag area or
		/// are not bound are left unchanged.
		/// </summary>
		private void RegisterToTechnologyItemDrag(TechnologyItem item,  bool register) 
        {
			if (item==null || item.DragArea ==null) 
            {
				return;
			}
			if (register==item.DragArea.enabled) 
            {
				return;
			}
			if (item.IsBound == false) 
            {
				return;
			}

            item.DragArea.enabled = register;

			if (register) 
            {
				item.DragArea.DragStart += this.DragArea_DragStart;
				item.DragArea.DragMove += this.DragArea_DragMove;
				item.DragArea.DragComplete += this.DragArea_DragComplete;
			}
			else 
            {
				item.DragArea.DragStart -= this.DragArea_DragStart;
				item.DragArea.DragMove -= this.DragArea_DragMove;
				item.DragArea.DragComplete -= this.DragArea_DragComplete;
			}
			this.Dirtyfy();
        }
        #endregion

        #region ITechnologyScreen

        public int CurrentEraIndex 
        {
			get 
            {
				return this.currentEraIndex;
			}
		}

		/// <summary>
		/// Clamps to the snapshot's era count. With 5 eras and the view on era 4, nextIndex stays 4
		/// and no animation starts. From -1, the next era is 0.
		/// </summary>
		public void MoveToNextEra()
		{
			int presentationTechnologicalEraInfoLength = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologicalEraInfo.Length;
			int nextIndex = Mathf.Clamp(currentEraIndex + 1, 0, presentationTechnologicalEraInfoLength - 1);
			if (nextIndex!=currentEraIndex) 
            {
				this.AnimateToEra(nextIndex);
			}
		}

		/// <summary>
		/// From era 0 the index stays 0 and nothing happens. From -1, the clamp gives 0, so the
		/// view animates to era 0.
		/// </summary>
		public void MoveToPreviousEra() 
        {
			int presentationTechnologicalEraInfoLength = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologicalEraInfo.Length;
			int nextIndex = Mathf.Clamp(currentEraIndex - 1, 0, presentationTechnologicalEraInfoLength - 1);
			if (nextIndex!=currentEraIndex) 
            {
				this.AnimateToEra(nextIndex);
			}
		}

		/// <summary>
		/// Unlike the next and previous moves, this does not clamp: the index must be valid for
		/// allTechnologicalEraPositions.
		/// </summary>
		public void MoveToEra(Int32 index) 
        {
			AnimateToEra(index);
		}

		public void MoveToTechnology(StaticString technologyDefinitionName) 
        {
			AnimateToTechnology(technologyDefinitionName);
		}

		/// <summary>
		/// Stores the name for the next OnBeginShow, which scrolls to it and then clears it.
		/// </summary>
		public void SetNextTechnologyToMoveOnShow(StaticString technologyDefinitionName)
		{
			technologyToMoveOnShow = technologyDefinitionName;
		}

		public void OnFiltersChanged(UnlockCategory newFilter)
		{
			ApplyFilters(newFilter);
		}

		#endregion

		#endregion


		#region GameWindow
		/// <summary>
		/// True only once the request has completed. IsReadyForShowing waits on this.
		/// </summary>
		private Boolean HasPreComputed 
        {
			get
            {
				return (allTechnologiesAsyncOperation != null && allTechnologiesAsyncOperation.Status == AsyncStatus.Completed);
			}
		}
		/// <summary>
		/// Coroutine. It creates the request on first use, runs it for the local empire while the
		/// loading budget is ignored, and binds everything only if the request completed.
		/// LoadTextures then runs on the items in the dictionary, which is empty if binding did not
		/// happen.
		/// </summary>
		public override IEnumerator OnPresentationStarted() 
        {
			yield return base.OnPresentationStarted();

			if (allTechnologiesAsyncOperation == null) 
            {
				// Instantiate the 'AsyncOperation'
				this.allTechnologiesAsyncOperation = new AllTechnologiesAsyncOperation(delegate (RequestAsyncOperation asyncOp){});
				// Subscribe AsyncOperation exceptions
				this.allTechnologiesAsyncOperation.UponException(this.AllTechnologiesAsyncOperation_UponException);
			}

			this.allTechnologiesAsyncOperation.Start(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			WindowsManager.Instance.IgnoreLoadingBudget = true;
			yield return this.allTechnologiesAsyncOperation.DoWaitForCompletion();
			WindowsManager.Instance.IgnoreLoadingBudget = false;

			if (this.allTechnologiesAsyncOperation.Status == AsyncStatus.Completed) 
            {
				yield return DoBindAll(allTechnologiesAsyncOperation.AllTechnologiesRequest.AllTechnologies, allTechnologiesAsyncOperation.AllTechnologiesRequest.AllTechnologyEras);
			}
			foreach (KeyValuePair<StaticString, TechnologyItem> kp in itemsByTechnologyName) 
            {
				kp.Value.LoadTextures();
			}

			empireScienceNetTooltipTarget.EmpireGUID = Utils.GameUtils.GetCurrentEmpireInfo().SimulationEntityGuid;
		}
		/// <summary>
		/// A request that is still running is cancelled instead of unbinding. In every other case
		/// everything bound by DoBindAll is released.
		/// </summary>
		public override void OnPresentationShuttingDown()
		{
			if (this.allTechnologiesAsyncOperation != null && this.allTechnologiesAsyncOperation.Status == AsyncStatus.Running)
			{
				this.allTechnologiesAsyncOperation.Cancel();
			}
			else
			{
				this.UnbindAll();
			}
            base.OnPresentationShuttingDown();
        }
		/// <summary>
		/// Coroutine that yields one frame per displayed technology, spreading item creation over
		/// several frames. Layout, links, separators, sorting, content width, era numbers and the
		/// era header are all done here, in that order.
		/// </summary>
		private IEnumerator DoBindAll(TechnologyInfo[] allTechnologiesInfo, TechnologicalEraInfo[] allTechnologicalErasInfo) 
        {
			// Sanity checks
			if (allTechnologiesInfo == null || allTechnologiesInfo.Length == 0)
			{
				Cyrotor.UI.Diagnostics.LogWarning("No Technology to display in TechnologyScreen at all?");
				yield break;
			}

			// First, compute Planning Positions for graphics item, while instantiating the items
			IDatabase<TechnologyDefinition> allTechnologyTechnologyDefinitions = Databases.GetDatabase<TechnologyDefinition>();

			// Item size is read from the prefab's UITransform, so every item is laid out with the
			// same size.
			UITransform itemTransform = this.technologyItemPrefab.Transform.GetComponent<UITransform>();
			technologyItemSize.x = itemTransform.Width;
			technologyItemSize.y = itemTransform.Height;
			float technologyItemHalfWidth = technologyItemSize.x * 0.5f;

			minTechnologyPosition.x = horizontalPadding + technologyItemHalfWidth;
			minTechnologyPosition.y = verticalPadding + technologyItemSize.y * 0.5f;

			int technologyInfosCount = allTechnologiesInfo.Length;
			int technologicalErasCount = allTechnologicalErasInfo.Length;
			// One entry per era from the request, each starting with inverted bounds and zero
			// items.
			allTechnologicalEraPositions = new TechnologicalEraPosition [technologicalErasCount];
			for (int i = 0; i < technologicalErasCount; ++i) 
            {
				allTechnologicalEraPositions[i] = new TechnologicalEraPosition() {
					EraDefinitionName = allTechnologicalErasInfo[i].EraDefinitionName,
					MinX = float.MaxValue,
					MaxX = float.MinValue,
					DisplayedTechnologyItems = 0
				};
			}
			int minTechnologyPositionX = int.MaxValue;

			List<TechnologyPosition> tmpAllTechnologyPositions = new List<TechnologyPosition>();

			for (int technologyIndex = 0; technologyIndex < technologyInfosCount; ++technologyIndex) 
            {
				TechnologyInfo technologyInfo = allTechnologiesInfo[technologyIndex];

				// Ignore hidden technologies
				TechnologyDefinition technologyDefinition = allTechnologyTechnologyDefinitions.GetValue(technologyInfo.TechnologyDefinitionName);
				// Technologies without the Default visibility bit get no item. They are therefore
				// absent from the dictionary, the links and the culling.
				if ((technologyDefinition.Visibility & TechnologyVisibility.Default) == 0) 
                {
					continue;
				}
				TechnologyUIMapper technologyUIMapper = null;
				// A technology with no mapper has no grid cell, so it is logged and skipped.
				if (Utils.DataUtils.TryGetUIMapper<TechnologyUIMapper>(technologyDefinition.Name, out technologyUIMapper) == false) 
                {
                    Cyrotor.UI.Diagnostics.LogError("TechnologyDefinition '{0}' is lacking a TechnologyUIMapper and cannot be feedbacked.", technologyDefinition.Name);
					continue;
				}

				// Grid to pixels: TechTreeX 3 and TechTreeY 2 with the default 148 by 66 cells
				// give x = minX + 444 and y = minY + 132.
				int technologyPositionX = technologyUIMapper.TechTreeX;
				int technologyPositionY = technologyUIMapper.TechTreeY;
				Vector2 technologyPosition = minTechnologyPosition;
				technologyPosition.x += technologyPositionX * columnsSize;
				technologyPosition.y += technologyPositionY * rowsSize;

				minTechnologyPositionX = Mathf.Min(technologyPositionX, minTechnologyPositionX);

				tmpAllTechnologyPositions.Add(new TechnologyPosition() {
					DefinitionName = technologyDefinition.Name,
					EraIndex = technologyInfo.TechnologyEraIndex,
					Position = technologyPosition
				});

				// Create item
				TechnologyItem item = technologyItemsPool.GetOrCreateItem(false);
				item.UITransform.Position = technologyPosition;
				item.Bind(ref technologyInfo);

				// Add to filter search
				this.search.AddTechnology(item);
				this.search.AddUnlocks(item);

				// yield after each iteration
				yield return null;

				// Dictionary.Add throws if the same definition name appears twice.
				itemsByTechnologyName.Add(technologyInfo.TechnologyDefinitionName, item);
				// TechnologicalEraPosition is a struct, so the entry is copied, widened to this
				// item's rect, counted, and written back. The era index must lie within the era
				// array.
				TechnologicalEraPosition eraPosition = allTechnologicalEraPositions[technologyInfo.TechnologyEraIndex];
				Rect itemRect = item.UITransform.Rect;
				eraPosition.MinX = Mathf.Min(eraPosition.MinX, itemRect.xMin);
				eraPosition.MaxX = Mathf.Max(eraPosition.MaxX, itemRect.xMax);
				++eraPosition.DisplayedTechnologyItems;
				allTechnologicalEraPositions[technologyInfo.TechnologyEraIndex] = eraPosition;
			}
			allTechnologyPositions = tmpAllTechnologyPositions.ToArray();

			// Sanity check
			if (allTechnologyPositions == null || allTechnologyPositions.Length == 0) 
            {
				yield break;
			}

			// Called after every item exists, so both ends of each prerequisite link can be looked
			// up.
			BindAllLinks(allTechnologiesInfo);
			BindAllSeparators();

			// Final sort of the positions
			int allTechnologyPositionsCount = allTechnologyPositions.Length;
			// Ordering by x is what FindVisibleIndices and the era scan in AnimateToEra rely on.
			// Array.Sort is not stable, so items with equal x may come out in any order.
			Array.Sort(allTechnologyPositions, delegate (TechnologyPosition lhs, TechnologyPosition rhs) {
				return lhs.Position.x.CompareTo(rhs.Position.x);
			});
			// After sorting, the last entry is the rightmost item, and its right edge sets the
			// content width.
			TechnologyPosition lastTechnologyPosition = allTechnologyPositions[allTechnologyPositionsCount-1];
			Rect lastTechItemRect = itemsByTechnologyName[lastTechnologyPosition.DefinitionName].UITransform.Rect;
			contentGroup.Width = lastTechItemRect.xMax + 100.0f + horizontalPadding; // 100 extra for hiding last tech node behind close button

			RefreshEraNumbers();

			// Finally, bind Era header
			eraHeader.Bind(allTechnologicalEraPositions);
		}

        /// <summary>
        /// For each displayed technology, binds a link from each prerequisite's item to the
        /// technology's item. A prerequisite without an item is logged and skipped. Technologies
        /// that are not displayed are skipped without a log.
        /// </summary>
        private void BindAllLinks(TechnologyInfo[] allTechnologyInfo) 
        {
			int allTechnologyInfoLength = allTechnologyInfo?.Length ?? 0;
			for (int technologyInfoIndex = 0; technologyInfoIndex < allTechnologyInfoLength; ++technologyInfoIndex) 
            {
				ref TechnologyInfo technologyInfo = ref allTechnologyInfo[technologyInfoIndex];

				TechnologyItem technologyItem = null;
				if (itemsByTechnologyName.TryGetValue(technologyInfo.TechnologyDefinitionName, out technologyItem)) 
                {
					int technologyPrerequisite = technologyInfo.PrerequisiteTechnologyNames.Length;
					for(int technologyPrerequisiteIndex = 0; technologyPrerequisiteIndex < technologyPrerequisite; ++technologyPrerequisiteIndex) 
                    {
						TechnologyItem technologyPrerequisiteItem = null;
						if (itemsByTechnologyName.TryGetValue(technologyInfo.PrerequisiteTechnologyNames[technologyPrerequisiteIndex], out technologyPrerequisiteItem) == false) 
                        {
                            Cyrotor.UI.Diagnostics.LogError("TechnologyPrerequisite '{0}' for '{1}' has no bound item.", technologyInfo.PrerequisiteTechnologyNames[technologyPrerequisiteIndex], technologyInfo.TechnologyDefinitionName);
							continue;
						}
						this.technologyLinks.BindLink(technologyPrerequisiteItem, technologyItem);
					}
				}
			}
		}

		/// <summary>
		/// Places one separator between each adjacent pair of eras that both have items. For
		/// example, item counts 5, 0, 4, 3 give only the pair (2,3). That separator sits halfway
		/// between era 2's MaxX and era 3's MinX. No separator is placed across the empty era 1.
		/// </summary>
		private void BindAllSeparators() 
        {
			int technologicalErasCount = allTechnologicalEraPositions?.Length ?? 0;

			// Count 'valid' TechnologicalEra3
			int validCount = 0;
			for (int technologicalEraIndex = 0; technologicalEraIndex < (technologicalErasCount-1); ++technologicalEraIndex) 
            {
				ref TechnologicalEraPosition thisEraPosition = ref allTechnologicalEraPositions[technologicalEraIndex];
				ref TechnologicalEraPosition nextEraPosition = ref allTechnologicalEraPositions[technologicalEraIndex + 1];
				if ((thisEraPosition.DisplayedTechnologyItems > 0) && (nextEraPosition.DisplayedTechnologyItems > 0)) 
                {
					validCount++;
				}
			}

			// Instantiate their items
			eraSeparatorsGroup.ReserveChildren(validCount, eraSeparatorSample.transform, "Item");
			// The children found can outnumber validCount; the final loop hides the extra
			// separators.
			this.allEraSeparators = eraSeparatorsGroup.GetComponentsInChildren<TechnologyScreen_EraSeparator>();

			int allEraSeparatorsCount = this.allEraSeparators.Length;

            // Setup valid items
            int validIndex = 0;
			for (int technologicalEraIndex = 0; technologicalEraIndex < (technologicalErasCount-1); ++technologicalEraIndex) 
            {
				ref TechnologicalEraPosition thisEraPosition = ref allTechnologicalEraPositions[technologicalEraIndex];
				ref TechnologicalEraPosition nextEraPosition = ref allTechnologicalEraPositions[technologicalEraIndex + 1];
				if ((thisEraPosition.DisplayedTechnologyItems != 0) && (nextEraPosition.DisplayedTechnologyItems != 0)) 
                {
					TechnologyScreen_EraSeparator separator = allEraSeparators[validIndex++] as TechnologyScreen_EraSeparator;
					// Labels are produced by ToRoman from the zero-based era indices on either
					// side.
					separator.LeftEraLabel.Text = Utils.FormatUtils.ToRoman(technologicalEraIndex);
					separator.RightEraLabel.Text = Utils.FormatUtils.ToRoman(technologicalEraIndex+1);
					separator.UITransform.X = (thisEraPosition.MaxX + nextEraPosition.MinX) * 0.5f;
					separator.UITransform.VisibleSelf = true;
				}
			}
			// Hide unused
			for (; validIndex < allEraSeparatorsCount; ++validIndex) 
            {
				this.allEraSeparators[validIndex].UITransform.VisibleSelf = false;
			}
		}
		/// <summary>
		/// Hides the separators and drops the array, but leaves the child objects in place for the
		/// next ReserveChildren.
		/// </summary>
		private void UnbindAllSeparators() 
        {
			int allEraSeparatorsCount = allEraSeparators?.Length ?? 0;
			for (int separatorsIndex = 0; separatorsIndex < allEraSeparatorsCount; ++separatorsIndex) 
            {
				this.allEraSeparators[separatorsIndex].UITransform.VisibleSelf = false;
			}
			this.allEraSeparators = null;
		}

		/// <summary>
		/// Undoes DoBindAll. Each item is hidden, unbound and returned to the pool before the
		/// dictionary is cleared, so a later DoBindAll can Add the same names again.
		/// contentGroup.Width is not reset here.
		/// </summary>
		private void UnbindAll() 
        {
			// Unbind Era header
			this.eraHeader.Unbind();

			// Unbind search
			this.search.RemoveAll();

			// Unbind links
			this.technologyLinks.UnbindAllLinks();

			// Unbind Separators
			this.UnbindAllSeparators();

			// Unbind all technology items
			foreach(KeyValuePair<StaticString, TechnologyItem> kp in itemsByTechnologyName) 
            {
				kp.Value.UITransform.VisibleSelf = false;
				kp.Value.Unbind();
				technologyItemsPool.ReleaseItem(kp.Value);
			}
			this.itemsByTechnologyName.Clear();
            allTechnologyPositions = null;
            allTechnologicalEraPositions = null;
			technologyItemSize = Vector2.zero;
		}

        /// <summary>
        /// Gives each era one label, centered on the era's horizontal extent. Eras without items,
        /// where MinX is not below MaxX, have their label hidden, as do any labels beyond the era
        /// count. UpdateEraNumberPosition later moves these labels every frame.
        /// </summary>
        private void RefreshEraNumbers() 
        {
			int technologicalErasCount = allTechnologicalEraPositions.Length;
			this.eraNumbersGroup.ReserveChildren(technologicalErasCount, eraNumberSample.transform, "Item");
            this.allEraNumbers = eraNumbersGroup.GetComponentsInChildren<UILabel>();
			int validCount = 0;
            for (; validCount < technologicalErasCount; ++validCount) 
            {
				UILabel eraNumber = this.allEraNumbers[validCount];
				TechnologicalEraPosition eraPosition = allTechnologicalEraPositions[validCount];
				if (eraPosition.MinX < eraPosition.MaxX) 
                {
					eraNumber.Text = Utils.FormatUtils.ToRoman(validCount);
					eraNumber.UITransform.Position = new Vector2((eraPosition.MinX + eraPosition.MaxX) * 0.5f, eraNumber.UITransform.Position.y);
					eraNumber.UITransform.VisibleSelf = true;
				}
                else
                {
					eraNumber.UITransform.VisibleSelf = false;
				}
			}
			for (; validCount < this.allEraNumbers.Length; validCount++) 
            {
				this.allEraNumbers[validCount].UITransform.VisibleSelf = false;
			}
		}
		
		#endregion


		#region Async Operations

		/// <summary>
		/// The exception is only logged. Binding in OnPresentationStarted still depends on the
		/// request's Status.
		/// </summary>
		private void AllTechnologiesAsyncOperation_UponException(RequestAsyncOperation requestAsyncOperation, Exception exception) 
        {
			Cyrotor.UI.Diagnostics.LogException(exception);
		}

		#endregion

		#region Local Empire Change

		/// <summary>
		/// Points the science tooltip at the new local empire so its breakdown follows the change.
		/// </summary>
		public override void OnLocalEmpireChange(Int32 localEmpireIndex) 
        {
			// Calls base OnLocalEmpireChange
			base.OnLocalEmpireChange(localEmpireIndex);
			// Updates in-house tooltip target
			empireScienceNetTooltipTarget.EmpireGUID = Utils.GameUtils.GetCurrentEmpireInfo().SimulationEntityGuid;
		}
		#endregion

		/// <summary>
		/// Re-targets the animator instantly at the content group's current x, which halts any
		/// scroll in progress. The loop then yields until the animator reports that it is done.
		/// </summary>
		public IEnumerator ResetInteraction()
		{
			contentGroupAnimator.AnimateTo(contentGroup.UITransform.Position.x, instant: true);
			while (contentGroupAnimator.InProgress)
			{
				yield return null;
			}
		}

        public void OnInputDeviceChanged()
        {
			this.UpdateEraBlibsInteractionBasedOnInputDevice();
        }

        #region UIBehaviour
        /// <summary>
        /// The child controls are loaded before base.Load and before their events are subscribed.
        /// The pool gets its per-item callbacks, and the animator gets a getter and setter for
        /// contentGroup.X. The tooltip is bound once here, using fixed localization keys and the
        /// ResearchNet property.
        /// </summary>
        protected override void Load()
		{
			closeButton.LoadIfNecessary();
			contentGroupDragArea.LoadIfNecessary();
			contentGroupScrollControl.LoadIfNecessary();
            base.Load();

			this.closeButton.LeftClick += this.CloseButton_LeftClick;
			this.contentGroupScrollControl.MouseScroll += this.ContentGroupScrollControl_MouseScroll;
			this.contentGroupScrollControl.AxisUpdate2D += this.ContentGroupScrollControl_AxisUpdate2D;
			this.contentGroupDragArea.DragStart += this.ContentGroupDragArea_DragStart;
			this.contentGroupDragArea.DragMove += this.ContentGroupDragArea_DragMove;
			this.contentGroupDragArea.DragComplete += this.ContentGroupDragArea_DragComplete;

			this.contentGroupDragArea.LeftMouseDown += this.ContentGroupDragArea_LeftMouseDown;

			this.technologyItemsPool.Load(this.technologiesItemGroup, this.technologyItemPrefab, this.LoadTechnologyItem, this.UnloadTechnologyItem);

			this.contentGroupAnimator.Load(() => contentGroup.X, this.ContentGroupAnimator_Set);

			this.empireScienceNetTooltipTarget.Title = "%EmpireScienceNetTitle";
			this.empireScienceNetTooltipTarget.Description = "%EmpireScienceNetDescription";
			this.empireScienceNetTooltipTarget.PropertyName = "ResearchNet";
			this.empireScienceNetTooltip.Bind(TooltipUtils.PropertyBreakdown, this.empireScienceNetTooltipTarget, null);
		}

		/// <summary>
		/// Mirrors Load: the tooltip, animator and pool are released, then every event subscription
		/// is removed.
		/// </summary>
		protected override void Unload()
		{
			this.empireScienceNetTooltip.Unbind(true);
			this.contentGroupAnimator.Unload();
			this.technologyItemsPool.Unload();

			this.closeButton.LeftClick -= this.CloseButton_LeftClick;
			this.contentGroupScrollControl.MouseScroll -= this.ContentGroupScrollControl_MouseScroll;
			this.contentGroupScrollControl.AxisUpdate2D -= this.ContentGroupScrollControl_AxisUpdate2D;
			this.contentGroupDragArea.DragStart -= this.ContentGroupDragArea_DragStart;
			this.contentGroupDragArea.DragMove -= this.ContentGroupDragArea_DragMove;
			this.contentGroupDragArea.DragComplete -= this.ContentGroupDragArea_DragComplete;

			this.contentGroupDragArea.LeftMouseDown -= this.ContentGroupDragArea_LeftMouseDown;

			base.Unload();
		}

		/// <summary>
		/// The reset-interaction service fetched here is used in OnBeginShow and OnBeginHide. The
		/// filters, era header and search receive this window.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			this.resetInteractionService = Cyrotor.Framework.Services.GetService<IUIResetInteractionService>();

			this.filters.PostLoad(this);

			yield return this.eraHeader.DoPostLoad(this);
			yield return this.search.DoPostLoad(this);
		}

		protected override void PreUnload()
		{
			this.search.PreUnload();
			this.eraHeader.PreUnload();
			this.filters.PreUnload();
            base.PreUnload();
		}

		/// <summary>
		/// IsReadyForShowing waits until both snapshots started here have refreshed.
		/// </summary>
		protected override void OnPreShow()
		{
			base.OnPreShow();
			Snapshots.TechnologyScreenSnapshot.Start(TechnologyScreenSnapshot.ActivationFlags.Requested);
			Snapshots.CivilizationEvolutionsScreenSnapshot.Start(CivilizationEvolutionsScreenSnapshot.ActivationFlags.Requested);
		}

		protected override bool IsReadyForShowing()
		{
			return base.IsReadyForShowing() && this.HasPreComputed && Snapshots.TechnologyScreenSnapshot.HasBeenRefreshedSinceStarted && Snapshots.CivilizationEvolutionsScreenSnapshot.HasBeenRefreshedSinceStarted;
		}

		/// <summary>
		/// Chooses the starting scroll position in this order: the pending technology, then the
		/// technology currently being researched, then IndexOfInitialFocusedTechnology, then the
		/// snapshot's current era. All of these moves are instant. Culling and the link viewport
		/// are refreshed afterwards, and snapshot changes are subscribed until OnBeginHide.
		/// </summary>
		protected override void OnBeginShow(Boolean instant)
		{
			base.OnBeginShow(instant);

			this.resetInteractionService.Add(this);
			// Right and middle buttons stay blocked on the drag area until a left mouse down
			// releases them.
			this.SetupDragAreaBlockedEvents(blockMouseEvents: true);

			// Update Filters
			this.filters.SetFilters(UnlockCategory.None);
			this.filters.SetExpand(false, true);
			this.ApplyFilters(UnlockCategory.None, instant: true);

			// Update Eras
			if (!StaticString.IsNullOrEmpty(technologyToMoveOnShow))
			{
				this.AnimateToTechnology(technologyToMoveOnShow, instant: true);
				SetNextTechnologyToMoveOnShow(StaticString.Empty);
			}
			else
			{
				ref readonly TechnologyInfo currentTechnologyInfo = ref Utils.GameUtils.GetCurrentEmpireInfo().CurrentTechnologyInfo;
				if (!StaticString.IsNullOrEmpty(currentTechnologyInfo.TechnologyDefinitionName))
				{
					this.AnimateToTechnology(currentTechnologyInfo.TechnologyDefinitionName, instant: true);
				}
				else
				{
					int initialTechnologyIndex = this.IndexOfInitialFocusedTechnology();
					if (initialTechnologyIndex >= 0)
					{
						// The index refers to the snapshot's TechnologyInfo array, which is the
						// array IndexOfInitialFocusedTechnology scanned.
						ref TechnologyInfo technologyInfo = ref Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologyInfo[initialTechnologyIndex];
						this.AnimateToTechnology(technologyInfo.TechnologyDefinitionName, instant: true);
					}
					else
					{
						int currentTechnologicalEraIndex = Snapshots.TechnologyScreenSnapshot.PresentationData.CurrentTechnologicalEraIndex;
						// An era index outside the bound eras is logged and replaced with 0,
						// because AnimateToEra indexes allTechnologicalEraPositions directly.
						if (currentTechnologicalEraIndex < 0 || currentTechnologicalEraIndex >= allTechnologicalEraPositions.Length)
						{
							Cyrotor.Diagnostics.LogWarning("Invalid CurrentEraIndex '{0}'", Snapshots.TechnologyScreenSnapshot.PresentationData.CurrentTechnologicalEraIndex);
							currentTechnologicalEraIndex = 0;
						}
						this.AnimateToEra(currentTechnologicalEraIndex, instant: true);
					}
				}
			}
			// Update Technologies
			this.RefreshTechnologyItemsVisibility();
			// Update Links
			this.RefreshLinksAndArtworksVisibility();

            Snapshots.TechnologyScreenSnapshot.PresentationDataChanged += this.Dirtyfy;
			Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationDataChanged += this.Dirtyfy;

			// Tutorial
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.SetScreenDomain(TutorialDomain.TECH_TREE_SCREEN);

			// Stop any audio playing to avoid unwanted sounds
			Cyrotor.Mercury.Presentation.Presentation.PresentationNarratorController.StopAudio();
			this.UpdateEraBlibsInteractionBasedOnInputDevice();
        }

		protected override void OnEndShow(Boolean instant)
		{
			base.OnEndShow(instant);

			// Added only once the show has finished, and removed first thing in OnBeginHide.
			UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);
		}

		/// <summary>
		/// Besides undoing the show-time registrations, this clears the item visibility and the
		/// visible range to -1. That makes the next show's RefreshTechnologyItemsVisibility apply
		/// its range afresh. The current era and the pending technology are reset as well.
		/// </summary>
		protected override void OnBeginHide(Boolean instant)
		{
			UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);

			base.OnBeginHide(instant);

			this.resetInteractionService.Remove(this);
			// Tutorial
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.UnsetScreenDomain(TutorialDomain.TECH_TREE_SCREEN);

			// Unsubscribe Screen Snapshot
			Snapshots.TechnologyScreenSnapshot.PresentationDataChanged -= this.Dirtyfy;
			Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationDataChanged -= this.Dirtyfy;

			this.ClearTechnologyItemsVisibility();
			currentEraIndex = -1;
			this.SetNextTechnologyToMoveOnShow(StaticString.Empty);

		}
		#endregion

		/// <summary>
		/// Makes three passes over causeOfMove: it applies inertia, then refreshes layout while
		/// anything is moving, then decides whether the move has ended.
		/// </summary>
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			this.contentGroupAnimator.SpecificUpdate();
			this.technologyLinks.SpecificUpdate();

			this.filters.SpecificUpdate();

			switch (causeOfMove)
            {
				case CauseOfMove.Inertia: 
                {
					// For example, releasing at 600 px/s with damping 0.9 and a 0.02 s frame
					// removes 600*0.9*0.02 = 10.8 px/s, leaving 589.2. The step is capped at the
					// remaining speed, so the speed lands exactly on zero instead of changing
					// sign.
					float sign = Mathf.Sign(inertiaSpeed);
					float step = Mathf.Abs(draggingSpeed) * dragDamping * Time.deltaTime;
					step = Mathf.Min(step, Mathf.Abs(inertiaSpeed));
					inertiaSpeed -= sign * step;

					// AnimateToAbscissa clamps the position, so at an edge the content stops while
					// inertiaSpeed keeps decaying.
					this.AnimateToAbscissa(contentGroup.X + inertiaSpeed * Time.deltaTime, instant: true);
					break;
				}
			}
			switch (causeOfMove) 
            {
				case CauseOfMove.Drag:
				case CauseOfMove.Inertia:
				case CauseOfMove.Scroll:
				case CauseOfMove.EraPick:
				case CauseOfMove.TechnologyPick: 
                {
					this.UpdateCurrentEraIndex();

					this.UpdateEraNumberPosition();

					// RefreshNow runs only when the visible index range changed. The link viewport
					// is updated every frame of the move.
					if (RefreshTechnologyItemsVisibility()) 
                    {
						// if something moved, then compute links and artworks
						this.RefreshNow();
					}
					this.RefreshLinksAndArtworksVisibility();
					break;
				}
			}
			switch (causeOfMove)
            {
				case CauseOfMove.Inertia: 
                {
					// Because the step is capped at the remaining speed, inertia reaches exactly
					// zero and the move ends here.
					if (Mathf.Abs(inertiaSpeed) < float.Epsilon)
					{
						causeOfMove = CauseOfMove.None;
					}
					break;
				}
				case CauseOfMove.EraPick:
				case CauseOfMove.TechnologyPick:
				case CauseOfMove.Scroll: 
                {
					// Picks and scrolls end once the animator has reached its target.
					if (!contentGroupAnimator.InProgress) 
                    {
						causeOfMove = CauseOfMove.None;
					}
					break;
				}
			}
		}
		/// <summary>
		/// Hidden items only refresh their cache. Visible items refresh fully and rebuild their
		/// search unlocks when Refresh reports a change. A visible item is interactive when its era
		/// is Active, or when god mode or edit mode is on. The era header, links and the science
		/// net label are updated afterwards.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();

			int technologicalEraInfoLength = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologicalEraInfo.Length;
            TechnologyInfo[] allTechnologyInfo = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologyInfo;

            int allTechnologyInfoCount = allTechnologyInfo.Length;
            for (int i = 0; i < allTechnologyInfoCount; ++i)
            {
                ref TechnologyInfo technologyInfo = ref allTechnologyInfo[i];
                TechnologyItem techologyItem = null;
                if(itemsByTechnologyName.TryGetValue(technologyInfo.TechnologyDefinitionName, out techologyItem))
                {
                    if(techologyItem.UITransform.VisibleSelf == false)
                    {
                        techologyItem.RefreshCache(ref technologyInfo);
                    }
                    else
                    {
                        if (techologyItem.Refresh(ref technologyInfo))
                        {
                            // Refresh Search
                            search.RemoveUnlocks(techologyItem);
                            search.AddUnlocks(techologyItem);
                        }

                        // Apply Unlocked filter
                        bool isEraActive = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologicalEraInfo[technologyInfo.TechnologyEraIndex].TechnologicalEraState == TechnologicalEraStates.Active;
                        bool canBypassEra = Mercury.Presentation.GodMode.Enabled || enableTechnologyItemsDrag;
                        techologyItem.UITransform.InteractiveSelf = isEraActive || canBypassEra;
                    }
				}
			}

			this.eraHeader.Refresh();
			this.technologyLinks.RefreshAllLinks();

			// tries to update the empire science net indicator
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// The science net value is read from the local empire's entry in EmpireInfo.
			FixedPoint researchNet = Snapshots.GameSnapshot.PresentationData.EmpireInfo[localEmpireIndex].ResearchNet;
			this.empireScienceNetLabel.Text = Utils.TextUtils.Localize("%TechnologyScreenEmpireScienceNetTitle", Utils.FormatUtils.FormatAmount(researchNet));
			this.empireScienceNetTooltip.OnContentChanged();

		}
		#region Shortcuts
		/// <summary>
		/// Toggles the window. Showing it also needs ControlBanner.CanShowTechnologyButton, while
		/// hiding is always allowed.
		/// </summary>
		[PresentationShortcut(PresentationGameShortcut.ShortcutTechnologyScreen, "Presentation.Game.{0}")]
		private static void ShortcutTechnologyScreen()
		{
			TechnologyScreen window = WindowsUtils.GetWindow<TechnologyScreen>();
			bool visible = !window.Shown;
			if (visible)
			{
				visible &= ControlBanner.CanShowTechnologyButton();
			}
			WindowsUtils.UpdateWindowVisibility(window, visible);
		}
		#endregion

		#region TechnologyItem

		private void LoadTechnologyItem(TechnologyItem item)
		{
			item.Switch += this.TechnologyItem_Switch;
		}

		private void UnloadTechnologyItem(TechnologyItem item)
		{
			item.Switch -= this.TechnologyItem_Switch;
		}

		/// <summary>
		/// Returns an index into the snapshot's TechnologyInfo array, or -1. A completed technology
		/// wins if one exists: a candidate replaces the best only when its era is not lower and its
		/// x is greater. Otherwise the result is an unlocked technology chosen with the reverse
		/// tests. For example, completed A (era 0, x 200) and B (era 1, x 150) give A, since B's x
		/// is smaller.
		/// </summary>
		private int IndexOfInitialFocusedTechnology()
		{
			int technologyIndex = -1;
			int technologyEraIndex = Int32.MinValue;
			float technologyPositionX = Single.MinValue;
			int knownTechnologyIndex = -1;
			int knownTechnologyEraIndex = Int32.MaxValue;
			float knownTechnologyPositionX = Single.MaxValue;

			int allTechnologyInfoCount = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologyInfo.Length;
			for (int technologyInfoIndex = 0; technologyInfoIndex < allTechnologyInfoCount; ++technologyInfoIndex) 
            {
				ref TechnologyInfo technologyInfo = ref Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologyInfo[technologyInfoIndex];

				TechnologyStates technologyState = technologyInfo.TechnologyState;
				if (technologyState == TechnologyStates.Unlocked) 
                {
					if (technologyInfo.TechnologyEraIndex <= knownTechnologyEraIndex) 
                    {
						TechnologyItem technologyItem = null;
						if (itemsByTechnologyName.TryGetValue(technologyInfo.TechnologyDefinitionName, out technologyItem)) 
                        {
							float thisTechnologyPositionX = technologyItem.UITransform.X;
							if (thisTechnologyPositionX < knownTechnologyPositionX) 
                            {
								knownTechnologyIndex = technologyInfoIndex;
								knownTechnologyEraIndex = technologyInfo.TechnologyEraIndex;
								knownTechnologyPositionX = thisTechnologyPositionX;
							}
						}
					}
				}
				else if (technologyState == TechnologyStates.Completed) 
                {
					if (technologyInfo.TechnologyEraIndex >= technologyEraIndex) 
                    {
						TechnologyItem technologyItem = null;
						if (itemsByTechnologyName.TryGetValue(technologyInfo.TechnologyDefinitionName, out technologyItem)) 
                        {
							float thisTechnologyPositionX = technologyItem.UITransform.X;
							if (thisTechnologyPositionX > technologyPositionX) 
                            {
								technologyIndex = technologyInfoIndex;
								technologyEraIndex = technologyInfo.TechnologyEraIndex;
								technologyPositionX = thisTechnologyPositionX;
							}
						}
					}
				}
			}
			if (technologyIndex >= 0) 
            {
				return technologyIndex;
			}
			return knownTechnologyIndex;
		}
		#endregion

		#region Animations
		/// <summary>
		/// Centers the technology in the window: with a width of 1920 and x = 2000, the target is
		/// -(2000-960) = -1040. An unknown name leaves x at -1, which gives 961, clamped to 0. The
		/// era header is then set to -1.
		/// </summary>
		private void AnimateToTechnology(StaticString technologyName, bool instant = false) 
        {
			causeOfMove = CauseOfMove.TechnologyPick;

			int technologyEraIndex = -1;
			float technologyPositionX = -1.0f;
			int allTechnologyPositionsCount = allTechnologyPositions?.Length ?? 0;
			for (int technologyIndex = 0; technologyIndex < allTechnologyPositionsCount; ++technologyIndex) 
            {
				ref TechnologyPosition technologyPosition = ref allTechnologyPositions[technologyIndex];
				if (technologyPosition.DefinitionName == technologyName) 
                {
					technologyEraIndex = technologyPosition.EraIndex;
					technologyPositionX = technologyPosition.Position.x;
					break;
				}
			}

			float contentGroupAbscissa = -(technologyPositionX - UITransform.Width * 0.5f);
			this.AnimateToAbscissa(contentGroupAbscissa, instant);
			this.eraHeader.SetEra(technologyEraIndex);
		}

		/// <summary>
		/// Aligns the era's left edge with the padding, or the leftmost Unlocked item in the era
		/// minus 24 px if there is one. For example, an item edge at 1000 with padding 16 gives a
		/// target of -984. An era without items keeps MinX at float.MaxValue, so its target clamps
		/// to the far right limit.
		/// </summary>
		private void AnimateToEra(int eraIndex, bool instant = false) 
        {
			causeOfMove = CauseOfMove.EraPick;

			float technologyPositionX = allTechnologicalEraPositions[eraIndex].MinX;

			int allTechnologyPositionsCount = allTechnologyPositions.Length;
			for (int technologyIndex = 0; technologyIndex < allTechnologyPositionsCount; ++technologyIndex) 
            {
				ref TechnologyPosition technologyPosition = ref allTechnologyPositions[technologyIndex];
				if (technologyPosition.EraIndex == eraIndex) 
                {
					TechnologyItem technologyItem = itemsByTechnologyName[technologyPosition.DefinitionName];
					if (technologyItem.TechnologyState == TechnologyStates.Unlocked) 
                    {
						technologyPositionX = technologyItem.UITransform.Rect.xMin - 24.0f;
						break;
					}
				}
			}

			float contentGroupAbscissa = -(technologyPositionX - horizontalPadding);
			this.AnimateToAbscissa(contentGroupAbscissa, instant);
			this.eraHeader.SetEra(eraIndex);
		}

		/// <summary>
		/// Clamps to [Width - contentGroup.Width, 0]. A 1920 px window over 5000 px of content
		/// allows -3080 to 0. Content narrower than the window ends at a positive offset, because
		/// the second check overrides the first.
		/// </summary>
		private void AnimateToAbscissa(float contentGroupAbscissa, bool instant) 
        {
			if (contentGroupAbscissa > 0.0f) 
            {
				contentGroupAbscissa = 0.0f;
			}
			if (contentGroupAbscissa < (UITransform.Width - contentGroup.Width))
            {
				contentGroupAbscissa = (UITransform.Width - contentGroup.Width);
			}
			this.contentGroupAnimator.AnimateTo(contentGroupAbscissa, instant);
		}
		#endregion

		#region Current Position

		/// <summary>
		/// Takes the viewport center in content coordinates and picks the last non-empty era whose
		/// MinX is at or left of it, defaulting to 0. For example, eras starting at 0, 1200 and
		/// 2600 with a center of 1500 give era 1.
		/// </summary>
		private void UpdateCurrentEraIndex() 
        {
			int nextCurrentEraIndex = 0;
			float contentGroupWorldPositionX = UITransform.Width * 0.5f - contentGroup.X;

			int technologicalErasCount = allTechnologicalEraPositions.Length;
			for (int technologicalEraIndex = 0; technologicalEraIndex < technologicalErasCount; ++technologicalEraIndex) 
            {
				TechnologicalEraPosition technologicalEraPosition = allTechnologicalEraPositions[technologicalEraIndex];
				if (technologicalEraPosition.MinX > technologicalEraPosition.MaxX) 
                {
					continue;
				}
				if (contentGroupWorldPositionX < technologicalEraPosition.MinX) 
                {
					break;
				}
				nextCurrentEraIndex = technologicalEraIndex;
			}

			if (currentEraIndex != nextCurrentEraIndex) 
            {
				currentEraIndex = nextCurrentEraIndex;
				if (causeOfMove != CauseOfMove.EraPick) 
                {
					eraHeader.SetEra(currentEraIndex);
				}
			}
		}

		/// <summary>
		/// Each era number is placed halfway between the viewport center and the era's midpoint,
		/// clamped to the era's extent. For example, a center of 1000 with an era spanning [1500,
		/// 2500] gives (1000+2000)/2 = 1500. The modulation is (center - marker) / halfWidth + 0.5,
		/// so with a half width of 960 that marker gives about -0.02.
		/// </summary>
		private void UpdateEraNumberPosition() 
        {
			float halfWidth = UITransform.Width * 0.5f;
			float contentGroupWorldPositionX = -contentGroup.X + halfWidth;
			var eraPositions = allTechnologicalEraPositions;
            int allTechnologicalEras = eraPositions.Length;
            for (int technologicalEraIndex = 0; technologicalEraIndex < allTechnologicalEras; ++technologicalEraIndex) 
            {
				TechnologicalEraPosition eraPosition = eraPositions[technologicalEraIndex];
				if (eraPosition.MinX > eraPosition.MaxX) 
                {
					continue;
				}
				UILabel eraNumber = allEraNumbers[technologicalEraIndex];
				float eraPositionMidX = (eraPosition.MinX + eraPosition.MaxX) * 0.5f;
				float markerX = Mathf.Clamp((contentGroupWorldPositionX+ eraPositionMidX) * 0.5f, eraPosition.MinX, eraPosition.MaxX);

				eraNumber.UITransform.Position = new Vector2(markerX, eraNumber.UITransform.Position.y);

				float markerModulationX = (contentGroupWorldPositionX - markerX) / halfWidth + 0.5f;
				if (markerModulationX < 0.0f && markerModulationX > 1.0f) 
                {
					continue;
				}
				float curveModulation = eraColorCurve.Evaluate(markerModulationX);
				// The colors are blended in linear space and converted back to gamma before being
				// assigned.
				Color eraNumberColor = Color.Lerp(minEraColor.linear, maxEraColor.linear, curveModulation);
				eraNumber.Color = eraNumberColor.gamma;
			}
		}
		#endregion

		#region Filters

		/// <summary>
		/// Items that are not visible globally get the filter without animation, so they show the
		/// right state when they scroll into view.
		/// </summary>
		private void ApplyFilters(UnlockCategory newFilter, Boolean instant = false) 
        {
			foreach (KeyValuePair<StaticString, TechnologyItem> kp in itemsByTechnologyName) 
            {
				TechnologyItem technologyItem = kp.Value;
				technologyItem.ApplyFilter(newFilter, instant || !technologyItem.UITransform.VisibleGlobally);
			}
		}

		#endregion

		#region Visibility and Culling
		/// <summary>
		/// The viewport is passed in content coordinates, so a content x of -1040 with a width of
		/// 1920 gives the range 1040 to 2960.
		/// </summary>
		private void RefreshLinksAndArtworksVisibility() 
        {
			float viewportMinX = -contentGroup.X;
			float viewportMaxX = UITransform.Width - contentGroup.X;
            technologyLinks.RefreshViewport(viewportMinX, viewportMaxX);
		}

        /// <summary>
        /// Returns true only when the visible index range changed. Every item is then shown exactly
        /// when its sorted index falls inside the range. Visible items whose screen center lies
        /// past half the window width get their tooltips on the left.
        /// </summary>
        private Boolean RefreshTechnologyItemsVisibility() 
        {
			FindVisibleIndices(out int newFirstVisibleIndex, out int newLastVisibleIndex);
			if (newFirstVisibleIndex == firstVisibleItemIndex && newLastVisibleIndex == lastVisibleItemIndex) 
            {
				return false;
			}

			float viewportSplitX = UITransform.Width * 0.5f;

			int allTechnologyPositionsCount = allTechnologyPositions.Length;
			for (int technologyIndex = 0; technologyIndex < allTechnologyPositionsCount; ++technologyIndex) 
            {
				TechnologyPosition technologyPosition = allTechnologyPositions[technologyIndex];
				TechnologyItem technologyItem = this.itemsByTechnologyName[technologyPosition.DefinitionName];

				bool newVisibility = technologyIndex >= newFirstVisibleIndex && technologyIndex <= newLastVisibleIndex;
				technologyItem.UITransform.VisibleSelf = newVisibility;
				if (newVisibility) 
                {
					Vector2 technologyPositoinInScreenRef = technologyItem.UITransform.GlobalRect.center;
					technologyItem.SetTooltipsOnLeft(technologyPositoinInScreenRef.x > viewportSplitX);
				}
			}
			firstVisibleItemIndex = newFirstVisibleIndex;
			lastVisibleItemIndex = newLastVisibleIndex;
			return true;
		}

		private void ClearTechnologyItemsVisibility() 
        {
			firstVisibleItemIndex = -1;
			lastVisibleItemIndex = -1;
			foreach (KeyValuePair<StaticString, TechnologyItem> kp in this.itemsByTechnologyName)
			{
				kp.Value.UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// Accepts items whose screen rect overlaps the window widened by 100 px on each side.
		/// Since positions are sorted by x, the scan stops at the first miss after a hit. Both
		/// results stay -1 when no item qualifies.
		/// </summary>
		private void FindVisibleIndices(out Int32 newFirstVisibleIndex, out Int32 newLastVisibleIndex) 
        {
			newFirstVisibleIndex = -1;
			newLastVisibleIndex = -1;
			int allTechnologyPositionsCount = allTechnologyPositions.Length;
			for (int technologyIndex = 0; technologyIndex < allTechnologyPositionsCount; ++technologyIndex)
			{
				TechnologyPosition technologyPosition = allTechnologyPositions[technologyIndex];
				Rect technologyPositionRect = this.itemsByTechnologyName[technologyPosition.DefinitionName].UITransform.GlobalRect;
				if (technologyPositionRect.xMin <= (UITransform.Width + 100.0f) && technologyPositionRect.xMax >= -100.0f)
				{
					if (newFirstVisibleIndex < 0)
						   newFirstVisibleIndex = technologyIndex;
					newLastVisibleIndex = technologyIndex;
				}
				else if (newFirstVisibleIndex >= 0 && newLastVisibleIndex >= 0)
				{
					break;
				}
			}
		}
		#endregion

		#region UIControls and UIDragArea
		private void ContentGroupAnimator_Set(float abscissa) 
        {
			contentGroup.X = abscissa;
		}

		/// <summary>
		/// Only the right and middle buttons are toggled; every other blocked event is kept as it
		/// was.
		/// </summary>
		private void SetupDragAreaBlockedEvents(bool blockMouseEvents) 
        {
			var mask = UIEventBlockingMask.RightButton | UIEventBlockingMask.MiddleButton;
			if (blockMouseEvents) 
            {
				contentGroupDragArea.BlockedEvents |= mask;
			}
			else 
            {
				contentGroupDragArea.BlockedEvents &= ~mask;
			}
		}

		/// <summary>
		/// Ignored during a drag. Scroll input is added to the animator's Target rather than to the
		/// current x, so fast wheel ticks add up before the animation catches up.
		/// </summary>
		private void ContentGroupScrollControl_MouseScroll(IUIControl source, float value) 
        {
			if (causeOfMove == CauseOfMove.Drag) 
            {
				return;
			}
			causeOfMove = CauseOfMove.Scroll;

			float contentGroupAbscissa = contentGroupAnimator.Target;

			contentGroupAbscissa += value * scrollSpeed;
			this.AnimateToAbscissa(contentGroupAbscissa, instant: false);
		}
		/// <summary>
		/// Same as the mouse scroll, but the horizontal axis value is subtracted from the target.
		/// </summary>
		private void ContentGroupScrollControl_AxisUpdate2D(IUIControl source, Vector2 value) 
		{
			if (causeOfMove == CauseOfMove.Drag) 
            {
				return;
			}
			causeOfMove = CauseOfMove.Scroll;

			float contentGroupAbscissa = contentGroupAnimator.Target;

			contentGroupAbscissa -= value.x * this.scrollSpeed;
			this.AnimateToAbscissa(contentGroupAbscissa, instant: false);
		}

		/// <summary>
		/// A left press unblocks right and middle buttons; the start of a drag blocks them again.
		/// </summary>
		private void ContentGroupDragArea_LeftMouseDown(IUIControl source, Vector2 value) 
        {
			this.SetupDragAreaBlockedEvents(blockMouseEvents: false);
		}
		
        private void ContentGroupDragArea_DragStart(IUIDragArea source, Vector2 position) 
        {
			this.SetupDragAreaBlockedEvents(blockMouseEvents: true);
			causeOfMove = CauseOfMove.Drag;
		}
		private void ContentGroupDragArea_DragMove(IUIDragArea source, Vector2 position, Vector2 distanceSinceLastFrame) 
        {
			// Moves larger than the full-screen width in a single frame are dropped, so they
			// neither move the content nor change draggingSpeed.
			if (Mathf.Abs(distanceSinceLastFrame.x) > (UIHierarchyManager.Instance as UIHierarchyManager).MainFullscreenView.StandardizedRect.width) 
            {
				// Ignore jumps in position
				return;
			}
			this.AnimateToAbscissa(contentGroup.X + distanceSinceLastFrame.x, instant: true);
			// For example, 12 px in a 0.016 s frame gives 750 px/s, which becomes the inertia
			// speed on release.
			draggingSpeed = distanceSinceLastFrame.x / Time.deltaTime;
		}

		private void ContentGroupDragArea_DragComplete(IUIDragArea source, Vector2 position) 
        {
			causeOfMove = CauseOfMove.Inertia;
			inertiaSpeed = draggingSpeed;
		}

		/// <summary>
		/// In god mode a complete-technology order is posted, and then the normal queue handling
		/// below still runs. A queued item moves to the front of the queue with Alt, or is removed
		/// without it. An Unlocked or Unknown_BigClue item is enqueued at the start with Alt, or at
		/// the end without it. Items in any other state post no queue order.
		/// </summary>
		private void TechnologyItem_Switch(TechnologyItem technologyItem, Boolean state) 
        {
			// This method is called when clicking the left mouse button on any TechnologyItem

			if (GodMode.Enabled)
			{
				SandboxManager.PostOrder(new EditorOrderCompleteTechnology
                {
					EmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex,
					TechnologyName = technologyItem.TechnologyDefinitionName
				});
			}

			IInputService inputService = Cyrotor.Framework.Services.GetService<IInputService>();
			bool alt = InputUtils.IsAltPressed();

			if (technologyItem.IsInQueue) 
            {
				if (alt)
				{
					SandboxManager.PostOrder(new OrderMoveTechnologyInQueue {
						FromTechnologyIndex = technologyItem.IndexInQueue,
						ToTechnologyIndex = 0
					});
				}
				else
				{
					SandboxManager.PostOrder(new OrderRemoveTechnologyAt {
						TechnologyIndexInQueue = technologyItem.IndexInQueue
					});
				}
			}
			else 
            {
				if (technologyItem.TechnologyState == TechnologyStates.Unlocked || technologyItem.TechnologyState == TechnologyStates.Unknown_BigClue) 
                {
					SandboxManager.PostOrder(new OrderEnqueueTechnology {
						TechnologyName = technologyItem.TechnologyDefinitionName,
						EnqueuePosition = alt ? EnqueuePosition.Start : EnqueuePosition.End
					});
				}
			}
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			WindowsUtils.HideWindow(this);
		}

		/// <summary>
		/// The era header's table is made non-interactive only when the last input came from a
		/// gamepad. Without the service, it stays interactive.
		/// </summary>
		private void UpdateEraBlibsInteractionBasedOnInputDevice()
		{
			IDetectInputTypeService service = Cyrotor.Framework.Services.GetService<IDetectInputTypeService>();
			if (service != null && service.GetLastInputType() == InputType.GamePad)
			{
				eraHeader.SetEraBlibsTableInterative(false);
				return;
			}
			eraHeader.SetEraBlibsTableInterative(true);
		}
		#endregion
	}
}
