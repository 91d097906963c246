/*
 * Shows one demand as a surrender term that can be toggled on or off. Bind copies the identifiers
 * and war cost from the demand and its surrender entry, then fills the picto, the morale text and
 * the tooltip. Refresh mirrors the included flag into the toggle and locks the row when there are
 * failures. Toggling raises Switch with the surrender-demand index given to Bind, not the pool
 * index that DemandIndex exposes.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticCrisisPanel_SurrenderDemandTermItem : UIComponent, ISurrenderTermItem
	{
		public event Action<int, bool> Switch;

		public int DemandIndex
		{
			get
			{
				return demandIndex;
			}
		}

		public DemandGainType DemandGainType
		{
			get
			{
				return demandGainType;
			}
		}

		/// <summary>
		/// A demand term has no territory, so this is always -1.
		/// </summary>
		public int TerritoryIndex
		{
			get
			{
				return -1;
			}
		}

		public FixedPoint WarCost
		{
			get
			{
				return warCost;
			}
		}

		public bool IsIncluded
		{
			get
			{
				return isIncluded;
			}
		}

		/// <summary>
		/// Gain text is phrased from the local empire's view: when the local empire owns the
		/// demand, the other side pays; otherwise the demand's own empire pays.
		/// </summary>
		public void Bind(ref SurrenderDemandInfo surrenderDemandInfo, ref DiplomaticDemandInfo demandInfo, int surrenderDemandIndex)
		{
			this.demandIndex = demandInfo.PoolAllocationIndex;
			this.demandGainType = demandInfo.DemandGainType;
			this.grievanceType = demandInfo.GrievanceType;
			this.warCost = surrenderDemandInfo.WarCostPerGrievance;
			this.surrenderDemandIndex = surrenderDemandIndex;

			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			int payingEmpireIndex = localEmpireIndex == demandInfo.MyEmpireIndex ? demandInfo.OtherEmpireIndex : demandInfo.MyEmpireIndex;

			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(demandInfo.Category);
			// If the category has no UI mapper, the picto is left empty.
			picto.Texture = enumUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? Cyrotor.UI.UITexture.None;

			moraleLabel.Text = String.Concat(new object[]
			{
				FixedPointExtension.Format(surrenderDemandInfo.WarCostPerGrievance),
				" [morale]",
			});

			Utils.GameUtils.Diplomacy.LocalizeDemandGain(demandInfo.DemandGainType, ref demandInfo.DemandGain, localEmpireIndex == demandInfo.MyEmpireIndex, payingEmpireIndex, out string title, out string description);
			descriptionLabel.Text = title;

			tooltipTarget.Title = title;
			tooltipTarget.Description = description;
			tooltipTarget.DebugInfo = demandInfo.GrievanceType.ToString() + " (" + demandInfo.Category.ToString() + ")";
			tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget);
		}

		/// <summary>
		/// Clears the tooltip, texts and indexes so a reused row no longer reports a demand; after
		/// this, Switch carries -1.
		/// </summary>
		public void Unbind()
		{
			tooltip.Unbind(true);
			descriptionLabel.Text = String.Empty;
			picto.Texture = Cyrotor.UI.UITexture.None;
			grievanceType = DiplomaticGrievanceType.None;
			demandIndex = -1;
			surrenderDemandIndex = -1;
		}

		public void Refresh(ref SurrenderDemandInfo surrenderDemandInfo, UIFailureFlags failures)
		{
			isIncluded = surrenderDemandInfo.Included;

			toggle.State = surrenderDemandInfo.Included;

			tooltipTarget.Failures = FailureUtils.GenerateFailures(failures).Translate();
			// Any failure flag disables the row and lists the translated failures in the tooltip.
			// Only an empty flag set keeps the row clickable.
			UITransform.InteractiveSelf = failures == UIFailureFlags.None;
		}

		public void SetSiblingIndex(int index)
		{
			transform.SetSiblingIndex(index);
		}

		/// <summary>
		/// The toggle loads before base.Load and gets its handler after it; Unload detaches that
		/// handler first.
		/// </summary>
		protected override void Load()
		{
			toggle.LoadIfNecessary();
			base.Load();

			toggle.Switch += Toggle_Switch;
		}

		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;

			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			Switch?.Invoke(surrenderDemandIndex, state);
		}

		private readonly TitleAndDescription tooltipTarget = new TitleAndDescription();

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UILabel descriptionLabel;

		[SerializeField]
		private UILabel moraleLabel;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UITooltip tooltip;

		private int demandIndex = -1;

		private DemandGainType demandGainType;

		private DiplomaticGrievanceType grievanceType = DiplomaticGrievanceType.None;

		private FixedPoint warCost = FixedPoint.Zero;

		private bool isIncluded;
		
		private int surrenderDemandIndex = -1;
	}
}
