/*
 * Shows how a minor faction's ideology relates to the local empire's, in three parts. It lists
 * orientation tags for the minor's strongly leaning axes, one comparison row per ideological axis,
 * and a segmented bar of cultural proximity levels with a cursor at the current value. Axis rows
 * and proximity segments are built from their databases in OnPresentationStarted and torn down in
 * OnPresentationShuttingDown, while the pools and the proximity tooltip are set up in Load and
 * released in Unload. Refresh must come after OnPresentationStarted, because it reads the axis
 * definitions and the segment array that call builds. Orientation items are pooled and reused
 * across refreshes, and surplus ones are unbound rather than released.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Framework;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Sandbox;
	using Cyrotor.Mercury.UI.Tooltips;
	using Cyrotor.UI;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Renderers;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	using Cyrotor;
	using Rounding = Cyrotor.Mercury.UI.Helpers.Rounding;

	public class MinorFactionIdeologiesPanel : UIComponent
	{
		/// <summary>
		/// An axis value at or below -1 counts as leaning left, and one at or above 1 as leaning
		/// right; values in between, such as 0, get no orientation item.
		/// MinorFactionIdeologiesPanel_AxisCursors also reads the left threshold.
		/// </summary>
		public const int IdeologyAxisLeftThreshold = -1;
		public const int IdeologyAxisRightThreshold = 1;

		/// <summary>
		/// Two orientation items are created up front in Load; more are taken from the pool when a
		/// refresh needs them.
		/// </summary>
		public const int OrientationItemsToReserve = 2;

		[SerializeField, Header("Orientation")]
		private UITransform orientationItemTable;

		[SerializeField]
		private MinorFactionIdeologiesPanel_OrientationItem orientationItemSample;

		[NonSerialized]
		private List<MinorFactionIdeologiesPanel_OrientationItem> orientationItemList = new List<MinorFactionIdeologiesPanel_OrientationItem>(OrientationItemsToReserve);

		[NonSerialized]
		private Pool<MinorFactionIdeologiesPanel_OrientationItem> orientationItemPool;

		[SerializeField, Header("Ideologies")]
		private UITransform ideologyAxisTable;

		[SerializeField]
		private MinorFactionIdeologiesPanel_AxisItem ideologyAxisSample;

		[NonSerialized]
		private IdeologicalAxisDefinition[] ideologyAxisDefinitions;

		[NonSerialized]
		private List<MinorFactionIdeologiesPanel_AxisItem> ideologyAxisItemList = new List<MinorFactionIdeologiesPanel_AxisItem>();

		[NonSerialized]
		private Pool<MinorFactionIdeologiesPanel_AxisItem> ideologyAxisPool;

		[SerializeField, Header("Proximity")]
		private UITransform segmentGroup;
		[SerializeField]
		private CulturalProximityTooltipBrick_SegmentItem segmentSample;

		/// <summary>
		/// Every segment child under segmentGroup, sorted by RangeMin; null before
		/// OnPresentationStarted and after shutdown.
		/// </summary>
		[NonSerialized]
		private CulturalProximityTooltipBrick_SegmentItem[] allSegments;

		[SerializeField]
		private UITransform cursorGroup;
		[SerializeField]
		private UILabel cursorLabel;

		[SerializeField]
		private UITooltip proximitytooltip;
		[NonSerialized]
		private CulturalProximityTooltipTarget proximityTooltipTarget = new CulturalProximityTooltipTarget();

		public void OnPresentationStarted()
		{
			this.BindProximitySegments();
			this.BindIdeologyAxes();
		}
		public void OnPresentationShuttingDown()
		{
			this.UnbindProximitySegments();
			this.UnbindIdeologyAxes();
		}

		/// <summary>
		/// Uses the local empire from the game snapshot and the minor empire that owns the
		/// settlement under the settlement cursor.
		/// </summary>
		public void Refresh()
		{
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			int minorEmpireIndex = Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex;

			ref EmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[localEmpireIndex];
			ref EmpireInfo minorEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[minorEmpireIndex];

			this.Refresh(ref localEmpireInfo, ref minorEmpireInfo);
		}
		public void Refresh(ref EmpireInfo localEmpireInfo, ref EmpireInfo minorEmpireInfo)
		{
			ref IdeologyInfo minorIdeologyInfo = ref minorEmpireInfo.IdeologyInfo;

			this.RefreshOrientationItems(ref minorIdeologyInfo);
			this.RefreshIdeologyAxes(ref localEmpireInfo, ref minorEmpireInfo);
			this.RefreshProximitySegments(localEmpireInfo.EmpireIndex, ref minorIdeologyInfo);
		}

		protected override void Load()
		{
			base.Load();

			this.orientationItemPool.Load(this.orientationItemTable, this.orientationItemSample);
			this.orientationItemPool.ReserveItems(OrientationItemsToReserve);

			this.ideologyAxisPool.Load(this.ideologyAxisTable, this.ideologyAxisSample);

			this.proximitytooltip.Bind(TooltipUtils.CulturalProximity, this.proximityTooltipTarget, null);
		}
		protected override void Unload()
		{
			this.proximityTooltipTarget.Clear();
			this.proximitytooltip.Unbind();

			// Axis items go back to the pool in UnbindIdeologyAxes during presentation shutdown,
			// so only the pool itself is unloaded here.
			this.ideologyAxisPool.Unload();

			// Orientation items are unbound and returned to the pool before the pool is unloaded.
			this.ReleaseOrientationItems();
			this.orientationItemPool.Unload();
			
			base.Unload();
		}

		private void ReleaseOrientationItems()
		{
			int activeCount = this.orientationItemList.Count;
			for (int i = 0; i < activeCount; ++i)
			{
				this.orientationItemList[i].Unbind();
				this.orientationItemPool.ReleaseItem(this.orientationItemList[i]);
			}

			this.orientationItemList.Clear();
		}
		/// <summary>
		/// Walks the minor's axes in order and binds the next list slot for each axis that crosses
		/// a threshold, passing isLeft for the direction. The list grows from the pool only when
		/// the active count reaches its length, and slots past the active count are unbound but
		/// kept for reuse. Example: values -2, 0 and 1 with three cached items bind item 0 as left,
		/// item 1 as right, and unbind item 2.
		/// </summary>
		private void RefreshOrientationItems(ref IdeologyInfo ideologyInfo)
		{
			int axisCount = ideologyInfo.AxisInfo.Length;
			int activeIndex = 0;
			for (int axisIndex = 0; axisIndex < axisCount; ++axisIndex)
			{
				ref IdeologicalAxisInfo ideologyAxisInfo = ref ideologyInfo.AxisInfo.Data[axisIndex];
				bool isLeft = ideologyAxisInfo.Value <= IdeologyAxisLeftThreshold;
				bool isRight = ideologyAxisInfo.Value >= IdeologyAxisRightThreshold;
				if (isLeft || isRight)
				{
					if (activeIndex == this.orientationItemList.Count)
					{
						MinorFactionIdeologiesPanel_OrientationItem orientationItem = this.orientationItemPool.GetOrCreateItem(false);
						this.orientationItemList.Add(orientationItem);
					}
					this.orientationItemList[activeIndex].Bind(ref ideologyAxisInfo, isLeft);
					activeIndex++;
				}
			}

			int cachedCount = this.orientationItemList.Count;
			for (; activeIndex < cachedCount; ++activeIndex)
			{
				this.orientationItemList[activeIndex].Unbind();
			}
		}

		/// <summary>
		/// Builds one axis row per database definition, in database order, after reserving pool
		/// items and list capacity for that many.
		/// </summary>
		private void BindIdeologyAxes()
		{
			IDatabase<IdeologicalAxisDefinition> database = Databases.GetDatabase<IdeologicalAxisDefinition>();
			this.ideologyAxisDefinitions = database.GetValues();
			int axisCount = this.ideologyAxisDefinitions.Length;

			this.ideologyAxisPool.ReserveItems(axisCount);
			if (this.ideologyAxisItemList.Capacity < axisCount)
			{
				this.ideologyAxisItemList.Capacity = axisCount;
			}
			for (int axisIndex = 0; axisIndex < axisCount; ++axisIndex)
			{
				this.ideologyAxisItemList.Add(this.ideologyAxisPool.GetOrCreateItem(false));
				this.ideologyAxisItemList[axisIndex].Bind(this.ideologyAxisDefinitions[axisIndex]);
			}
		}
		private void UnbindIdeologyAxes()
		{
			int activeCount = this.ideologyAxisItemList.Count;
			for (int i = 0; i < activeCount; ++i)
			{
				MinorFactionIdeologiesPanel_AxisItem axisItem = this.ideologyAxisItemList[i];
				axisItem.Unbind();
				this.ideologyAxisPool.ReleaseItem(axisItem);
			}

			this.ideologyAxisItemList.Clear();
			this.ideologyAxisDefinitions = null;
		}
		/// <summary>
		/// For each axis row, finds the index whose local axis name matches the row, then passes
		/// the local and minor axis info at that same index, so both empires' AxisInfo arrays must
		/// share one axis order. The search covers as many indices as there are definitions and
		/// stops at the first match; a row with no match keeps its previous state.
		/// </summary>
		private void RefreshIdeologyAxes(ref EmpireInfo localEmpireInfo, ref EmpireInfo minorEmpireInfo)
		{
			ref IdeologyInfo localIdeologyInfo = ref localEmpireInfo.IdeologyInfo;
			ref readonly IdeologyInfo minorIdeologyInfo = ref minorEmpireInfo.IdeologyInfo;

			int definitionCount = this.ideologyAxisDefinitions.Length;
			int activeCount = this.ideologyAxisItemList.Count;

			for (int activeIndex = 0; activeIndex < activeCount; ++activeIndex)
			{
				for (int axisIndex = 0; axisIndex < definitionCount; ++axisIndex)
				{
					if (this.ideologyAxisItemList[activeIndex].AxisName == localIdeologyInfo.AxisInfo[axisIndex].AxisName)
					{
						this.ideologyAxisItemList[activeIndex].Refresh(localEmpireInfo.EmpireIndex, minorEmpireInfo.EmpireIndex, ref localIdeologyInfo.AxisInfo.Data[axisIndex], ref minorIdeologyInfo.AxisInfo.Data[axisIndex]);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Reuses segment items already under segmentGroup and instantiates more from segmentSample
		/// until there is one per proximity definition; any leftover children are hidden.
		/// </summary>
		private void BindProximitySegments()
		{
			IDatabase<CulturalProximityDefinition> database = Databases.GetDatabase<CulturalProximityDefinition>();
			CulturalProximityDefinition[] allDefinitions = database.GetValues();

			int totalSegmentCount = allDefinitions.Length;
			List<CulturalProximityTooltipBrick_SegmentItem> activeList = new();
			this.segmentGroup.GetComponentsInChildren(activeList);

			int first = 0;
			for (; first < totalSegmentCount; ++first)
			{
				if (first == activeList.Count)
				{
					activeList.Add(this.segmentGroup.InstantiateChild(this.segmentSample.transform).GetComponent<CulturalProximityTooltipBrick_SegmentItem>());
				}
				CulturalProximityDefinition definition = allDefinitions[first];
				CulturalProximityTooltipBrick_SegmentItem segment = activeList[first];
				segment.Bind(definition);
				// The layout weight is the definition's range width times 100, truncated: a range
				// from 0.25 to 0.5 gives 25.
				segment.UITransform.ResizeWeight = (int)((definition.RangeMax - definition.RangeMin) * 100);
			}

			int last = activeList.Count;
			for (; first < last; ++first)
			{
				activeList[first].UITransform.VisibleSelf = false;
			}

			// After the hiding loop, first equals activeList.Count, so the array holds every
			// child, hidden spares included.
			Array.Resize(ref this.allSegments, first);
			activeList.CopyTo(0, this.allSegments, 0, first);
			// Sorting by RangeMin and then setting sibling indices orders the bar from lowest to
			// highest range whatever the database order; SetPosition marks the first and last
			// entries.
			Array.Sort(this.allSegments, (lhs, rhs) => lhs.RangeMin.CompareTo(rhs.RangeMin));

			for (int i = 0; i < first; ++i)
			{
				this.allSegments[i].transform.SetSiblingIndex(i);
				this.allSegments[i].SetPosition(i == 0, i == first - 1);
			}
		}
		private void UnbindProximitySegments()
		{
			int count = this.allSegments?.Length ?? 0;
			for (int i = 0; i < count; ++i)
			{
				CulturalProximityTooltipBrick_SegmentItem segment = this.allSegments[i];
				segment.Unbind();
			}

			this.allSegments = null;
		}
		private void RefreshProximitySegments(int localEmpireIndex, ref IdeologyInfo minorIdeologyInfo)
		{
			// The minor's proximity toward the local empire is stored at the local empire's index.
			ref CulturalProximityInfo prox = ref minorIdeologyInfo.CulturalProximityPerEmpire.Data[localEmpireIndex];
			StaticString proximityName = prox.CulturalProximityDefinitionName;
			FixedPoint proximity = prox.Value;

			CulturalProximityTooltipBrick_SegmentItem current = null;
			int totalSegmentCount = this.allSegments.Length;
			// Highlights only the segment whose definition name matches the current proximity
			// level, and keeps that segment for placing the cursor.
			for (int i = 0; i < totalSegmentCount; ++i)
			{
				if (this.allSegments[i].CulturalProximityDefinitionName == proximityName)
				{
					current = this.allSegments[i];
					this.allSegments[i].SetHighlighted(true);
				}
				else
				{
					this.allSegments[i].SetHighlighted(false);
				}
			}

			this.cursorLabel.Text = FormatUtils.FormatAmount(proximity, false, Rounding.None, false, 0, true);

			// Without a matching segment the cursor keeps its previous position, and only its text
			// changes.
			if (current != null)
			{
				// The cursor sits at the value's fraction within the matching segment. For a range
				// of 20 to 40 and a proximity of 25 the fraction is 0.25, so X is the segment's X
				// plus a quarter of its width, and the pivot moves to match.
				float percent = (float)((proximity - current.RangeMin) / (current.RangeMax - current.RangeMin));
				this.cursorGroup.Pivot = new Vector2(percent, 0f);
				this.cursorGroup.X = (current.UITransform.X + (percent * current.UITransform.Width));
				// The label is centred on the cursor, then clamped to stay within the segment: its
				// left edge can't go below the segment's Left or past Right minus the label width.
				float w2 = this.cursorLabel.TextWidthWithMargins * 0.5f;
				float left = this.cursorGroup.X - w2;
				left = Mathf.Clamp(left, current.UITransform.Left, current.UITransform.Right - w2 * 2);
				this.cursorLabel.UITransform.X = left;
			}

			CulturalProximityUIMapper mapper = DataUtils.GetUIMapper<CulturalProximityUIMapper>(proximityName);
			this.proximityTooltipTarget.Description = mapper?.MinorFactionDescription ?? TextUtils.ErrorText($"Missing CulturalProximityUIMapper '{proximityName}'");


			// NOTE: Overriding values from First Pass!
			ref EmpireInfo localEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
			// The local empire here comes from GameUtils.GetCurrentEmpireInfo, not from
			// localEmpireIndex. With the exotic ability flag set, the tooltip shows the local
			// faction's gameplay orientation and a hint naming the local empire.
			if (localEmpireInfo.ExoticAbilityFlags.HasFlag(ExoticAbilityFlags.AlwaysHasMaxCulturalProximityToMinorEmpire))
			{
				this.proximityTooltipTarget.GameplayOrientation = GameUtils.GetGameplayOrientation(localEmpireInfo.CurrentFactionDefinitionName);
				this.proximityTooltipTarget.GameplayOrientationHint = TextUtils.StartLocalize("%GameplayOrientationHintAlwaysHasMaxCulturalProximityMe").AddParam(GameUtils.GetEmpireName(localEmpireInfo.EmpireIndex, EmpireColor.Primary, false), false).Translate();
			}
			else 
			{
				// NOTE: Has to be 'None' and '!HasFlag(Any)' doesn't work!
				this.proximityTooltipTarget.GameplayOrientation = GameplayOrientation.None;
			}
		}
	}
}
