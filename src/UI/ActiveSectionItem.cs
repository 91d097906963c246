/*
 * Lays out one ideological section as a row of graduations: one graduation marks the current value
 * and, when a preview value is given, a second one marks the old value. A highlight mask slides
 * and resizes between the active section's range and a preview section's range.
 * UpdateActiveGraduation computes graduation sizes and places both markers. It then stores the
 * endpoints of the highlight animation and sets the mask instantly. Later RefreshHighlight picks
 * the animation target from ShouldHighlightPreview, and SpecificUpdate advances the animator. The
 * animator calls InternalRefreshHighlight each step to lerp the mask and the graduations table.
 * Load must run before the animator is driven, since it wires the animator's getter and setter.
 */
using System;
using System.Linq;
using Cyrotor.IO;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Section row that adds a preview section, an old-value graduation and an animated highlight
	/// mask to SectionItem.
	/// </summary>
	public class ActiveSectionItem : SectionItem
	{
		[SerializeField]
		private UITransform activeGraduation;

		[SerializeField]
		private UITransform oldGraduation;

		/// <summary>
		/// Chooses the target of RefreshHighlight: true moves the mask toward the preview section,
		/// false toward the active one.
		/// </summary>
		[HideInInspector]
		[NonSerialized]
		public bool ShouldHighlightPreview;

		[Header("Highlight")]
		[SerializeField]
		private UITransform maskTransform;

		[SerializeField]
		private FuzzyFloatAnimator highlightAnimator = new FuzzyFloatAnimator();

		/// <summary>
		/// Starts at -1, outside the 0..1 range that InternalRefreshHighlight stores after
		/// clamping.
		/// </summary>
		[NonSerialized]
		private float highlightAnimatorCurrentValue = -1f;

		private float highlightActivePosition;

		private float highlightPreviewPosition;

		private float highlightActiveWidth;

		private float highlightPreviewWidth;

		private float tableStartPosition;

		private float tableTargetPosition;

		private IdeologicalSectionDefinition previewSectionDefinition;

		private int axisMinValue;

		/// <summary>
		/// Returns the old-value graduation while it exists and is visible. UpdateActiveGraduation
		/// puts it at the current value whenever a preview value is shown, and moves
		/// activeGraduation to the preview.
		/// </summary>
		public UITransform ActiveGraduation
		{
			get
			{
				if (this.oldGraduation == null || !this.oldGraduation.VisibleSelf)
				{
					return this.activeGraduation;
				}
				return this.oldGraduation;
			}
		}

		public IdeologicalSectionDefinition PreviewSectionDefinition
		{
			get
			{
				return this.previewSectionDefinition;
			}
		}

		public void Bind(IdeologicalSectionDefinition sectionDefinition, float sectionsTableWidth, float ideologicalAxisRange, int axisMinValue)
		{
			this.Bind(sectionDefinition, null, sectionsTableWidth, ideologicalAxisRange, axisMinValue);
		}

		/// <summary>
		/// The row is reset to start at 0 and span the full table width before the base binding
		/// runs.
		/// </summary>
		public void Bind(IdeologicalSectionDefinition sectionDefinition, IdeologicalSectionDefinition previewSectionDefinition, float sectionsTableWidth, float ideologicalAxisRange, int axisMinValue)
		{
			base.UITransform.X = 0f;
			base.UITransform.Width = sectionsTableWidth;
			this.previewSectionDefinition = previewSectionDefinition;
			this.axisMinValue = axisMinValue;
			base.Bind(sectionDefinition, sectionsTableWidth, ideologicalAxisRange);
		}

		public override void Unbind()
		{
			base.Unbind();
			this.previewSectionDefinition = null;
		}

		/// <summary>
		/// previewValue defaults to int.MinValue, which always fails the previewValue &gt;=
		/// axisMinValue test, so by default only the active graduation is placed.
		/// </summary>
		public void UpdateActiveGraduation(int currentValue, int previewValue = -2147483648)
		{
			float spacing = this.GraduationsTable.GetComponent<UITable1D>().Spacing;
			// Splits the table width into IdeologicalAxisRange + 1 graduations separated by
			// spacing. For example, width 400, range 9 and spacing 4 give round(364 / 10) = 36, so
			// the step is 40.
			float graduationWidth = Mathf.Round((this.SectionsTableWidth - this.IdeologicalAxisRange * spacing) / (this.IdeologicalAxisRange + 1f));
			float graduationStep = graduationWidth + spacing;
			// Converts an axis value to a zero-based slot, e.g. value 3 with axis minimum -2 gives
			// index 5, X = 200 at a step of 40.
			int activeGraduationIndex = currentValue - this.axisMinValue;
			if (this.oldGraduation != null)
			{
				this.oldGraduation.VisibleSelf = false;
				if (previewValue >= this.axisMinValue)
				{
					int oldGraduationIndex = activeGraduationIndex;
					activeGraduationIndex = previewValue - this.axisMinValue;
					this.oldGraduation.X = (float)oldGraduationIndex * graduationStep;
					this.oldGraduation.Width = graduationWidth;
					this.oldGraduation.VisibleSelf = true;
				}
			}
			this.activeGraduation.X = (float)activeGraduationIndex * graduationStep;
			this.activeGraduation.Width = graduationWidth;
			this.ComputeHighlightAnimationValues(graduationStep);
			// Passes instant = true, so the mask snaps to its new target instead of animating.
			this.RefreshHighlight(true);
		}

		public void RefreshHighlight(bool instant = false)
		{
			float targetPosition = this.ShouldHighlightPreview ? this.highlightPreviewPosition : this.highlightActivePosition;
			float targetWidth = this.ShouldHighlightPreview ? this.highlightPreviewWidth : this.highlightActiveWidth;
			// Animates only when the mask is not already at the target position and width.
			if (!Mathf.Approximately(this.maskTransform.X, targetPosition) || !Mathf.Approximately(this.maskTransform.Width, targetWidth))
			{
				if (this.ShouldHighlightPreview)
				{
					this.highlightAnimator.AnimateTo(1f, instant);
					return;
				}
				this.highlightAnimator.AnimateTo(0f, instant);
			}
		}

		public void SpecificUpdate()
		{
			this.highlightAnimator.SpecificUpdate();
		}

		protected override void Load()
		{
			base.Load();
			this.highlightAnimator.Load(() => this.highlightAnimatorCurrentValue, new Action<float>(this.InternalRefreshHighlight));
		}

		protected override void Unload()
		{
			this.highlightAnimator.Unload();
			base.Unload();
		}

		/// <summary>
		/// With a preview section, the range is the union of both sections, e.g. 1..3 and 3..6 give
		/// 1..6.
		/// </summary>
		protected override int GetMinValue()
		{
			if (this.previewSectionDefinition == null)
			{
				return base.GetMinValue();
			}
			return Mathf.Min((int)this.SectionDefinition.MinValue, (int)this.previewSectionDefinition.MinValue);
		}

		protected override int GetMaxValue()
		{
			if (this.previewSectionDefinition == null)
			{
				return base.GetMaxValue();
			}
			return Mathf.Max((int)this.SectionDefinition.MaxValue, (int)this.previewSectionDefinition.MaxValue);
		}

		/// <summary>
		/// Animator callback: 0 places the mask on the active section, 1 on the preview, and values
		/// between lerp the mask and the table offset together.
		/// </summary>
		private void InternalRefreshHighlight(float currentValue)
		{
			currentValue = Mathf.Clamp01(currentValue);
			this.highlightAnimatorCurrentValue = currentValue;
			this.maskTransform.X = Mathf.Lerp(this.highlightActivePosition, this.highlightPreviewPosition, currentValue);
			this.maskTransform.Width = Mathf.Lerp(this.highlightActiveWidth, this.highlightPreviewWidth, currentValue);
			this.GraduationsTable.X = Mathf.Lerp(this.tableStartPosition, this.tableTargetPosition, currentValue);
		}

		/// <summary>
		/// Example with step 40 and axis minimum -2. An active section 1..3 gives position 120 and
		/// width 120. A preview section 3..6 gives position 200 and width 160. Because the preview
		/// lies to the right, the table goes from 0 to 120 - 200 = -80.
		/// </summary>
		private void ComputeHighlightAnimationValues(float graduationOffset)
		{
			this.highlightActivePosition = ((float)this.SectionDefinition.MinValue - (float)this.axisMinValue) * graduationOffset;
			this.highlightActiveWidth = (float)((int)(this.SectionDefinition.MaxValue - this.SectionDefinition.MinValue + 1)) * graduationOffset;
			if (this.previewSectionDefinition == null)
			{
				// Without a preview, both endpoints are equal, so the animation leaves the mask
				// and table in place.
				this.highlightPreviewPosition = this.highlightActivePosition;
				this.highlightPreviewWidth = this.highlightActiveWidth;
				this.tableStartPosition = 0f;
				this.tableTargetPosition = 0f;
				return;
			}
			this.highlightPreviewPosition = ((float)this.previewSectionDefinition.MinValue - (float)this.axisMinValue) * graduationOffset;
			this.highlightPreviewWidth = (float)((int)(this.previewSectionDefinition.MaxValue - this.previewSectionDefinition.MinValue + 1)) * graduationOffset;
			if (this.highlightPreviewPosition >= this.highlightActivePosition)
			{
				this.tableStartPosition = 0f;
				this.tableTargetPosition = this.highlightActivePosition - this.highlightPreviewPosition;
				return;
			}
			this.tableStartPosition = this.highlightPreviewPosition - this.highlightActivePosition;
			this.tableTargetPosition = 0f;
		}
	}
}
