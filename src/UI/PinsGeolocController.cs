/*
 * Keeps one pooled geoloc item per relevant info entry, reusing items already bound to the same
 * entry. It places each item at the screen projection of its tile, clamps it inside the group rect
 * and spreads overlapping items around the group centre. PostLoad must run before Refresh to set
 * the subset and load the pool; PreUnload unloads them. Subclasses decide relevance, binding and
 * per-item refresh through the abstract hooks, which Refresh calls between OnBeginRefresh and
 * OnEndRefresh. currentGeolocs is the only record of shown items, and workingCluster is scratch
 * space reused for each collision group.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;
using PositioningUtils = Cyrotor.Mercury.UI.Helpers.PositioningUtils;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	public abstract class PinsGeolocController<TSubset, TGeoloc, TGeolocInfo> where TSubset : class, IPinsSubset where TGeoloc : PinGeolocItem<TGeolocInfo> where TGeolocInfo : struct
	{
		[SerializeField]
		private UITransform geolocGroup;

		[SerializeField]
		private PrefabReference geolocPrefab;

		private TSubset client;

		private Pool<TGeoloc> geolocPool;

		/// <summary>
		/// After each Refresh, ordered like the info entries that produced the items. Holds null
		/// slots only while Refresh runs.
		/// </summary>
		private List<TGeoloc> currentGeolocs = new List<TGeoloc>();

		private List<TGeoloc> workingCluster = new List<TGeoloc>();

		protected TSubset PinsSubset => client;

		public void PostLoad(TSubset subset)
		{
			client = subset;
			geolocPool.Load(geolocGroup, geolocPrefab);
		}

		public void PreUnload()
		{
			geolocPool.Unload();
			client = null;
		}

		/// <summary>
		/// Entries at allInfoLength and beyond are ignored, so the array may be longer than the
		/// used count.
		/// </summary>
		public void Refresh(TGeolocInfo[] allInfo, int allInfoLength, bool isHiddenByConfig, ref Vector2 pinWidthHeight, Camera camera)
		{
			// Items below index keptCount are the ones already placed in this pass, in info order.
			// The search for a reusable item starts at keptCount so that placed items are not
			// matched twice.
			int keptCount = 0;
			if (!isHiddenByConfig && CanDisplayGeoloc())
			{
				OnBeginRefresh();
				for (int i = 0; i < allInfoLength; i++)
				{
					ref TGeolocInfo info = ref allInfo[i];
					if (IsRelevant(ref info, i))
					{
						TGeoloc geoloc = null;
						int existingIndex = IndexOfGeoloc(ref info, keptCount);
						if (existingIndex >= 0)
						{
							geoloc = currentGeolocs[existingIndex];
							// The old slot is left null rather than removed, and the insert below
							// moves the item into the kept prefix. Example: with [A, B, C] and
							// entries for C then A, the list becomes [C, A, B, null] and then [C,
							// A, null, B, null]. Releasing from keptCount 2 returns B to the pool
							// and leaves [C, A].
							currentGeolocs[existingIndex] = null;
						}
						else
						{
							geoloc = geolocPool.GetOrCreateItem();
							BindItem(geoloc, ref info, i);
						}
						RefreshItem(geoloc, ref info, i);
						currentGeolocs.Insert(keptCount++, geoloc);
					}
				}
				// Everything past the kept prefix went unmatched in this pass and goes back to the
				// pool.
				ReleaseGeolocs(keptCount);
				OnEndRefresh();
			}
			else
			{
				ReleaseGeolocs();
			}
			// Positions are recomputed even after a full release, which leaves no items to place.
			RefreshGeolocsPositions(ref pinWidthHeight, camera);
		}

		public void Clear()
		{
			ReleaseGeolocs();
		}

		protected abstract bool CanDisplayGeoloc();

		protected virtual void OnBeginRefresh()
		{
		}

		protected abstract void BindItem(TGeoloc item, ref TGeolocInfo info, int infoIndex);

		protected abstract void RefreshItem(TGeoloc item, ref TGeolocInfo info, int infoIndex);

		protected virtual void OnEndRefresh()
		{
		}

		protected abstract bool IsRelevant(ref TGeolocInfo info, int infoIndex);

		protected int IndexOfGeoloc(ref TGeolocInfo info, int startIndex = 0)
		{
			int count = currentGeolocs.Count;
			// Null slots left by reuse during Refresh are skipped.
			for (int i = startIndex; i < count; i++)
			{
				TGeoloc geoloc = currentGeolocs[i];
				if ((UnityEngine.Object)geoloc != (UnityEngine.Object)null && geoloc.IsBoundTo(ref info))
				{
					return i;
				}
			}
			return -1;
		}

		private void RefreshGeolocsPositions(ref Vector2 pinWidthHeight, Camera camera)
		{
			// Clamping bounds: the group's own size, with its origin at zero.
			Rect rect = new Rect(Vector2.zero, geolocGroup.WidthHeight);
			int count = currentGeolocs.Count;
			for (int i = 0; i < count; i++)
			{
				TGeoloc geoloc = currentGeolocs[i];
				Vector3 position = Helpers.PositioningUtils.ComputeWorldPosition(((PinGeolocItem<TGeolocInfo>)geoloc).WorldPosition.ToTileIndex());
				Vector2 screenPosition = Helpers.PositioningUtils.ComputeScreenPosition(ref position, camera);
				// Lifts the point by half the given pin height, and that point becomes the rect's
				// corner.
				screenPosition.y -= pinWidthHeight.y * 0.5f;
				Vector2 widthHeight = ((UIComponent)geoloc).UITransform.WidthHeight;
				Rect pinRect = new Rect(screenPosition, widthHeight);
				Vector2 pivot = ((UIComponent)geoloc).UITransform.Pivot;
				GeolocClamping geolocClamping = GeolocClamping.None;
				// At most one horizontal and one vertical flag is set, so a pin that is too wide
				// is only pushed in from the left.
				if (pinRect.xMin < rect.xMin)
				{
					pinRect.x += rect.xMin - pinRect.xMin;
					geolocClamping |= GeolocClamping.Left;
				}
				else if (pinRect.xMax > rect.xMax)
				{
					// Example: a 100 wide pin at x 950 in a 1000 wide group has xMax 1050. It
					// moves back 50 to x 900 and is flagged Right.
					pinRect.x -= pinRect.xMax - rect.xMax;
					geolocClamping |= GeolocClamping.Right;
				}
				if (pinRect.yMin < rect.yMin)
				{
					pinRect.y += rect.yMin - pinRect.yMin;
					geolocClamping |= GeolocClamping.Top;
				}
				else if (pinRect.yMax > rect.yMax)
				{
					pinRect.y -= pinRect.yMax - rect.yMax;
					geolocClamping |= GeolocClamping.Bottom;
				}
				// Turns the clamped rect corner back into the pivot point the transform uses. With
				// pivot 0.5 and width 100, the position is xMin plus 50.
				Vector2 clampedPosition = new Vector2(pinRect.xMin + widthHeight.x * pivot.x, pinRect.yMin + widthHeight.y * pivot.y);
				((PinGeolocItem<TGeolocInfo>)geoloc).SetPosition(ref screenPosition, ref clampedPosition);
				((PinGeolocItem<TGeolocInfo>)geoloc).CurrentClamping = geolocClamping;
			}
			// Overlaps are checked only after every pin has its clamped position.
			HandleCollisions();
		}

		/// <summary>
		/// For each pin in turn, grows a box from its core rect by absorbing every later pin whose
		/// core rect overlaps the box as it stands at that moment. A group with more than one
		/// member is resolved. A pin can join several groups as the outer loop reaches later pins.
		/// </summary>
		private void HandleCollisions()
		{
			workingCluster.Clear();
			int count = currentGeolocs.Count;
			for (int i = 0; i < count; i++)
			{
				TGeoloc geoloc = currentGeolocs[i];
				Rect coreBorders = ((PinGeolocItem<TGeolocInfo>)geoloc).ComputeCoreRect();
				workingCluster.Add(geoloc);
				for (int j = i + 1; j < count; j++)
				{
					TGeoloc otherGeoloc = currentGeolocs[j];
					Rect rect = ((PinGeolocItem<TGeolocInfo>)otherGeoloc).ComputeCoreRect();
					if (coreBorders.Overlaps(rect))
					{
						workingCluster.Add(otherGeoloc);
						coreBorders.xMin = Mathf.Min(coreBorders.xMin, rect.xMin);
						coreBorders.xMax = Mathf.Max(coreBorders.xMax, rect.xMax);
						coreBorders.yMin = Mathf.Min(coreBorders.yMin, rect.yMin);
						coreBorders.yMax = Mathf.Max(coreBorders.yMax, rect.yMax);
					}
				}
				if (workingCluster.Count > 1)
				{
					ResolveCurrentCluster();
				}
				workingCluster.Clear();
			}
		}

		/// <summary>
		/// Gives each cluster member the angle, in radians from -π to π, of its core centre around
		/// the group centre with y negated, then sorts the cluster by ascending angle.
		/// </summary>
		private void SortCurrentCluster()
		{
			Vector2 groupSize = geolocGroup.WidthHeight;
			int count = workingCluster.Count;
			for (int i = 0; i < count; i++)
			{
				TGeoloc geoloc = workingCluster[i];
				Rect rect = ((PinGeolocItem<TGeolocInfo>)geoloc).ComputeCoreRect();
				Vector2 offsetFromCenter = rect.center - groupSize * 0.5f;
				offsetFromCenter.y *= -1f;
				float distanceFromCenter = Vector2.Distance(Vector2.zero, offsetFromCenter);
				Vector2 directionFromCenter = offsetFromCenter / distanceFromCenter;
				((PinGeolocItem<TGeolocInfo>)geoloc).Angle = Mathf.Atan2(directionFromCenter.y, directionFromCenter.x);
			}
			workingCluster.Sort(PinGeolocItem<TGeolocInfo>.CompareByAngle);
		}

		private void ResolveCurrentCluster()
		{
			SortCurrentCluster();
			int count = workingCluster.Count;
			int anchorIndex = -1;
			int firstCornerClampedIndex = count;
			int cornerClampedCount = 0;
			for (int i = 0; i < count; i++)
			{
				TGeoloc geoloc = workingCluster[i];
				if (((PinGeolocItem<TGeolocInfo>)geoloc).ClampedHorizontally && ((PinGeolocItem<TGeolocInfo>)geoloc).ClampedVertically)
				{
					firstCornerClampedIndex = Mathf.Min(i, firstCornerClampedIndex);
					cornerClampedCount++;
				}
			}
			// The anchor stays in place. It is the middle of the sorted cluster, or the middle of
			// the corner-clamped members when there are any. Example: five members with none in a
			// corner give index 2; corner members at 1, 2 and 3 give 1 + 3 / 2 = 2.
			anchorIndex = ((cornerClampedCount <= 0) ? (count / 2) : (firstCornerClampedIndex + cornerClampedCount / 2));
			Rect anchorRect = ((PinGeolocItem<TGeolocInfo>)workingCluster[anchorIndex]).ComputeCoreRect();
			Rect previousRect = anchorRect;
			// Members before the anchor are chained backward from it and those after it forward,
			// each placed against the rect of the one moved just before.
			for (int clusterIndex = anchorIndex - 1; clusterIndex >= 0; clusterIndex--)
			{
				MoveClockwise(workingCluster[clusterIndex], ref previousRect);
			}
			previousRect = anchorRect;
			for (int j = anchorIndex + 1; j < count; j++)
			{
				MoveCounterClockwise(workingCluster[j], ref previousRect);
			}
		}

		/// <summary>
		/// Moves an item so its core rect sits edge to edge with previousRect along the side it is
		/// clamped to, then hands its new core rect back through previousRect for the next item. A
		/// corner clamp is first reduced to the single side given by this switch.
		/// </summary>
		private void MoveClockwise(TGeoloc item, ref Rect previousRect)
		{
			Rect itemRect = ((PinGeolocItem<TGeolocInfo>)item).ComputeCoreRect();
			GeolocClamping geolocClamping = ((PinGeolocItem<TGeolocInfo>)item).CurrentClamping;
			switch (geolocClamping)
			{
			case GeolocClamping.TopLeft:
				geolocClamping = GeolocClamping.Top;
				break;
			case GeolocClamping.TopRight:
				geolocClamping = GeolocClamping.Right;
				break;
			case GeolocClamping.BottomLeft:
				geolocClamping = GeolocClamping.Left;
				break;
			case GeolocClamping.BottomRight:
				geolocClamping = GeolocClamping.Bottom;
				break;
			}
			Vector2 position2D = ((UIComponent)item).UITransform.Position2D;
			if ((geolocClamping & GeolocClamping.Left) != 0)
			{
				// Example: previous yMin 100 and item yMax 120 reduce y by 20, so the item's yMax
				// meets 100.
				position2D.y -= itemRect.yMax - previousRect.yMin;
			}
			else if ((geolocClamping & GeolocClamping.Right) != 0)
			{
				position2D.y += previousRect.yMax - itemRect.yMin;
			}
			if ((geolocClamping & GeolocClamping.Top) != 0)
			{
				position2D.x += previousRect.xMax - itemRect.xMin;
			}
			else if ((geolocClamping & GeolocClamping.Bottom) != 0)
			{
				position2D.x -= itemRect.xMax - previousRect.xMin;
			}
			((PinGeolocItem<TGeolocInfo>)item).SetPosition(ref position2D);
			previousRect = ((PinGeolocItem<TGeolocInfo>)item).ComputeCoreRect();
		}

		/// <summary>
		/// Mirror of MoveClockwise: each side pairs the opposite edges, and each corner reduces to
		/// the other side.
		/// </summary>
		private void MoveCounterClockwise(TGeoloc item, ref Rect previousRect)
		{
			Rect itemRect = ((PinGeolocItem<TGeolocInfo>)item).ComputeCoreRect();
			GeolocClamping geolocClamping = ((PinGeolocItem<TGeolocInfo>)item).CurrentClamping;
			switch (geolocClamping)
			{
			case GeolocClamping.TopLeft:
				geolocClamping = GeolocClamping.Left;
				break;
			case GeolocClamping.TopRight:
				geolocClamping = GeolocClamping.Top;
				break;
			case GeolocClamping.BottomLeft:
				geolocClamping = GeolocClamping.Bottom;
				break;
			case GeolocClamping.BottomRight:
				geolocClamping = GeolocClamping.Right;
				break;
			}
			Vector2 position2D = ((UIComponent)item).UITransform.Position2D;
			if ((geolocClamping & GeolocClamping.Left) != 0)
			{
				position2D.y += previousRect.yMax - itemRect.yMin;
			}
			else if ((geolocClamping & GeolocClamping.Right) != 0)
			{
				position2D.y -= itemRect.yMax - previousRect.yMin;
			}
			if ((geolocClamping & GeolocClamping.Top) != 0)
			{
				position2D.x -= itemRect.xMax - previousRect.xMin;
			}
			else if ((geolocClamping & GeolocClamping.Bottom) != 0)
			{
				position2D.x += previousRect.xMax - itemRect.xMin;
			}
			((PinGeolocItem<TGeolocInfo>)item).SetPosition(ref position2D);
			previousRect = ((PinGeolocItem<TGeolocInfo>)item).ComputeCoreRect();
		}

		private void ReleaseGeolocs(int startIndex = 0)
		{
			int count = currentGeolocs.Count;
			for (int i = startIndex; i < count; i++)
			{
				TGeoloc geoloc = currentGeolocs[i];
				if ((UnityEngine.Object)geoloc != (UnityEngine.Object)null)
				{
					((UIShowable)geoloc).Hide(instant: false);
					((PinGeolocItem<TGeolocInfo>)geoloc).Unbind();
					geolocPool.ReleaseItem(geoloc);
				}
			}
			// Removes the whole tail from startIndex, including null slots left by reuse.
			currentGeolocs.RemoveRange(startIndex, count - startIndex);
		}
	}
}
