/*
 * Converts tile indices, world positions and pawn groups into screen-space positions used to place
 * pins and other UI, and answers whether those positions fall on screen. World positions come from
 * the presentation world controller and are projected through a camera into viewport coordinates.
 * The y axis is then flipped to grow downward and scaled to the UI hierarchy's view rectangles.
 * Also holds helpers that size a selection window from its border anchors, scroll a scroll view so
 * an item is visible, and build a hex tile's screen bounding box from its corners.
 */
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Options;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Space;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class PositioningUtils
	{
		/// <summary>
		/// All three outputs come back through ref parameters; the distance is measured from the
		/// camera's transform to the tile's world position.
		/// </summary>
		public static void ComputePinPositionData(int tileIndex, Camera camera, ref Vector3 worldPosition, ref float distanceToCamera, ref Vector2 screenPosition)
		{
			worldPosition = Presentation.Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(tileIndex, true);
			screenPosition = ComputeScreenPosition(ref worldPosition, camera);
			distanceToCamera = Vector3.Distance(((Component)camera).transform.position, worldPosition);
		}
		public static Vector3 ComputeWorldPosition(int tileIndex)
		{
			return Presentation.Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(tileIndex, true);
		}

		public static Vector2 ComputeScreenPosition(ref Vector3 worldPosition, Camera camera)
		{
			// A point behind the camera gives z < 0, and the whole vector, x and y included, is
			// negated. The y axis is then flipped to grow downward and scaled into the rendered
			// rectangle. Example: viewport (0.25, 0.75) with a rendered rect at (0, 0) sized 1920
			// by 1080 gives y = 0.25 and the result (480, 270).
			Vector3 viewportPoint = camera.WorldToViewportPoint(worldPosition);
			if (viewportPoint.z < 0f)
			{
				viewportPoint *= -1f;
			}
			viewportPoint.y = 1f - viewportPoint.y;
			Rect renderedRect = UIHierarchyManager.Instance.MainFullscreenView.RenderedRect;
			viewportPoint.Scale(new Vector2(renderedRect.width, renderedRect.height));
			viewportPoint += new Vector3(renderedRect.x, renderedRect.y, 0f);
			return new Vector2(viewportPoint.x, viewportPoint.y);
		}

		public static Vector2 ComputeScreenPosition(int tileIndex, Camera camera)
		{
			Vector3 worldPosition = ComputeWorldPosition(tileIndex);
			return ComputeScreenPosition(ref worldPosition, camera);
		}

		public static void ComputeBattlePinPositionData(int attackerTileIndex, int defenderTileIndex, Camera camera, ref Vector2 screenPosition, ref float distanceToCamera)
		{
			Vector3 attackerPosition = ComputeWorldPosition(attackerTileIndex);
			Vector3 defenderPosition = ComputeWorldPosition(defenderTileIndex);
			// The defender position is passed by ref and may be changed relative to the attacker's
			// before the midpoint is taken, so the midpoint and both projections use the adjusted
			// value.
			Presentation.Presentation.PresentationWorldController.UnifyPositionCyclicity(attackerPosition, ref defenderPosition);
			Vector3 midpoint = (attackerPosition + defenderPosition) * 0.5f;
			distanceToCamera = Vector3.Distance(midpoint, ((Component)camera).transform.position);
			Vector2 attackerScreenPosition = ComputeScreenPosition(ref attackerPosition, camera);
			Vector2 defenderScreenPosition = ComputeScreenPosition(ref defenderPosition, camera);
			// The screen position is the average of the two projected points rather than the
			// projection of the world midpoint; the distance, by contrast, uses the world
			// midpoint.
			screenPosition = (attackerScreenPosition + defenderScreenPosition) * 0.5f;
		}

		/// <summary>
		/// A null holder or unit returns Vector3.zero. Otherwise x and z are the average of the
		/// pawn positions. y is the highest pawn y plus its definition's MaxHeight, never below 0
		/// because maxHeight starts at 0. Pawns without a main sub-pawn or definition still count
		/// toward the average but not the height.
		/// </summary>
		public static Vector3 ComputePawnsPinPosition(PresentationUnitHolder presentationUnitHolder)
		{
			Vector3 positionSum = Vector3.zero;
			if (presentationUnitHolder == null || presentationUnitHolder.PresentationUnit == null)
			{
				return positionSum;
			}
			PresentationUnit presentationUnit = presentationUnitHolder.PresentationUnit;
			float maxHeight = 0f;
			int count = presentationUnit.Pawns.Count;
			for (int i = 0; i < count; i++)
			{
				PresentationPawn pawn = presentationUnit.Pawns[i];
				Transform transform = pawn.Transform;
				positionSum += transform.position;
				PresentationSubPawn mainSubPawn = pawn.MainSubPawn;
				if (!((Object)mainSubPawn == (Object)null) && !((Object)mainSubPawn.PresentationPawnDefinition == (Object)null))
				{
					float pawnTop = ((Component)pawn).transform.position.y + mainSubPawn.PresentationPawnDefinition.MaxHeight;
					if (pawnTop > maxHeight)
					{
						maxHeight = pawnTop;
					}
				}
			}
			Vector3 result = positionSum / count;
			result.y = maxHeight;
			return result;
		}

		public static bool IsTileInsideScreen(int tileIndex, Camera camera)
		{
			Vector3 worldPosition = ComputeWorldPosition(tileIndex);
			Vector2 screenPosition = ComputeScreenPosition(ref worldPosition, camera);
			return IsInsideScreen(ref screenPosition);
		}

		public static bool IsInsideScreen(ref Vector2 screenPosition)
		{
			// The bounds are exclusive, so a point exactly on an edge counts as outside. The check
			// uses StandardizedRect, while ComputeScreenPosition scales by RenderedRect.
			Rect standardizedRect = UIHierarchyManager.Instance.MainFullscreenView.StandardizedRect;
			if (screenPosition.x <= 0f || screenPosition.x >= standardizedRect.width)
			{
				return false;
			}
			if (screenPosition.y <= 0f || screenPosition.y >= standardizedRect.height)
			{
				return false;
			}
			return true;
		}

		public static bool IsPinInsideScreen(Vector2 pinBottomPosition, Vector2 widthHeight)
		{
			Rect standardizedRect = UIHierarchyManager.Instance.MainFullscreenView.StandardizedRect;
			// The screen is widened by the pin's width and height on every side. Example: width
			// 100 on a standardized width of 1920 accepts x strictly between -100 and 2020.
			if (pinBottomPosition.x <= 0f - widthHeight.x || pinBottomPosition.x >= standardizedRect.width + widthHeight.x)
			{
				return false;
			}
			if (pinBottomPosition.y <= 0f - widthHeight.y || pinBottomPosition.y >= standardizedRect.height + widthHeight.y)
			{
				return false;
			}
			return true;
		}

		public static float GetRightSelectionWindowMaximumHeight(UIBorderAnchor topAnchor, UIBorderAnchor bottomAnchor)
		{
			Vector2 standardizedWidthHeight = UIHierarchyManager.Instance.StandardizedWidthHeight;
			// Each anchor reserves Margin times (1 - Percent). Example: margin 100 and percent
			// 0.25 reserve 75, which is subtracted from the standardized height along with both
			// offsets and the other anchor's share.
			float topReserved = topAnchor.Margin - topAnchor.Margin * topAnchor.Percent;
			float bottomReserved = bottomAnchor.Margin - bottomAnchor.Margin * bottomAnchor.Percent;
			return standardizedWidthHeight.y - (topReserved + topAnchor.Offset + bottomAnchor.Offset + bottomReserved);
		}

		public static void EnsureItemsVisibilityWithScrollview(UIScrollView scrollview, UITransform item)
		{
			UITransform content = scrollview.Content;
			UITransform viewport = scrollview.Viewport;
			// Content Top is negative when scrolled down. minVisibleTop is the lowest item Top that is fully
			// visible at the top edge; maxVisibleTop is the highest Top whose bottom still fits the
			// viewport.
			float minVisibleTop = 0f - content.Top;
			float maxVisibleTop = viewport.Height - content.Top - item.Height;
			float itemTop = item.UITransform.Top;
			float contentTop = content.Top;
			// Example: with content Top -200, viewport height 400 and item height 50, the visible
			// range is 200 to 550. An item at Top 100 moves content Top to -100, and one at Top
			// 600 moves it to -250.
			if (minVisibleTop > itemTop)
			{
				contentTop += (minVisibleTop - itemTop);
			}
			if (maxVisibleTop < itemTop)
			{
				contentTop -= (itemTop - maxVisibleTop);
			}
			content.Top = contentTop;
		}

		public static Rect Get2DBoundingBoxFromWorldPosition(WorldPosition worldPosition, Camera camera)
		{
			Vector3 tilePosition = worldPosition.ToVector3(true);
			// Tiles below the ocean elevation are projected at that elevation.
			tilePosition.y = Mathf.Max(tilePosition.y, TerrainHexagonMath.OceanElevation);
			Vector2 corner2DPosition = GetCorner2DPosition(ref tilePosition, (Corner)3, camera);
			Vector2 corner2DPosition2 = GetCorner2DPosition(ref tilePosition, (Corner)2, camera);
			Vector2 corner2DPosition3 = GetCorner2DPosition(ref tilePosition, (Corner)1, camera);
			Vector2 corner2DPosition4 = GetCorner2DPosition(ref tilePosition, 0, camera);
			Vector2 corner2DPosition5 = GetCorner2DPosition(ref tilePosition, (Corner)5, camera);
			Vector2 corner2DPosition6 = GetCorner2DPosition(ref tilePosition, (Corner)4, camera);
			// Left is the smaller x of corners 1 and 0, right the larger x of corners 3 and 4; top
			// comes from corner 2's y and bottom from corner 5's y, all in standardized units.
			float left = Mathf.Min(new float[2]
			{
				corner2DPosition3.x,
				corner2DPosition4.x
			});
			float right = Mathf.Max(new float[2]
			{
				corner2DPosition.x,
				corner2DPosition6.x
			});
			float topY = corner2DPosition2.y;
			float bottomY = corner2DPosition5.y;
			return new Rect(left, topY, right - left, bottomY - topY);
		}

		private static Vector2 GetCorner2DPosition(ref Vector3 centerGlobalPosition, Corner corner, Camera camera)
		{
			// The 2D hexagon corner offset is scaled by the terrain scale and applied on world x
			// and z at the center's height. Unlike ComputeScreenPosition, no adjustment is made
			// for points behind the camera, and the result is scaled by StandardizedWidthHeight
			// with no rectangle offset.
			Vector2 cornerOffset = TerrainHexagonMath.TerrainUniformScale * HexagonMath.GetCornerPosition(corner);
			Vector3 cornerPosition = new Vector3(centerGlobalPosition.x + cornerOffset.x, centerGlobalPosition.y, centerGlobalPosition.z + cornerOffset.y);
			Vector2 viewportPosition = camera.WorldToViewportPoint(cornerPosition);
			viewportPosition.y = 1f - viewportPosition.y;
			viewportPosition.Scale(UIHierarchyManager.Instance.StandardizedWidthHeight);
			return viewportPosition;
		}
	}
}
