/*
 * Shows the number of cities counting toward the city cap against the cap itself, tags the label
 * Inactive when over cap, and fills a property-breakdown tooltip. Bind sets the tooltip's title,
 * property name and the current empire's GUID. Refresh rebuilds the label, style tags and
 * description on every pass, and Unbind clears the target. A debug button raises the god city cap,
 * but only while god mode is on.
 */
#region Namespaces

using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.UI
{
	public class ManagementBanner_CityCap : UIPanel
	{
		#region Fields

		[SerializeField]
		[Header("Administrators")]
		private UILabel cityCapAdministratorsLabel = null;
		[NonSerialized]
		private CityCapBreakdownTooltipTarget cityCapBreakdownTooltipTarget = new CityCapBreakdownTooltipTarget();
		[SerializeField]
		private UITooltip cityCapTooltip = null;

		[SerializeField]
		private UIButton debugCityCapButton = null;

		[SerializeField]
		private StyleAdditionalTagListeners cityCapStyleTagsListeners;

		#endregion

		#region Methods

		/// <summary>
		/// Showable only while the empire's misc flags include ShowCityCapManagementBannerControls.
		/// </summary>
		public bool CanBeShown(ref EmpireInfo empireInfo)
		{
			return (empireInfo.MiscFlags & EmpireInfoMiscFlags.ShowCityCapManagementBannerControls) != 0;
		}

		/// <summary>
		/// The empire GUID is read at bind time, so Bind must run again after the local empire
		/// changes.
		/// </summary>
		public void Bind()
		{
			cityCapBreakdownTooltipTarget.Title = Utils.TextUtils.StartLocalize("%CityCap").Translate("City Cap");
			cityCapBreakdownTooltipTarget.PropertyName = "CityCap";
			cityCapBreakdownTooltipTarget.EmpireGUID = Utils.GameUtils.GetCurrentEmpireInfo().SimulationEntityGuid;
			cityCapTooltip.Bind(TooltipUtils.PropertyBreakdown, cityCapBreakdownTooltipTarget, cityCapBreakdownTooltipTarget);
		}

		public void Unbind()
		{
			cityCapTooltip.Unbind(true);
			cityCapBreakdownTooltipTarget.Clear();
		}

		#endregion

		#region Game Callbacks

		protected override void Refresh()
		{
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

			// The counted cities are a fixed-point value rounded to an int before comparing; the
			// cap is already an int.
			int cityCount = FixedPoint.RoundToInt(empireInfo.CityCountingTowardCap);
			int cityCap = empireInfo.CityCap;

			cityCapAdministratorsLabel.Text = Utils.FormatUtils.FormatRatio(cityCount, cityCap);

			// Only a count strictly above the cap is an overflow. Example: 7 cities with a cap of
			// 5 gives overflow 2 and the exceeding text; 5 of 5 uses the normal text.
			bool cityOverflow = cityCount > cityCap;

			// Tags are cleared every pass, so Inactive goes away once the count drops back to the
			// cap; ApplyTags at the end commits the set.
			cityCapStyleTagsListeners.ClearTags(false, false);
			if (cityOverflow)
				cityCapStyleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive, true, false);

			if (cityOverflow)
			{
				int cityOverflowCount = cityCount - cityCap;
				// The upkeep shown is the empire's cultural influence city cap upkeep, formatted
				// as a cost in that resource.
				string cityOverflowUpkeepString = Utils.FormatUtils.FormatCost(empireInfo.CulturalInfluenceCityCapUpkeep, UIResourceType.CulturalInfluence);
				cityCapBreakdownTooltipTarget.Description = Utils.TextUtils.StartLocalize("%ManagementBannerCityCapDescriptionExceeding")
					.AddParam(cityOverflowCount.ToString(), (float)cityOverflowCount, true).AddParam(cityCap.ToString(), cityCap, true).AddParam(cityOverflowUpkeepString, true)
					.Translate(string.Format("You control {0} {1} more than the {2} that you can simultaneously administer: your empire suffers a penalty of {3} per [Turn] turn.", cityOverflowCount, cityOverflowCount > 1 ? "Cities" : "City", cityCap, cityOverflowUpkeepString));
			}
			else
			{
				cityCapBreakdownTooltipTarget.Description = Utils.TextUtils.StartLocalize("%ManagementBannerCityCapDescription")
					.AddParam(cityCount.ToString(), (float)cityCount, true).AddParam(cityCap.ToString(), cityCap, true)
					.Translate(string.Format("You control {0} of the {1} possible {2} that you can simultaneously administer: no penalty apply.", cityCount, cityCap, cityCap > 1 ? "Cities" : "City"));
			}

			cityCapStyleTagsListeners.ApplyTags(false);
		}

		protected override void Load()
		{
			debugCityCapButton?.LoadIfNecessary();

			// Continue.
			base.Load();

			if (debugCityCapButton != null)
				debugCityCapButton.LeftClick += DebugCityCapButton_LeftClick;

			cityCapStyleTagsListeners.Reload();
		}

		protected override void Unload()
		{
			cityCapStyleTagsListeners.Unload();

			if (debugCityCapButton != null)
				debugCityCapButton.LeftClick -= DebugCityCapButton_LeftClick;

			// Continue.
			base.Unload();
		}

		/// <summary>
		/// Style tag listeners are reloaded on inspector changes only once the panel is loaded,
		/// matching the Reload in Load.
		/// </summary>
		protected override void OnValidate()
		{
			// Continue.
			base.OnValidate();

			if (!Loaded)
				return;

			cityCapStyleTagsListeners.Reload();
		}

		#endregion

		#region Events

		/// <summary>
		/// Ignored unless god mode is enabled. It posts a sandbox order for the local empire that
		/// sets the god city cap to its current value plus the cheat amount.
		/// </summary>
		private void DebugCityCapButton_LeftClick(IUIButton button)
		{
			if (!GodMode.Enabled)
				return;

			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

			SandboxManager.PostOrder(new EditorOrderSetGodCityCap
			{
				EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex,
				CityCap = empireInfo.GodCityCap + CheatUtils.GetCheatAmount(1, 5),
			});
		}

		#endregion
		/// <summary>
		/// A tooltip target that adds a property name and an empire GUID, exposed through explicit
		/// interface members. Clear resets both to empty and Zero.
		/// </summary>
		class CityCapBreakdownTooltipTarget : TitleAndDescription, IPropertyNameProvider, IEmpireGUIDProvider
		{
			string IPropertyNameProvider.PropertyName
			{
				get => PropertyName;
			}

			SimulationEntityGUID IEmpireGUIDProvider.EmpireGUID
			{
				get => EmpireGUID;
			}

			#region Fields
			public string PropertyName = string.Empty;
			public SimulationEntityGUID EmpireGUID = SimulationEntityGUID.Zero;
			#endregion

			#region Methods

			public override void Clear()
			{
				base.Clear();
				PropertyName = string.Empty;
				EmpireGUID = SimulationEntityGUID.Zero;
			}

			#endregion
		}
	}
}
