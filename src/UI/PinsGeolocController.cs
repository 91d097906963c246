using System;
using System.Collections.Generic;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;
using PositioningUtils = Cyrotor.Mercury.UI.Helpers.PositioningUtils;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Matches geoloc info to pooled pins each refresh, keeps them on screen and spreads apart pins
	/// whose cores overlap.
	/// </summary>
	public abstract class PinsGeolocController<TSubset, TGeoloc, TGeolocInfo> where TSubset : class, IPinsSubset where TGeoloc : PinGeolocItem<TGeolocInfo> where TGeolocInfo : struct
	{
		[SerializeField]
		private UITransform geolocGroup;

		[SerializeField]
		private PrefabReference geolocPrefab;

		private TSubset client;

		private Pool<TGeoloc> geolocPool;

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

		public void Refresh(TGeolocInfo[] allInfo, int allInfoLength, bool isHiddenByConfig, ref Vector2 pinWidthHeight, Camera camera)
		{
			// Count of pins kept this refresh; entries before it are the live, ordered pins.
			int num = 0;
			if (!isHiddenByConfig && CanDisplayGeoloc())
			{
				OnBeginRefresh();
				for (int i = 0; i < allInfoLength; i++)
				{
					ref TGeolocInfo info = ref allInfo[i];
					if (IsRelevant(ref info, i))
					{
						TGeoloc val = null;
						// The search starts past the kept pins, so a pin matched once is not
						// matched again.
						int num2 = IndexOfGeoloc(ref info, num);
						if (num2 >= 0)
						{
							val = currentGeolocs[num2];
							// The old slot is nulled so the release pass does not hand this pin
							// back to the pool.
							currentGeolocs[num2] = null;
						}
						else
						{
							val = geolocPool.GetOrCreateItem();
							BindItem(val, ref info, i);
						}
						RefreshItem(val, ref info, i);
						// Inserting at the kept count moves reused and new pins ahead of unmatched
						// ones, which then form the tail.
						currentGeolocs.Insert(num++, val);
					}
				}
				// Everything past the kept count was not matched this refresh and goes back to the
				// pool.
				ReleaseGeolocs(num);
				OnEndRefresh();
			}
			else
			{
				ReleaseGeolocs();
			}
			// Positions are refreshed even when everything was released, which then does nothing.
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
			for (int i = startIndex; i < count; i++)
			{
				TGeoloc val = currentGeolocs[i];
				if ((UnityEngine.Object)val != (UnityEngine.Object)null && val.IsBoundTo(ref info))
				{
					return i;
				}
			}
			return -1;
		}

		private void RefreshGeolocsPositions(ref Vector2 pinWidthHeight, Camera camera)
		{
			Rect rect = new Rect(Vector2.zero, geolocGroup.WidthHeight);
			int count = currentGeolocs.Count;
			for (int i = 0; i < count; i++)
			{
				TGeoloc val = currentGeolocs[i];
				Vector3 position = Helpers.PositioningUtils.ComputeWorldPosition(((PinGeolocItem<TGeolocInfo>)val).WorldPosition.ToTileIndex());
				Vector2 vector = Helpers.PositioningUtils.ComputeScreenPosition(ref position, camera);
				// Raises the anchor by half the pin height.
				vector.y -= pinWidthHeight.y * 0.5f;
				Vector2 widthHeight = ((UIComponent)val).UITransform.WidthHeight;
				Rect rect2 = new Rect(vector, widthHeight);
				Vector2 pivot = ((UIComponent)val).UITransform.Pivot;
				GeolocClamping geolocClamping = GeolocClamping.None;
				// Only one side per axis is clamped; a pin wider than the screen is pushed right
				// and never also left.
				if (rect2.xMin < rect.xMin)
				{
					rect2.x += rect.xMin - rect2.xMin;
					geolocClamping |= GeolocClamping.Left;
				}
				else if (rect2.xMax > rect.xMax)
				{
					rect2.x -= rect2.xMax - rect.xMax;
					geolocClamping |= GeolocClamping.Right;
				}
				if (rect2.yMin < rect.yMin)
				{
					rect2.y += rect.yMin - rect2.yMin;
					geolocClamping |= GeolocClamping.Top;
				}
				else if (rect2.yMax > rect.yMax)
				{
					rect2.y -= rect2.yMax - rect.yMax;
					geolocClamping |= GeolocClamping.Bottom;
				}
				// Turns the clamped rect's corner back into a pivot-based position.
				Vector2 position2 = new Vector2(rect2.xMin + widthHeight.x * pivot.x, rect2.yMin + widthHeight.y * pivot.y);
				((PinGeolocItem<TGeolocInfo>)val).SetPosition(ref vector, ref position2);
				((PinGeolocItem<TGeolocInfo>)val).CurrentClamping = geolocClamping;
			}
			HandleCollisions();
		}

		/// <summary>
		/// Clusters are built greedily: each pin gathers later pins that overlap the growing
		/// bounding box, so a pin can be moved by more than one cluster.
		/// </summary>
		private void HandleCollisions()
		{
			workingCluster.Clear();
			int count = currentGeolocs.Count;
			for (int i = 0; i < count; i++)
			{
				TGeoloc val = currentGeolocs[i];
				Rect coreBorders = ((PinGeolocItem<TGeolocInfo>)val).ComputeCoreRect();
				workingCluster.Add(val);
				for (int j = i + 1; j < count; j++)
				{
					TGeoloc val2 = currentGeolocs[j];
					Rect rect = ((PinGeolocItem<TGeolocInfo>)val2).ComputeCoreRect();
					if (coreBorders.Overlaps(rect))
					{
						workingCluster.Add(val2);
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

		private void SortCurrentCluster()
		{
			Vector2 vector = geolocGroup.WidthHeight;
			int count = workingCluster.Count;
			for (int i = 0; i < count; i++)
			{
				TGeoloc val = workingCluster[i];
				Rect rect = ((PinGeolocItem<TGeolocInfo>)val).ComputeCoreRect();
				Vector2 vector2 = rect.center - vector * 0.5f;
				// Y is flipped so angles run in the usual math direction from the screen centre.
				vector2.y *= -1f;
				float num = Vector2.Distance(Vector2.zero, vector2);
				// A core centred exactly on the screen centre gives a zero distance and a NaN
				// angle.
				Vector2 vector3 = vector2 / num;
				((PinGeolocItem<TGeolocInfo>)val).Angle = Mathf.Atan2(vector3.y, vector3.x);
			}
			workingCluster.Sort(PinGeolocItem<TGeolocInfo>.CompareByAngle);
		}

		private void ResolveCurrentCluster()
		{
			SortCurrentCluster();
			int count = workingCluster.Count;
			int num = -1;
			int num2 = count;
			int num3 = 0;
			for (int i = 0; i < count; i++)
			{
				TGeoloc val = workingCluster[i];
				if (((PinGeolocItem<TGeolocInfo>)val).ClampedHorizontally && ((PinGeolocItem<TGeolocInfo>)val).ClampedVertically)
				{
					num2 = Mathf.Min(i, num2);
					num3++;
				}
			}
			// The anchor stays put: the middle of corner-clamped pins if any, else the middle of
			// the cluster, e.g. 5 pins with none clamped on both axes gives index 2.
			num = ((num3 <= 0) ? (count / 2) : (num2 + num3 / 2));
			Rect lhs = ((PinGeolocItem<TGeolocInfo>)workingCluster[num]).ComputeCoreRect();
			Rect previousRect = lhs;
			// Pins before the anchor are chained one after another, each placed next to the one
			// moved before it.
			for (int num4 = num - 1; num4 >= 0; num4--)
			{
				MoveClockwise(workingCluster[num4], ref previousRect);
			}
			previousRect = lhs;
			for (int j = num + 1; j < count; j++)
			{
				MoveCounterClockwise(workingCluster[j], ref previousRect);
			}
		}

		private void MoveClockwise(TGeoloc item, ref Rect previousRect)
		{
			Rect lhs = ((PinGeolocItem<TGeolocInfo>)item).ComputeCoreRect();
			GeolocClamping geolocClamping = ((PinGeolocItem<TGeolocInfo>)item).CurrentClamping;
			switch (geolocClamping)
			{
			// A corner-clamped pin is treated as clamped on one side, chosen so the chain keeps
			// turning clockwise around the screen edge.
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
				// Y moves until the two core rects just touch on the given side.
				position2D.y -= lhs.yMax - previousRect.yMin;
			}
			else if ((geolocClamping & GeolocClamping.Right) != 0)
			{
				position2D.y += previousRect.yMax - lhs.yMin;
			}
			if ((geolocClamping & GeolocClamping.Top) != 0)
			{
				position2D.x += previousRect.xMax - lhs.xMin;
			}
			else if ((geolocClamping & GeolocClamping.Bottom) != 0)
			{
				position2D.x -= lhs.xMax - previousRect.xMin;
			}
			((PinGeolocItem<TGeolocInfo>)item).SetPosition(ref position2D);
			previousRect = ((PinGeolocItem<TGeolocInfo>)item).ComputeCoreRect();
		}

		private void MoveCounterClockwise(TGeoloc item, ref Rect previousRect)
		{
			Rect lhs = ((PinGeolocItem<TGeolocInfo>)item).ComputeCoreRect();
			GeolocClamping geolocClamping = ((PinGeolocItem<TGeolocInfo>)item).CurrentClamping;
			switch (geolocClamping)
			{
			// The side choices mirror MoveClockwise so this chain turns the other way.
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
				position2D.y += previousRect.yMax - lhs.yMin;
			}
			else if ((geolocClamping & GeolocClamping.Right) != 0)
			{
				position2D.y -= lhs.yMax - previousRect.yMin;
			}
			if ((geolocClamping & GeolocClamping.Top) != 0)
			{
				position2D.x -= lhs.xMax - previousRect.xMin;
			}
			else if ((geolocClamping & GeolocClamping.Bottom) != 0)
			{
				position2D.x += previousRect.xMax - lhs.xMin;
			}
			((PinGeolocItem<TGeolocInfo>)item).SetPosition(ref position2D);
			previousRect = ((PinGeolocItem<TGeolocInfo>)item).ComputeCoreRect();
		}

		private void ReleaseGeolocs(int startIndex = 0)
		{
			int count = currentGeolocs.Count;
			for (int i = startIndex; i < count; i++)
			{
				TGeoloc val = currentGeolocs[i];
				if ((UnityEngine.Object)val != (UnityEngine.Object)null)
				{
					((UIShowable)val).Hide(instant: false);
					((PinGeolocItem<TGeolocInfo>)val).Unbind();
					geolocPool.ReleaseItem(val);
				}
			}
			// Nulled slots are still removed here even when nothing needed releasing.
			currentGeolocs.RemoveRange(startIndex, count - startIndex);
		}
	}
}
