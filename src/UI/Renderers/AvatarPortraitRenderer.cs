/*
 * A UI renderer that draws an avatar depiction, chosen by the serialized portrait type, either
 * into a render texture sized to its on-screen pixels or through the depiction's own full-screen
 * rendering. Bind and Unbind switch the depiction and turn off full-screen rendering on the one
 * being released, and becoming hidden does the same. With no depiction bound it draws a gray
 * rectangle. Render-texture mode caches its UITexture wrapper and rebuilds it only when the
 * registered guid or sub-coordinates change.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Guid = Cyrotor.Framework.Guid;

namespace Cyrotor.Mercury.UI.Renderers
{
	public class AvatarPortraitRenderer : UIRenderer
	{
		public enum PortraitType
		{
			Default,
			FullScreen,
			FullScreenTransparent
		}

		[SerializeField]
		private bool flipHorizontally;

		[SerializeField]
		private PortraitType portraitType;

		[NonSerialized]
		private AvatarDepiction depiction;

		[NonSerialized]
		private Guid renderTextureGuid;

		[NonSerialized]
		private UITexture renderTexture;

		[NonSerialized]
		private Rect renderTextureSubCoordinates;

		public AvatarDepiction Depiction => depiction;

		public void Bind(int majorEmpireIndex)
		{
			Bind(Cyrotor.Mercury.Presentation.Presentation.PresentationAvatarController.GetOrCreateAvatarDepiction(majorEmpireIndex));
		}

		public void Bind(AvatarDepiction avatarDepiction)
		{
			// Full-screen rendering is disabled on the previous depiction only when a different
			// one is bound, so binding the same depiction again keeps it running.
			if ((object)depiction != null && (object)depiction != avatarDepiction)
			{
				depiction.DisableRenderFullScreen();
			}
			depiction = avatarDepiction;
		}

		public void Unbind()
		{
			if ((object)depiction != null)
			{
				depiction.DisableRenderFullScreen();
			}
			depiction = null;
		}

		protected override void Render(UIPrimitiveDrawer drawer)
		{
			Rect localRect = ((UIComponent)this).UITransform.LocalRect;
			if ((object)depiction != null)
			{
				if (portraitType == PortraitType.Default)
				{
					RenderUsingRenderTexture(drawer);
				}
				else if (portraitType == PortraitType.FullScreen)
				{
					RenderFullScreen(drawer, opaque: true);
				}
				else if (portraitType == PortraitType.FullScreenTransparent)
				{
					RenderFullScreen(drawer, opaque: false);
				}
			}
			else
			{
				Color gray = Color.gray;
				drawer.Rect(ref ((UIComponent)this).UITransform.MatrixAtomId, ref localRect, UITexture.White, ref gray);
			}
		}

		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			// Full-screen rendering is switched off when the component stops being globally
			// visible. Becoming visible again does nothing here, and the next Render call in a
			// full-screen mode asks the depiction to render again.
			if (!currentlyVisible && (object)depiction != null)
			{
				depiction.DisableRenderFullScreen();
			}
		}

		protected void RenderUsingRenderTexture(UIPrimitiveDrawer drawer)
		{
			Rect localRect = ((UIComponent)this).UITransform.LocalRect;
			UIView view = drawer.View;
			Matrix4x4 localToGlobalMatrix = ((UIComponent)this).UITransform.LocalToGlobalMatrix;
			Vector2 minPosition = localToGlobalMatrix.MultiplyPoint(((UIComponent)this).UITransform.LocalRect.min);
			Vector2 maxPosition = localToGlobalMatrix.MultiplyPoint(((UIComponent)this).UITransform.LocalRect.max);
			Vector2 screenMin = view.StandardizedPositionToScreenPosition(minPosition);
			Vector2 screenMax = view.StandardizedPositionToScreenPosition(maxPosition);
			// Flooring the min corner and ceiling the max corner gives a pixel size that covers
			// the whole rect. For example, screen x from 10.4 to 20.2 gives 10 and 21, a width of
			// 11.
			Vector2Int vector2Int = Vector2Int.FloorToInt(screenMin);
			Vector2Int vector2Int2 = Vector2Int.CeilToInt(screenMax) - vector2Int;
			RenderTexture renderTexture = default(RenderTexture);
			Rect renderTextureSubCoordinates = default(Rect);
			depiction.Render(vector2Int2.x, vector2Int2.y, out renderTexture, out renderTextureSubCoordinates);
			Guid guid = UIRenderingManager.Instance.RegisterTexture(renderTexture);
			// The wrapper is rebuilt only when the registered guid or sub-coordinates differ from
			// the cached ones, so an unchanged texture reuses the same UITexture every frame.
			if (guid != this.renderTextureGuid || !renderTextureSubCoordinates.Equals(this.renderTextureSubCoordinates))
			{
				this.renderTexture = new UITexture(guid, UITextureFlags.None, UITextureColorFormat.Color, renderTexture);
				this.renderTexture.SubCoordinates = renderTextureSubCoordinates;
				this.renderTextureGuid = guid;
				this.renderTextureSubCoordinates = renderTextureSubCoordinates;
			}
			AffineTransform2d subCoords = default(AffineTransform2d);
			subCoords.Translation = Vector2.zero;
			// A scale x of -1 mirrors the portrait horizontally when flipHorizontally is set.
			subCoords.Scale.x = (flipHorizontally ? (-1f) : 1f);
			subCoords.Scale.y = 1f;
			subCoords.Rotation = 0f;
			Color white = Color.white;
			drawer.Rect(ref ((UIComponent)this).UITransform.MatrixAtomId, ref localRect, this.renderTexture, ref subCoords, ref white);
		}

		protected void RenderFullScreen(UIPrimitiveDrawer drawer, bool opaque)
		{
			depiction.RenderFullScreen(visibilityUpdated: false, opaque);
		}
	}
}
