/*
 * Drives a city's map pin. On top of the shared settlement-pin behaviour, it binds a docket child
 * to the pin's settlement data, shows the capital marker and acts as the docket's client, so the
 * docket's controls reach the settlements window, frontier highlighting and the order queue. Load
 * and Unload wrap the base lifecycle around the category tooltip. BindData binds the docket after
 * the base, and UnbindData releases it first. Refresh masks the subset's configured flags by owner
 * and lets the docket decide whether it is shown.
 */
using System;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	public class CityPin : AbstractSettlementPin, CityPin_Docket.IClient
	{
		[Header("City")]
		[SerializeField]
		private CityPin_Docket docket;

		[SerializeField]
		private global::Cyrotor.UI.UITransform capitalGroup;

		[SerializeField]
		private global::Cyrotor.UI.Interactables.UITooltip pinCategoryPictoTooltip;

		[SerializeField]
		private global::Cyrotor.UI.UITransform culturalOsmosisAppendixParent;

		private CulturalOsmosisAppendix culturalOsmosisAppendix;

		private TitleAndDescription pinCategoryPictoTooltipTarget = new TitleAndDescription("%CapitalPictoPinTitle", "%CapitalPictoPinDescription");

		public CulturalOsmosisAppendix CulturalOsmosisAppendix => culturalOsmosisAppendix;

		/// <summary>
		/// Returns by reference whatever PinsSubset.GetData yields for this pin's index, so the
		/// docket reads current values without copying the struct.
		/// </summary>
		ref SettlementInfo CityPin_Docket.IClient.SettlementInfo => ref PinsSubset.GetData(base.SettlementIndex);

		/// <summary>
		/// True opens the settlements window for this pin's settlement. False hides that window
		/// whatever it is currently showing.
		/// </summary>
		void CityPin_Docket.IClient.SwitchAttachTerritoryMode(bool state)
		{
			AllSettlementsWindow window = WindowsUtils.GetWindow<AllSettlementsWindow>();
			SimulationEntityGUID settlementGUID = base.SettlementGUID;
			if (state)
			{
				AllSettlementsWindow.Show(settlementGUID);
			}
			else
			{
				WindowsUtils.HideWindow(window);
			}
		}

		void CityPin_Docket.IClient.StartPreviewAttachTerritory()
		{
			global::Cyrotor.Mercury.Presentation.Presentation.PresentationFrontiersController.StartHighlightAttachSettlementPreview(base.SettlementGUID);
		}

		void CityPin_Docket.IClient.StopPreviewAttachTerritory()
		{
			global::Cyrotor.Mercury.Presentation.Presentation.PresentationFrontiersController.StopHighlightAttachSettlementPreview();
		}

		/// <summary>
		/// This pin's city is the one merged away, and the city under the settlement cursor
		/// receives it.
		/// </summary>
		void CityPin_Docket.IClient.RequestAbsorbCity()
		{
			global::Cyrotor.Mercury.Sandbox.SandboxManager.PostOrder(new OrderMergeCityIntoCity
			{
				CityToMergeGUID = base.SettlementGUID,
				CityGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID
			});
		}

		/// <summary>
		/// Reparents only when the appendix is not already under the parent, then keeps the
		/// reference and shows it at once. DetachOsmosisAppendix expects an appendix to be
		/// attached.
		/// </summary>
		public void AttachOsmosisAppendix(CulturalOsmosisAppendix culturalOsmosisAppendix)
		{
			if (culturalOsmosisAppendix.transform.parent != culturalOsmosisAppendixParent.transform)
			{
				culturalOsmosisAppendix.transform.SetParent(culturalOsmosisAppendixParent.transform);
			}
			this.culturalOsmosisAppendix = culturalOsmosisAppendix;
			this.culturalOsmosisAppendix.Show(instant: true);
		}

		public void DetachOsmosisAppendix()
		{
			culturalOsmosisAppendix.Hide(instant: true);
			culturalOsmosisAppendix = null;
		}

		protected override void Load()
		{
			// The tooltip is loaded before the base Load and bound to the fixed capital title and
			// description after it.
			pinCategoryPictoTooltip.LoadIfNecessary();
			base.Load();
			pinCategoryPictoTooltip.Bind(TooltipUtils.TitleAndDescription, pinCategoryPictoTooltipTarget);
		}

		protected override void Unload()
		{
			pinCategoryPictoTooltip.Unbind();
			base.Unload();
		}

		protected override void BindData(ref SettlementInfo settlementInfo, int index)
		{
			// The base binds first and the docket is released first in UnbindData, so the docket's
			// binding always lies inside the base one.
			base.BindData(ref settlementInfo, index);
			docket.Bind(ref settlementInfo, this);
		}

		protected override void UnbindData()
		{
			docket.Unbind();
			base.UnbindData();
		}

		protected override void Refresh()
		{
			base.Refresh();
			// A negative index skips everything below, since GetData is then not called.
			if (base.SettlementIndex < 0)
			{
				return;
			}
			ref SettlementInfo settlementInfoRef = ref PinsSubset.GetData(base.SettlementIndex);
			CityPinsSubsetConfigDefinition cityPinsSubsetConfigDefinition = PinsSubset.ConfigDefinition as CityPinsSubsetConfigDefinition;
			CityPinsConfig.Flags flags = PinsSubset.GetPinsConfig<CityPinsConfig>().ConfigFlags;
			// The config flags are masked by the definition's set for local-empire cities or for
			// other empires' cities. For example, a flag set in the config but absent from
			// TheirCitiesFlags is dropped for a foreign city.
			flags &= ((settlementInfoRef.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex) ? cityPinsSubsetConfigDefinition.MyCitiesFlags : cityPinsSubsetConfigDefinition.TheirCitiesFlags);
			capitalGroup.VisibleSelf = settlementInfoRef.IsCapital;
			// When the docket is hidden, any attached osmosis appendix is collapsed instantly
			// instead of the docket refreshing.
			if (docket.RefreshVisibility(flags))
			{
				docket.Refresh(ref settlementInfoRef, flags);
			}
			else
			{
				culturalOsmosisAppendix?.Extend(extend: false, instant: true);
			}
		}
	}
}
