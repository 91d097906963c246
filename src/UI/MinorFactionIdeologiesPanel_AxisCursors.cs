/*
 * Draws the two empire cursors on one ideology axis row: the local and the minor empire markers,
 * each with its colour and icon, plus a run of graduations covering the cells between them.
 * RefreshEmpires sets the colours and icons, and RefreshValues places everything from integer
 * positions counted from the left of the axis. A position maps to X as value times (graduation
 * width + spacing), and a minor value of -1 hides the minor cursor and picto. When the two pictos
 * would sit too close they are pushed apart, and an Overlapping style tag is applied when both
 * values are equal.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.UI;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Layouts;
	using Cyrotor.UI.Renderers;
	using UnityEngine;

	public class MinorFactionIdeologiesPanel_AxisCursors : UIComponent
	{
		[SerializeField, Header("Graduations")]
		private UITable1D graduationsTable;
		[SerializeField]
		private Transform graduationPrefab;

		[SerializeField, Header("Local Empire")]
		private UITransform localEmpireCursor;
		[SerializeField]
		private UIAbstractImage localEmpireCursorBackground;
		[SerializeField]
		private UITransform localEmpirePictoContainer;
		[SerializeField]
		private UIAbstractImage localEmpirePicto;

		[SerializeField, Header("Minor Empire")]
		private UITransform minorEmpireCursor;
		[SerializeField]
		private UIAbstractImage minorEmpireCursorBackground;
		[SerializeField]
		private UITransform minorEmpirePictoContainer;
		[SerializeField]
		private UIAbstractImage minorEmpirePicto;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		[SerializeField, Header("Misc")]
		private float minimumOffsetBetweenPictoCenters = 28;

		public void RefreshEmpires(int localEmpireIndex, int minorEmpireIndex)
		{
			Color empireColor = GameUtils.GetEmpireColor(localEmpireIndex, EmpireColor.Primary, false);
			this.localEmpireCursorBackground.Color = empireColor;
			this.localEmpirePicto.Color = empireColor;
			this.localEmpirePicto.Texture = GameUtils.GetEmpireIcon(localEmpireIndex, ArmyFlags.None, false);

			Color minorEmpireColor = GameUtils.GetEmpireColor(minorEmpireIndex, EmpireColor.Primary, false);
			this.minorEmpireCursorBackground.Color = minorEmpireColor;
			this.minorEmpirePicto.Color = minorEmpireColor;
			this.minorEmpirePicto.Texture = GameUtils.GetEmpireIcon(minorEmpireIndex, ArmyFlags.None, false);
		}
		public void RefreshValues(int localEmpireValueFromLeft, int minorEmpireValueFromLeft, int axisRange, float sectionsTableWidth)
		{
			this.RefreshGraduations(localEmpireValueFromLeft, minorEmpireValueFromLeft, axisRange, sectionsTableWidth);
			// The minor picto is shown for any minor value of 0 or above.
			this.RefreshPictosPositionAndVisibility(minorEmpireValueFromLeft >= 0);
			this.RefreshStyleTags(localEmpireValueFromLeft == minorEmpireValueFromLeft);
		}

		protected override void Load()
		{
			base.Load();

			this.styleTagsListeners.Reload();
		}
		protected override void Unload()
		{
			this.styleTagsListeners.Unload();

			base.Unload();
		}

		private void RefreshGraduations(int localEmpireValueFromLeft, int minorEmpireValueFromLeft, int axisRange, float sectionsTableWidth)
		{
			float space = this.graduationsTable.Spacing;
			// Fits axisRange + 1 graduations with axisRange gaps into the table width. Width 400,
			// range 4 and spacing 5 give round(380 / 5) = 76, so a value of 2 sits at 2 × 81 =
			// 162.
			float graduationWidth = Mathf.Round((sectionsTableWidth - axisRange * space) / (axisRange + 1));

			int start;
			int count;
			// A minor value equal to the left threshold (-1) hides the minor cursor and draws no
			// graduations. Otherwise the graduations cover every cell from the lower to the higher
			// value inclusive; for example, local 1 and minor 3 give start 1 and count 3.
			if (minorEmpireValueFromLeft == MinorFactionIdeologiesPanel.IdeologyAxisLeftThreshold)
			{
				start = localEmpireValueFromLeft;
				count = 0;
				this.minorEmpireCursor.UITransform.VisibleSelf = false;
			}
			else
			{
				start = Mathf.Min(localEmpireValueFromLeft, minorEmpireValueFromLeft);
				count = Mathf.Abs(minorEmpireValueFromLeft - localEmpireValueFromLeft) + 1;
				this.minorEmpireCursor.UITransform.VisibleSelf = true;
			}

			this.graduationsTable.UITransform.X = start * (graduationWidth + space);
			this.graduationsTable.UITransform.ReserveChildren(count, this.graduationPrefab, "Item");
			int activeCount = 0;
			for (; activeCount < count; ++activeCount)
			{
				UITransform child = this.graduationsTable.UITransform.Children.Data[activeCount];
				child.Width = graduationWidth;
				child.VisibleSelf = true;
			}
			// Children beyond count are hidden rather than removed, so the next refresh can reuse
			// them.
			int cachedCount = this.graduationsTable.UITransform.Children.Count;
			for (; activeCount < cachedCount; ++activeCount)
			{
				this.graduationsTable.UITransform.Children.Data[activeCount].VisibleSelf = false;
			}

			this.localEmpireCursor.X = localEmpireValueFromLeft * (graduationWidth + space);
			this.localEmpireCursor.Width = graduationWidth;

			this.minorEmpireCursor.X = minorEmpireValueFromLeft * (graduationWidth + space);
			this.minorEmpireCursor.Width = graduationWidth;
		}
		/// <summary>
		/// Each picto is centred on its cursor. When the minor is shown and the centres are closer
		/// than minimumOffsetBetweenPictoCenters, each picto moves outward by half the shortfall:
		/// centres 100 and 110 with a minimum of 28 leave a shortfall of 18 and become 91 and 119.
		/// Equal centres push the local picto left, and a hidden minor picto sits at 0 and never
		/// pushes the local one.
		/// </summary>
		private void RefreshPictosPositionAndVisibility(bool showMinor)
		{
			float minorPictoX = showMinor ? this.minorEmpireCursor.X + (this.minorEmpireCursor.Width * 0.5f) : 0;
			float localPictoX = this.localEmpireCursor.X + (this.localEmpireCursor.Width * 0.5f);
			float offset = Mathf.Abs(minorPictoX - localPictoX);
			if (showMinor && offset < this.minimumOffsetBetweenPictoCenters)
			{
				float sharedOffset = (this.minimumOffsetBetweenPictoCenters - offset) * 0.5f;
				if (localPictoX <= minorPictoX)
				{
					localPictoX -= sharedOffset;
					minorPictoX += sharedOffset;
				}
				else
				{
					minorPictoX -= sharedOffset;
					localPictoX += sharedOffset;
				}
			}

			this.localEmpirePictoContainer.X = localPictoX;

			this.minorEmpirePictoContainer.X = minorPictoX;
			this.minorEmpirePictoContainer.VisibleSelf = showMinor;
		}
		private void RefreshStyleTags(bool isOverlapping)
		{
			// Tags are cleared before the optional add so Overlapping doesn't linger from the last
			// refresh, and only the final ApplyTags call passes true.
			this.styleTagsListeners.ClearTags(false, false);
			if (isOverlapping)
			{
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Overlapping, false, false);
			}
			this.styleTagsListeners.ApplyTags(true);
		}
	}
}
