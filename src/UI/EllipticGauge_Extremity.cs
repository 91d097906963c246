/*
 * Draws a gauge end as two stacked squircle atoms that share the widget's local rect and corner
 * radii and differ only in colour. The atoms are allocated and freed through the widget's atom
 * hooks. Render queues the background before the foreground, so the foreground covers it. Each
 * property setter and each transform or validation hook rebuilds the atom data through
 * CreateSquircleData, but only once the widget is loaded. Before that, values are only stored, and
 * Load pushes them all at once.
 */
using Cyrotor.UI;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class EllipticGauge_Extremity : UIWidget
	{
		public Color BackgroundColor
		{
			get => this.backgroundColor;
			set
			{
				this.backgroundColor = value;
				if (this.Loaded)
				{
					this.SetupBackgroundAtom();
				}
			}
		}
		public Color ForegroundColor
		{
			get => this.foregroundColor;
			set
			{
				this.foregroundColor = value;
				if (this.Loaded)
				{
					this.SetupForegroundAtom();
				}
			}
		}
		/// <summary>
		/// Writes the same radius into x and z of the radii passed to both atoms, so setting 6
		/// gives (6, y, 6, w); the getter reads x only.
		/// </summary>
		public float LeftCornerRadius
		{
			get => this.cornerRadiuses.x;
			set
			{
				this.cornerRadiuses.x = value;
				this.cornerRadiuses.z = value;
				if (this.Loaded)
				{
					this.SetupAllAtoms();
				}
			}
		}
		/// <summary>
		/// Mirrors LeftCornerRadius on y and w.
		/// </summary>
		public float RightCornerRadius
		{
			get => this.cornerRadiuses.y;
			set
			{
				this.cornerRadiuses.y = value;
				this.cornerRadiuses.w = value;
				if (this.Loaded)
				{
					this.SetupAllAtoms();
				}
			}
		}

		protected override void AllocateAtoms()
		{
			this.backgroundAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			this.foregroundAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
		}
		protected override void DeallocateAtoms()
		{
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.backgroundAtomId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.foregroundAtomId);
		}
		/// <summary>
		/// The background is queued first so the foreground, drawn over the same rect, lies on top
		/// of it.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			drawer.Squircle(ref this.backgroundAtomId);
			drawer.Squircle(ref this.foregroundAtomId);
		}

		protected override void Load()
		{
			base.Load();
			this.SetupAllAtoms();
		}
		protected override void OnValidate()
		{
			base.OnValidate();
			if (this.Loaded)
			{
				this.SetupAllAtoms();
			}
		}
		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			if (this.Loaded)
			{
				this.SetupAllAtoms();
			}
		}
		/// <summary>
		/// The rect is copied into each atom's Position, so both atoms must be rebuilt when it
		/// changes.
		/// </summary>
		protected sealed override void OnTransformLocalRectChanged()
		{
			if (this.Loaded)
			{
				this.SetupAllAtoms();
			}
		}

		private void SetupAllAtoms()
		{
			this.SetupBackgroundAtom();
			this.SetupForegroundAtom();
		}
		private void SetupBackgroundAtom()
		{
			UIPrimitiveSquircleData data = this.CreateSquircleData(this.backgroundColor);
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.backgroundAtomId, ref data);
		}
		private void SetupForegroundAtom()
		{
			UIPrimitiveSquircleData data = this.CreateSquircleData(this.foregroundColor);
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.foregroundAtomId, ref data);
		}
		/// <summary>
		/// Builds the data both atoms share from the current local rect, transform atom and radii;
		/// only the colour passed in differs between them.
		/// </summary>
		private UIPrimitiveSquircleData CreateSquircleData(Color color)
		{
			return new UIPrimitiveSquircleData()
			{
				Color = color,
				CornerRadiuses = this.cornerRadiuses,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = UITransform.LocalRect,
				StrokeWidth = -1.0f,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = (UITextureTransformData)AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
		}

		private Color backgroundColor = Color.white;
		/// <summary>
		/// Clear by default, so only the background shows until a foreground colour is set.
		/// </summary>
		private Color foregroundColor = Color.clear;
		private Vector4 cornerRadiuses = Vector4.zero;
		private UIAtomId backgroundAtomId = UIAtomId.Invalid;
		private UIAtomId foregroundAtomId = UIAtomId.Invalid;
	}
}
