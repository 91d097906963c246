/*
 * Shows the atmosphere's pollution stock, its net change and the level symbol while the stock
 * exceeds FixedPoint.Epsilon, and plays a UI effect chosen by pollution level; otherwise it hides
 * and stops the effect. DiplomaticBanner calls Refresh, which also updates the pollution
 * definition, atmosphere GUID and status categories that the tooltip bound in Load reads through
 * the provider interfaces.
 */
using System.Runtime.CompilerServices;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Cyrotor;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticBanner_GlobalPollution : UIComponent, ITitleProvider, IPollutionDefinitionProvider, IStatusEntityProvider
	{
		public string Title
		{
			get
			{
				// Localization key rather than display text.
				return "%GlobalPollutionTooltipTitle";
			}
		}

		public PollutionDefinition PollutionDefinition { get; private set; }

		public SimulationEntityGUID SimulationEntityGUID { get; private set; }

		public ListOfStruct<StaticString> StatusCategoriesNames { get; private set; }

		[SerializeField]
		private UILabel pollutionStockLabel;

		[SerializeField]
		private UIShowable showable;

		[SerializeField]
		private UITooltip tooltips;

		[Header("Fx")]
		[SerializeField]
		[DatatableElementReference(typeof(UIFxDefinition))]
		private DatatableElementReference[] pollutionFxReferences;

		[SerializeField]
		private UIFxRenderer fxRenderer;

		private bool isFxPlaying;

		/// <summary>
		/// -1 means no effect is tied to a level; resetting it makes RefreshPollutionFx restart the
		/// effect when pollution returns.
		/// </summary>
		private int currentPollutionLevel = -1;

		internal void Refresh()
		{
			PollutionSnapshot.Data presentationData = Snapshots.PollutionSnapshot.PresentationData;
			bool areEmpiresContaminated = presentationData.AtmospherePollutionStock > FixedPoint.Epsilon;
			showable.UpdateVisibility(areEmpiresContaminated, false);
			if (!areEmpiresContaminated)
			{
				currentPollutionLevel = -1;
				FXUtils.StopFX(fxRenderer, ref isFxPlaying);
				return;
			}
			UITransform.VisibleSelf = true;
			// The definition is looked up only when none is cached or the snapshot names a
			// different one.
			if (PollutionDefinition == null || presentationData.PollutionDefinitionName != PollutionDefinition.Name)
			{
				IDatabase<PollutionDefinition> database = Databases.GetDatabase<PollutionDefinition>(false);
				PollutionDefinition = database.GetValue(presentationData.PollutionDefinitionName);
			}

			int atmospherePollutionLevel = presentationData.AtmospherePollutionLevel;
			UIMapper atmospherePollutionLevelUiMapper = Utils.GameUtils.Pollution.GetAtmospherePollutionLevelUiMapper(presentationData.PollutionDefinitionName, atmospherePollutionLevel);
			if (atmospherePollutionLevelUiMapper != null)
			{
				string stockText = Utils.FormatUtils.FormatAmount(presentationData.AtmospherePollutionStock);
				string netText = Utils.FormatUtils.FormatAmount(presentationData.AtmospherePollutionNet);
				pollutionStockLabel.Text = Utils.TextUtils.StartLocalize("%GlobalPollutionLabel").AddParam(atmospherePollutionLevelUiMapper.Symbol).AddParam(stockText).AddParam(netText)
					.Translate();
			}
			else
			{
				// Shown in place of the localized label when no UIMapper exists for the level.
				pollutionStockLabel.Text = string.Format("Missing pollution level {0} UIMapper.", atmospherePollutionLevel);
			}
			SimulationEntityGUID = presentationData.AtmosphereGUID;
			// The list created in Load with capacity 1 is reused and refilled with the single
			// atmospheric category on each refresh.
			StatusCategoriesNames.Clear();
			StatusCategoriesNames.Add(ref presentationData.AtmosphericPollutionStatusCategoryName);
			RefreshPollutionFx(atmospherePollutionLevel);
			tooltips.OnContentChanged();
		}

		protected override void Load()
		{
			base.Load();
			tooltips.Bind(this);
			// Must exist before Refresh, which clears and refills it.
			this.StatusCategoriesNames = new ListOfStruct<StaticString>(1);
		}

		protected override void Unload()
		{
			tooltips.Unbind(true);
			currentPollutionLevel = -1;
			FXUtils.StopFX(fxRenderer, ref isFxPlaying);
			base.Unload();
		}

		private void RefreshPollutionFx(int pollutionLevel)
		{
			// The effect restarts only on a level change; level 2 uses pollutionFxReferences[2],
			// so the array needs one entry per level.
			if (currentPollutionLevel != pollutionLevel)
			{
				FXUtils.StopFX(fxRenderer, ref isFxPlaying);
				if (pollutionLevel >= 0)
				{
					if (pollutionFxReferences.Length <= pollutionLevel)
					{
						Diagnostics.LogError($"Cannot find a pollution fx definition for pollution level {pollutionLevel}.");
						// currentPollutionLevel stays unchanged here, so the same level is checked
						// and logged again on the next refresh.
						return;
					}
					fxRenderer.SetUIFxDefinitionReference(ref pollutionFxReferences[pollutionLevel]);
					FXUtils.StartFX(fxRenderer, ref isFxPlaying);
				}
				currentPollutionLevel = pollutionLevel;
			}
		}
	}
}
