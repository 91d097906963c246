/*
 * Group in the culture influence panel that shows who holds influence over the territory selected
 * by the society cursor. Refresh reads the cursor snapshot and fills the influencer line and the
 * conversion gauge from the territory's belief info. It then has the shared
 * BeliefInfluencePin_InfluenceItem helper fill the table with pooled items and titles the table
 * with their count. Load has to prepare the sample item and the table before the pool is loaded on
 * them. Clear returns the current items to the pool and empties the conversion tooltip.
 */
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CultureInfluencePin_InfluenceGroup : UIComponent
	{
		[SerializeField]
		private UITransform influencerGroup;

		[SerializeField]
		private UILabel influencerLabel;

		[SerializeField]
		private UITooltip influencerTooltip;

		[SerializeField]
		private UITransform conversionGroup;

		[SerializeField]
		private UITooltip conversionTooltip;

		[SerializeField]
		private LinearGauge conversionGauge;

		[SerializeField]
		private UILabel conversionLabel;

		[SerializeField]
		private UILabel influenceItemsTitle;

		[SerializeField]
		private UITable2D influenceItemsTable;

		[SerializeField]
		private CultureInfluencePin_InfluenceItem influenceItemSample;

		/// <summary>
		/// Pool of item rows created from influenceItemSample under the table; it is loaded in Load
		/// and released in Unload.
		/// </summary>
		private Pool<CultureInfluencePin_InfluenceItem> influenceItemsPool = default(Pool<CultureInfluencePin_InfluenceItem>);

		/// <summary>
		/// Items currently shown; the shared helper adds entries here and releases them, and its
		/// count drives the title.
		/// </summary>
		private List<CultureInfluencePin_InfluenceItem> currentInfluenceItems = new List<CultureInfluencePin_InfluenceItem>();

		public void Refresh()
		{
			int territoryIndex = Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex;
			if (territoryIndex < 0)
			{
				// With no territory selected, the items are released and the conversion tooltip is
				// emptied.
				this.Clear();
				return;
			}
			ref TerritoryBeliefInfo territoryBeliefInfo = ref Snapshots.SocietyCursorSnapshot.PresentationData.BeliefInfoPerTerritory.Data[territoryIndex];
			this.RefreshInfluencerGroup(ref territoryBeliefInfo);
			this.RefreshConversionGroup(ref territoryBeliefInfo);
			BeliefInfluencePin_InfluenceItem.RefreshItems<CultureInfluencePin_InfluenceItem>(Snapshots.SocietyCursorSnapshot.PresentationData, ref this.influenceItemsPool, this.currentInfluenceItems, territoryIndex);
			// The title hides when the table is empty; with 3 items the localized title receives 3
			// both as a string value and as a float value.
			bool hasItems = this.currentInfluenceItems.Count > 0;
			this.influenceItemsTitle.UITransform.VisibleSelf = hasItems;
			if (hasItems)
			{
				LocalizedStringParameter localizedStringParameter = new LocalizedStringParameter
				{
					StringValue = this.currentInfluenceItems.Count.ToString(),
					FloatValue = (float)this.currentInfluenceItems.Count
				};
				this.influenceItemsTitle.Text = global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize("%CultureInfluencePinPanelInfluenceItemsTitle", ref localizedStringParameter);
			}
		}

		public void Clear()
		{
			// Returns the current items to the pool through the same helper and list that Refresh
			// fills.
			BeliefInfluencePin_InfluenceItem.ReleaseInfluenceItems<CultureInfluencePin_InfluenceItem>(ref this.influenceItemsPool, this.currentInfluenceItems, 0);
			this.conversionTooltip.Message = string.Empty;
		}

		protected override void Load()
		{
			// The sample and the table are loaded before base.Load and before the pool, so the
			// pool is built from loaded objects.
			this.influenceItemSample.LoadIfNecessary();
			this.influenceItemsTable.LoadIfNecessary();
			base.Load();
			this.influenceItemsPool.Load(this.influenceItemsTable.UITransform, this.influenceItemSample);
		}

		protected override void Unload()
		{
			this.influenceItemsPool.Unload();
			base.Unload();
		}

		private void RefreshInfluencerGroup(ref TerritoryBeliefInfo beliefInfo)
		{
			// A negative influencer index hides the whole influencer group.
			bool hasInfluencer = beliefInfo.InfluencerBeliefIndex >= 0;
			this.influencerGroup.VisibleSelf = hasInfluencer;
			if (!hasInfluencer)
			{
				return;
			}
			string empireName = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireName(beliefInfo.InfluencerBeliefIndex, EmpireColor.Secondary, false, false);
			this.influencerLabel.Text = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireName(beliefInfo.InfluencerBeliefIndex, EmpireColor.Secondary, false, false);
			this.influencerLabel.Color = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireColor(beliefInfo.InfluencerBeliefIndex, EmpireColor.Secondary, false);
			// Writes slot 0 of the shared one-parameter array from TextUtils just before the
			// Localize call that reads it; an English text built with the same name is passed
			// alongside the key.
			global::Cyrotor.Mercury.UI.Utils.TextUtils.LocalizationParametersByLength[1][0] = new LocalizedStringParameter
			{
				StringValue = empireName
			};
			this.influencerTooltip.Message = UIServiceAccessManager.LocalizationService.Localize("%CultureInfluencePinPanelTerritoryInfluencerDescription", "This Territory is currently part of " + empireName + " sphere of influence, as they were able to maintain the highest hold over it for several turns in a row. You need to have the biggest sphere of influence on this Territory to maintain or win it.", global::Cyrotor.Mercury.UI.Utils.TextUtils.LocalizationParametersByLength[1]);
		}

		private void RefreshConversionGroup(ref TerritoryBeliefInfo beliefInfo)
		{
			// Without a contestant, the tooltip is emptied and the group hidden, so no old
			// conversion text remains.
			if (beliefInfo.ContestantBeliefIndex < 0)
			{
				this.conversionTooltip.Message = string.Empty;
				this.conversionGroup.UITransform.VisibleSelf = false;
				return;
			}
			// Elapsed fraction of the conversion, e.g. 1 turn left of 4 gives 0.75; the bar uses
			// the primary colour while the texts name the empire in its secondary colour.
			this.conversionGauge.MainValue = 1f - (float)beliefInfo.NumberOfTurnBeforeConversion / (float)beliefInfo.NumberOfTurnForConversion;
			this.conversionGauge.MainBarColor = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireColor(beliefInfo.ContestantBeliefIndex, EmpireColor.Primary, false);
			string empireName = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEmpireName(beliefInfo.ContestantBeliefIndex, EmpireColor.Secondary, false, false);
			this.conversionLabel.Text = global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize("%CultureInfluencePinPanelTerritoryConversionDetail", empireName, (float)beliefInfo.NumberOfTurnBeforeConversion);
			this.conversionTooltip.Message = global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize("%CultureInfluencePinPanelTerritoryConversionDescription", empireName, (float)beliefInfo.NumberOfTurnBeforeConversion);
			this.conversionGroup.UITransform.VisibleSelf = true;
		}
	}
}
