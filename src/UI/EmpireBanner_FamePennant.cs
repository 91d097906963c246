/*
 * Shows an empire's fame stock on a pennant tinted with that empire's color. Refresh recolors the
 * images, pushes the fame value to an animated label, and keeps the pennant visible only while
 * fame is above zero. The fame tooltip is bound on show and unbound on hide. The label is advanced
 * through SpecificUpdate and cleared when the presentation shuts down.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

#pragma warning disable CS0649

namespace Cyrotor.Mercury.UI
{
	public class EmpireBanner_FamePennant : UIShowable
	{
		public void OnPresentationStarted(int empireIndex)
		{
		}

		public void OnPresentationShuttingDown()
		{
			this.fameLabel.Clear();
		}

		/// <summary>
		/// Immediately sets the fame value without animating from the old one.
		/// </summary>
		public void Refresh(int empireIndex, bool withFx = true, bool immediately = false)
		{
			this.RefreshColor(empireIndex);
			bool isVisible = this.RefreshFame(empireIndex, withFx, immediately);
			// Visibility follows the fame result, so zero fame hides the pennant.
			base.UpdateVisibility(isVisible, false);
		}

		public override void SpecificUpdate()
		{
			base.SpecificUpdate();
			// The animated label is ticked from here, so its value animation only moves while this
			// update runs.
			this.fameLabel.SpecificUpdate();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIResourceType.Fame);
			this.tooltipTarget.Title = enumUIMapper.Title;
			this.tooltipTarget.Description = enumUIMapper.Description;
			this.tooltip.Bind(TooltipUtils.Fame, this.tooltipTarget, this);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			this.tooltip.Unbind(true);
		}

		private bool RefreshFame(int empireIndex, bool withFx, bool immediately)
		{
			FixedPoint fameStock = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].FameStock;
			// While the pennant is not shown, the value is applied at once rather than animated
			// from the old one.
			this.fameLabel.RefreshValue(fameStock, withFx, immediately || !base.Shown);
			return fameStock > 0;
		}

		private void RefreshColor(int empireIndex)
		{
			Color empireColor = Utils.GameUtils.GetEmpireColor(empireIndex, this.empireColor, false);
			// A null image array counts as empty, and then no image is recolored.
			int count = (this.empireColoredImages != null) ? this.empireColoredImages.Length : 0;
			for (int i = 0; i < count; i++)
			{
				this.empireColoredImages[i].Color = empireColor;
			}
		}

		[SerializeField]
		private UILabelWithValueAnimator fameLabel;

		[SerializeField]
		private EmpireColor empireColor = EmpireColor.Primary;

		[SerializeField]
		private UIAbstractImage[] empireColoredImages;

		[SerializeField]
		private UITooltip tooltip;

		private TitleAndDescription tooltipTarget = new TitleAndDescription();
	}
}
