/*
 * Fills one section of the population management panel with public order, growth, faith and
 * culture figures for the settlement under the cursor, read from
 * Snapshots.SettlementCursorSnapshot.PresentationData. Load and Unload bind the faith and culture
 * tooltips, the debug button handlers and the growth style listeners, while PostLoad and PreUnload
 * handle the public order tooltip, its threshold markers and the nested assignment policy group.
 * Each Refresh first caches the settlement GUID, which the tooltip targets and the
 * ISettlementGUIDProvider property then read. Refresh then redraws each block, taking element 0 of
 * the per-workplace-type output array as the food data for growth. The god-mode debug buttons post
 * sandbox orders and do nothing when god mode is off.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using FormatUtils = Cyrotor.Mercury.UI.Helpers.FormatUtils;
using GameUtils = Cyrotor.Mercury.UI.Helpers.GameUtils;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class PopulationManagementPanel_AdvancedOutputsGroup : UIComponent, ISettlementGUIDProvider
	{
		/// <summary>
		/// Returns the GUID stored by the most recent Refresh call; it stays
		/// SimulationEntityGUID.Zero until the first Refresh.
		/// </summary>
		SimulationEntityGUID ISettlementGUIDProvider.SettlementGUID
		{
			get
			{
				return this.settlementGuid;
			}
		}

		/// <summary>
		/// PreUnload undoes these steps in reverse order. The tooltip target's Title and
		/// PropertyName are filled in before Bind, so the bound tooltip starts with them set; this
		/// component is passed as the third Bind argument.
		/// </summary>
		public void PostLoad()
		{
			this.assignmentPolicy.PostLoad();
			this.LoadPublicOrderThresholds();
			this.publicOrderTooltipTarget.Title = "%WorkplaceTypePublicOrderTitle";
			this.publicOrderTooltipTarget.PropertyName = "PublicOrderTarget";
			this.publicOrderTooltip.Bind(TooltipUtils.SettlementProperty, this.publicOrderTooltipTarget, this);
		}

		public void PreUnload()
		{
			this.publicOrderTooltip.Unbind(true);
			this.UnloadPublicOrderThresholds();
			this.assignmentPolicy.PreUnload();
		}

		/// <summary>
		/// settlementGuid must be assigned before the sub-refreshes, because
		/// RefreshPublicOrderTooltip and RefreshFaithCulture copy it into their tooltip targets.
		/// The array needs at least one element, since element 0 is read as the food output. The
		/// assignment policy is re-evaluated only for cities, after its visibility is updated.
		/// </summary>
		public void Refresh(PopulationManagementPanel.OutputData[] allDataPerWorkplaceType)
		{
			this.settlementGuid = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
			this.RefreshPublicOrder();
			this.RefreshGrowth(ref allDataPerWorkplaceType[0]);
			this.RefreshFaithCulture();
			bool isCity = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementStatus == SettlementStatuses.City;
			this.assignmentPolicy.UpdateVisibility(isCity, false);
			if (isCity)
			{
				this.assignmentPolicy.RefreshNow();
			}
			this.RefreshStampTags(isCity);
		}

		/// <summary>
		/// Same sequence as the single-array overload, except that growth is drawn from the preview
		/// data. The live data is used only to flag which growth label values change under the
		/// preview; the array's element 0 is again the food entry.
		/// </summary>
		public void Refresh(PopulationManagementPanel.OutputData[] allDataPerWorkplaceType, PopulationManagementPanel.OutputData[] allPreviewPerWorkplaceType)
		{
			this.settlementGuid = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
			this.RefreshPublicOrder();
			this.RefreshGrowth(ref allDataPerWorkplaceType[0], ref allPreviewPerWorkplaceType[0]);
			this.RefreshFaithCulture();
			bool isCity = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementStatus == SettlementStatuses.City;
			this.assignmentPolicy.UpdateVisibility(isCity, false);
			if (isCity)
			{
				this.assignmentPolicy.RefreshNow();
			}
			this.RefreshStampTags(isCity);
		}

		protected override void Load()
		{
			// Both debug buttons are loaded before base.Load runs; their click handlers are
			// attached further down and detached in Unload.
			this.publicOrderDebugButton.LoadIfNecessary();
			this.populationDebugButton.LoadIfNecessary();
			base.Load();
			PopulationManagementPanel_AdvancedOutputsGroup.CultureTooltipTarget cultureTooltipTarget = this.cultureTooltipTarget;
			string cultureTitle;
			// Falls back to the enum's ToString name when there is no mapper for CoreCulture or
			// its Title is null.
			if ((cultureTitle = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIResourceType.CoreCulture)?.Title) == null)
			{
				cultureTitle = UIResourceType.CoreCulture.ToString();
			}
			cultureTooltipTarget.Title = cultureTitle;
			this.cultureTooltipTarget.Description = "%PopulationManagementPanelCultureDescription";
			// Unlike the public order tooltip, the culture and faith tooltips are bound with a
			// null third argument. Their targets are filled in on each RefreshFaithCulture call.
			this.cultureTooltip.Bind(TooltipUtils.Influence, this.cultureTooltipTarget, null);
			this.faithTooltipTarget.Title = "%PopulationManagementPanelFaithTitle";
			this.faithTooltip.Bind(TooltipUtils.TitleAndDescription, this.faithTooltipTarget, null);
			this.publicOrderDebugButton.LeftClick += this.PublicOrderDebugButton_LeftClick;
			this.publicOrderDebugButton.MiddleClick += this.PublicOrderDebugButton_MiddleClick;
			this.populationDebugButton.LeftClick += this.PopulationDebugButton_LeftClick;
			this.growthStyleTagsListeners.Reload();
		}

		/// <summary>
		/// Mirrors Load in reverse: the listeners are unloaded, the handlers detached and the
		/// tooltips unbound before base.Unload.
		/// </summary>
		protected override void Unload()
		{
			this.growthStyleTagsListeners.Unload();
			this.publicOrderDebugButton.LeftClick -= this.PublicOrderDebugButton_LeftClick;
			this.publicOrderDebugButton.MiddleClick -= this.PublicOrderDebugButton_MiddleClick;
			this.populationDebugButton.LeftClick -= this.PopulationDebugButton_LeftClick;
			this.faithTooltip.Unbind(true);
			this.cultureTooltip.Unbind(true);
			base.Unload();
		}

		/// <summary>
		/// Builds one marker per distinct public order range bound strictly between 0 and 100,
		/// collected from both the min and the max of every effect definition. For example, ranges
		/// [0,30], [30,70] and [70,100] yield the markers 30 and 70, because 0 and 100 are dropped
		/// and the second 30 and 70 are skipped as duplicates.
		/// </summary>
		private void LoadPublicOrderThresholds()
		{
			IDatabase<PublicOrderEffectDefinition> database = Databases.GetDatabase<PublicOrderEffectDefinition>(false);
			// With no definition database loaded, every existing marker is hidden and none are
			// created.
			if (database == null)
			{
				this.publicOrderThresholdGroup.UITransform.HideChildren<UITransform>(delegate(UITransform t)
				{
				});
				return;
			}
			List<int> thresholds = new List<int>();
			int[] rangeBounds = new int[2];
			foreach (PublicOrderEffectDefinition publicOrderEffectDefinition in database)
			{
				rangeBounds[0] = publicOrderEffectDefinition.PublicOrderRangeMin;
				rangeBounds[1] = publicOrderEffectDefinition.PublicOrderRangeMax;
				for (int i = 0; i < 2; i++)
				{
					int threshold = rangeBounds[i];
					if (threshold > 0 && threshold < 100 && !thresholds.Contains(threshold))
					{
						thresholds.Add(threshold);
					}
				}
			}
			// Sorting gives the markers ascending order, so child i always holds the i-th lowest
			// threshold.
			thresholds.Sort();
			// Ensures the group has one child per threshold, cloned from the sample image's
			// transform.
			this.publicOrderThresholdGroup.UITransform.ReserveChildren(thresholds.Count, this.publicOrderThresholdSample.transform, "Item");
			this.publicOrderThresholdGroup.UITransform.RefreshChildren<int>(thresholds, delegate(UITransform transform, int value, int i)
			{
				// Places each marker at value * 0.01 along the gauge, so threshold 30 sits at 0.3
				// of the width.
				transform.PivotXAnchor = transform.PivotXAnchor.SetPercent((float)value * 0.01f);
			});
		}

		private void UnloadPublicOrderThresholds()
		{
			this.publicOrderThresholdGroup.UITransform.HideChildren<UITransform>(delegate(UITransform t)
			{
			});
		}

		private void RefreshPublicOrder()
		{
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			bool isCity = presentationData.SettlementStatus == SettlementStatuses.City;
			// Outposts hide the whole public order block and return early, so the labels, tooltip
			// and gauge keep their last values while hidden.
			this.publicOrderGroup.VisibleSelf = isCity;
			if (!isCity)
			{
				return;
			}
			FixedPoint publicOrderStockInPercent = presentationData.PublicOrderStockInPercent;
			FixedPoint publicOrderTargetInPercent = presentationData.PublicOrderTargetInPercent;
			this.publicOrderValueLabel.Text = FormatUtils.FormatAmount(publicOrderStockInPercent, false, Rounding.None, false, 0, true);
			this.publicOrderTargetLabel.Text = FormatUtils.FormatAmount(publicOrderTargetInPercent, false, Rounding.None, false, 0, true);
			// The god-mode flag is raised whenever the settlement carries a nonzero god-applied
			// public order delta.
			this.RefreshPublicOrderTooltip(publicOrderStockInPercent, publicOrderTargetInPercent, presentationData.PublicOrderNetInPercent, presentationData.PublicOrderEffectDefinitionName, presentationData.GodPublicOrderDelta != FixedPoint.Zero);
			this.RefreshPublicOrderGauge((float)publicOrderStockInPercent, (float)publicOrderTargetInPercent);
		}

		/// <summary>
		/// Writes the tooltip target's Value, effect name, GUID and Description. The GUID is the
		/// field cached by Refresh, not the one passed in by the caller.
		/// </summary>
		private void RefreshPublicOrderTooltip(FixedPoint stock, FixedPoint target, FixedPoint net, StaticString publicOrderEffectDefinitionName, bool useGodMode)
		{
			this.publicOrderTooltipTarget.Value = TextUtils.Localize("%PopulationManagementPanelOutputValueCityDescription", stock.Format(0, true, false), target.Format(0, true, false), false, false);
			this.publicOrderTooltipTarget.PublicOrderEffectDefinitionName = publicOrderEffectDefinitionName;
			this.publicOrderTooltipTarget.SettlementGUID = this.settlementGuid;
			// The array comes from a shared pool keyed by length, so each of its three slots is
			// overwritten here before use. The localized text expects the order stock, net,
			// target.
			LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[3];
			parameters[0] = new LocalizedStringParameter
			{
				StringValue = stock.Format(0, true, false)
			};
			parameters[1] = new LocalizedStringParameter
			{
				StringValue = net.Format(0, true, false)
			};
			parameters[2] = new LocalizedStringParameter
			{
				StringValue = target.Format(0, true, false)
			};
			Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
			// The string builder is shared, so it is cleared first. The description is the general
			// public order line, then the gauge line, then the god-mode note on its own line when
			// it applies.
			global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.Clear();
			global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.AppendLine(TextUtils.Localize("%WorkplaceTypePublicOrderDescription", false));
			global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.Append(TextUtils.Localize("%PopulationManagementPanelPublicOrderGaugeDescription", parameters));
			if (useGodMode)
			{
				global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.AppendLine();
				// The note refers to the middle click handler, which posts an order with
				// GiveGodPublicOrder set to false.
				global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.Append(TextUtils.ColorizeText(" Using GodMode: Won't follow the trend unless you Middle Click.", Cyrotor.Mercury.UI.Helpers.TextUtils.DebugColorHexa));
			}
			this.publicOrderTooltipTarget.Description = global::Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.ToString();
		}

		/// <summary>
		/// Draws the filled bar up to stock, plus a second bar covering the gap between stock and
		/// target. Setting the spot's pivot x equal to its anchor fraction keeps the spot inside
		/// the gauge: at 0 it hangs off its left edge, at 1 off its right edge.
		/// </summary>
		private void RefreshPublicOrderGauge(float stock, float target)
		{
			this.publicOrderValueGauge.RightAnchor = this.publicOrderValueGauge.RightAnchor.SetPercent(stock);
			this.publicOrderValueSpot.PivotXAnchor = this.publicOrderValueSpot.PivotXAnchor.SetPercent(stock);
			this.publicOrderValueSpot.Pivot = new Vector2(stock, this.publicOrderValueSpot.Pivot.y);
			// Uses an approximate float comparison, so tiny differences count as no trend and hide
			// the target bar and arrow.
			bool showsTarget = !Mathf.Approximately(stock, target);
			this.publicOrderTargetGauge.VisibleSelf = showsTarget;
			this.publicOrderValuePicto.UITransform.VisibleSelf = showsTarget;
			if (showsTarget)
			{
				// Mirrors the arrow horizontally to point the way the value is heading: stock 0.4
				// with target 0.6 gives scale x = +1, and stock 0.6 with target 0.4 gives -1.
				this.publicOrderValuePicto.UITransform.Scale = new Vector3(Mathf.Sign(target - stock), 1f, 1f);
				// For a falling value the target bar runs from target up to stock, and the target
				// spot attaches to the bar's left end, where the target lies. The return skips the
				// rising-value check below.
				if (stock > target)
				{
					this.publicOrderTargetGauge.LeftAnchor = this.publicOrderTargetGauge.LeftAnchor.SetPercent(target);
					this.publicOrderTargetGauge.RightAnchor = this.publicOrderTargetGauge.RightAnchor.SetPercent(stock);
					this.publicOrderTargetSpot.RightAnchor = this.publicOrderTargetSpot.RightAnchor.SetAttach(false);
					this.publicOrderTargetSpot.LeftAnchor = this.publicOrderTargetSpot.LeftAnchor.SetAttach(true);
					return;
				}
				// For a rising value the bar runs from stock up to target, and the spot attaches
				// to the right end.
				if (stock < target)
				{
					this.publicOrderTargetGauge.LeftAnchor = this.publicOrderTargetGauge.LeftAnchor.SetPercent(stock);
					this.publicOrderTargetGauge.RightAnchor = this.publicOrderTargetGauge.RightAnchor.SetPercent(target);
					this.publicOrderTargetSpot.LeftAnchor = this.publicOrderTargetSpot.LeftAnchor.SetAttach(false);
					this.publicOrderTargetSpot.RightAnchor = this.publicOrderTargetSpot.RightAnchor.SetAttach(true);
				}
			}
		}

		/// <summary>
		/// Computes growth from the live food output and feeds each of the growth widgets.
		/// </summary>
		private void RefreshGrowth(ref PopulationManagementPanel.OutputData foodData)
		{
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			int population = presentationData.Population;
			int populationLimit = presentationData.PopulationLimit;
			FixedPoint growthGain;
			FixedPoint growthStock;
			int numberOfPopAdded;
			int numberOfTurnsUntilNextPop;
			foodData.ComputeGrowthData(out growthGain, out growthStock, out numberOfPopAdded, out numberOfTurnsUntilNextPop);
			bool anyGrowth = growthGain != FixedPoint.Zero;
			bool starvation = growthGain < FixedPoint.Zero;
			// Overpopulation counts the case where population equals the limit, while
			// RefreshGrowthPopCount colors the limit only when population exceeds it. At 8 of 8,
			// the overpopulation tag is applied but the limit text is not recolored.
			bool overpopulation = population >= populationLimit;
			float stock = (float)growthStock;
			// The end of the gauge is clamped to [0, 1]: stock 0.8 with gain 0.35 gives 1, and
			// stock 0.1 with gain -0.25 gives 0.
			float target = (float)FixedPoint.Clamp(growthStock + growthGain, FixedPoint.Zero, FixedPoint.One);
			this.RefreshGrowthPopCount(population, populationLimit);
			// Passing false for both preview flags means both label values get the regular
			// variable format.
			this.RefreshGrowthLabel(anyGrowth, numberOfPopAdded, false, numberOfTurnsUntilNextPop, false);
			this.RefreshGrowthGauge(stock, target);
			this.RefreshGrowthStyleTags(anyGrowth, starvation, overpopulation);
			this.RefreshGrowthTooltip(growthStock, growthGain);
		}

		private void RefreshGrowth(ref PopulationManagementPanel.OutputData foodData, ref PopulationManagementPanel.OutputData foodPreview)
		{
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			int population = presentationData.Population;
			int populationLimit = presentationData.PopulationLimit;
			FixedPoint growthGain;
			FixedPoint growthStock;
			int numberOfPopAdded;
			int numberOfTurnsUntilNextPop;
			// The out values are gain, stock, pops added and turns to next pop, in that order.
			foodData.ComputeGrowthData(out growthGain, out growthStock, out numberOfPopAdded, out numberOfTurnsUntilNextPop);
			FixedPoint previewGrowthGain;
			FixedPoint previewGrowthStock;
			int previewNumberOfPopAdded;
			int previewNumberOfTurnsUntilNextPop;
			foodPreview.ComputeGrowthData(out previewGrowthGain, out previewGrowthStock, out previewNumberOfPopAdded, out previewNumberOfTurnsUntilNextPop);
			// All displayed values and flags come from the preview. The live values matter only in
			// the two inequality checks passed to RefreshGrowthLabel.
			bool anyGrowth = previewGrowthGain != FixedPoint.Zero;
			bool starvation = previewGrowthGain < FixedPoint.Zero;
			bool overpopulation = population >= populationLimit;
			float stock = (float)previewGrowthStock;
			float target = (float)FixedPoint.Clamp(previewGrowthStock + previewGrowthGain, FixedPoint.Zero, FixedPoint.One);
			this.RefreshGrowthPopCount(population, populationLimit);
			// A label value is styled as a preview only when it differs from the live one. For
			// example, a live value of 3 turns with a preview of 2 marks the turn count but leaves
			// an unchanged pop count in the regular format.
			this.RefreshGrowthLabel(anyGrowth, previewNumberOfPopAdded, numberOfPopAdded != previewNumberOfPopAdded, previewNumberOfTurnsUntilNextPop, numberOfTurnsUntilNextPop != previewNumberOfTurnsUntilNextPop);
			this.RefreshGrowthGauge(stock, target);
			this.RefreshGrowthStyleTags(anyGrowth, starvation, overpopulation);
			this.RefreshGrowthTooltip(previewGrowthStock, previewGrowthGain);
		}

		private void RefreshGrowthPopCount(int population, int populationLimit)
		{
			// The current population is printed as a plain integer, and the limit goes through the
			// amount formatter.
			this.populationCountLabel.Text = population.ToString();
			string populationLimitText = FormatUtils.FormatAmount(populationLimit, false);
			if (population > populationLimit)
			{
				populationLimitText = TextUtils.ColorizeText(populationLimitText, Cyrotor.Mercury.UI.Helpers.TextUtils.NegativeCColorHexa);
			}
			this.populationMaxLabel.Text = "/" + populationLimitText;
		}

		/// <summary>
		/// Hides the label and leaves its text unchanged when there is no growth. Otherwise it
		/// fills two pooled parameters in the order pops added, then turns until next pop, and
		/// formats each as a preview or as a regular variable according to its flag.
		/// </summary>
		private void RefreshGrowthLabel(bool anyGrowth, int numberOfPopAdded, bool numberOfPopIsPreview, int numberOfTurnsUntilNextPop, bool numberOfTurnIsPreview)
		{
			this.growthLabel.UITransform.VisibleSelf = anyGrowth;
			if (!anyGrowth)
			{
				return;
			}
			LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[2];
			parameters[0] = new LocalizedStringParameter
			{
				StringValue = FormatUtils.FormatAmount(numberOfPopAdded, true)
			};
			if (numberOfPopIsPreview)
			{
				PopulationManagementPanel.FormatPreview(ref parameters[0]);
			}
			else
			{
				Cyrotor.Mercury.UI.Helpers.TextUtils.SetParameterAsVariableFormat(ref parameters[0]);
			}
			parameters[1] = new LocalizedStringParameter
			{
				StringValue = FormatUtils.FormatDuration(numberOfTurnsUntilNextPop, true)
			};
			if (numberOfTurnIsPreview)
			{
				PopulationManagementPanel.FormatPreview(ref parameters[1]);
			}
			else
			{
				Cyrotor.Mercury.UI.Helpers.TextUtils.SetParameterAsVariableFormat(ref parameters[1]);
			}
			this.growthLabel.Text = TextUtils.Localize("%PopulationManagementPanelGrowthGaugeProgress", parameters);
		}

		/// <summary>
		/// Same layout rules as RefreshPublicOrderGauge, but the target bar is shown whenever stock
		/// and target differ at all, using an exact float comparison.
		/// </summary>
		private void RefreshGrowthGauge(float stock, float target)
		{
			this.growthValueGauge.RightAnchor = this.growthValueGauge.RightAnchor.SetPercent(stock);
			this.growthValueSpot.PivotXAnchor = this.growthValueSpot.PivotXAnchor.SetPercent(stock);
			this.growthValueSpot.Pivot = new Vector2(stock, this.growthValueSpot.Pivot.y);
			bool showsTarget = stock != target;
			this.growthTargetGauge.VisibleSelf = showsTarget;
			this.growthValuePicto.UITransform.VisibleSelf = showsTarget;
			if (showsTarget)
			{
				this.growthValuePicto.UITransform.Scale = new Vector3(Mathf.Sign(target - stock), 1f, 1f);
				if (stock > target)
				{
					this.growthTargetGauge.LeftAnchor = this.growthTargetGauge.LeftAnchor.SetPercent(target);
					this.growthTargetGauge.RightAnchor = this.growthTargetGauge.RightAnchor.SetPercent(stock);
					this.growthTargetSpot.RightAnchor = this.growthTargetSpot.RightAnchor.SetAttach(false);
					this.growthTargetSpot.LeftAnchor = this.growthTargetSpot.LeftAnchor.SetAttach(true);
					return;
				}
				if (stock < target)
				{
					this.growthTargetGauge.LeftAnchor = this.growthTargetGauge.LeftAnchor.SetPercent(stock);
					this.growthTargetGauge.RightAnchor = this.growthTargetGauge.RightAnchor.SetPercent(target);
					this.growthTargetSpot.LeftAnchor = this.growthTargetSpot.LeftAnchor.SetAttach(false);
					this.growthTargetSpot.RightAnchor = this.growthTargetSpot.RightAnchor.SetAttach(true);
				}
			}
		}

		/// <summary>
		/// Tags are rebuilt from scratch on every call. Overpopulation can combine with either
		/// Stagnation or Negative, which are mutually exclusive, and positive growth below the
		/// limit leaves no tag. The tags take effect only when ApplyTags runs at the end.
		/// </summary>
		private void RefreshGrowthStyleTags(bool anyGrowth, bool starvation, bool overpopulation)
		{
			this.growthStyleTagsListeners.ClearTags(false, false);
			if (overpopulation)
			{
				this.growthStyleTagsListeners.AddTag(PopulationManagementPanel_AdvancedOutputsGroup.OverpopulationTags, false, false);
			}
			if (!anyGrowth)
			{
				this.growthStyleTagsListeners.AddTag(PopulationManagementPanel_AdvancedOutputsGroup.StagnationTags, false, false);
			}
			else if (starvation)
			{
				this.growthStyleTagsListeners.AddTag(Cyrotor.Mercury.UI.Helpers.StyleAdditionalTagsIdentifiers.Negative, false, false);
			}
			this.growthStyleTagsListeners.ApplyTags(false);
		}

		private void RefreshGrowthTooltip(FixedPoint growthStock, FixedPoint growthGain)
		{
			LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[3];
			// Turns per new pop are the ceiling of one over the gain's magnitude: a gain of 0.3
			// gives ceil(3.33) = 4, and -0.25 gives 4. A zero gain reports 0 and skips the
			// division by zero.
			int turnsPerPopulation = growthGain != FixedPoint.Zero ? ((int)FixedPoint.Ceiling(1 / FixedPoint.Abs(growthGain))) : 0;
			// The parameter order is turns, stock, gain. Only the gain is formatted with the third
			// Format argument set to true.
			parameters[0] = new LocalizedStringParameter
			{
				StringValue = turnsPerPopulation.ToString()
			};
			parameters[1] = new LocalizedStringParameter
			{
				StringValue = growthStock.Format(0, true, false)
			};
			parameters[2] = new LocalizedStringParameter
			{
				StringValue = growthGain.Format(0, true, true)
			};
			Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
			// The gain's sign picks the increase, decrease or stagnation text, and all three use
			// the same three parameters.
			string descriptionKey;
			if (growthGain > FixedPoint.Zero)
			{
				descriptionKey = "%PopulationManagementPanelGrowthGaugeIncreaseDescription";
			}
			else if (growthGain < FixedPoint.Zero)
			{
				descriptionKey = "%PopulationManagementPanelGrowthGaugeDecreaseDescription";
			}
			else
			{
				descriptionKey = "%PopulationManagementPanelGrowthGaugeStagnationDescription";
			}
			this.growthTooltip.Message = TextUtils.Localize(descriptionKey, parameters);
		}

		private void RefreshFaithCulture()
		{
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			int religionIndex = GameUtils.GetCurrentEmpireInfo().ReligionIndex;
			// A negative religion index means the local empire has no religion. In that case the
			// faith label is hidden and the faith tooltip description keeps whatever was last
			// written.
			bool hasReligion = religionIndex >= 0;
			this.faithLabel.UITransform.VisibleSelf = hasReligion;
			if (hasReligion)
			{
				this.faithLabel.Text = FormatUtils.FormatAmount(presentationData.OwnerStateReligionFollowersInRegion, false);
				string convertedTerritoryCount = FormatUtils.FormatAmount(presentationData.NumberOfTerritoriesConvertedToOwnerStateReligion, false);
				string territoryCount = FormatUtils.FormatAmount(presentationData.TerritoryCount, false, Rounding.None, false, 0, false);
				string stateReligionFollowers = FormatUtils.FormatAmount(presentationData.OwnerStateReligionFollowersInRegion, false);
				string totalFollowers = FormatUtils.FormatAmount(presentationData.TotalReligionFollowersInRegion, false);
				string religionName = GameUtils.Religion.LocalizeReligionName(religionIndex, EmpireColor.Compare);
				// Five pooled parameters in a fixed order: converted territories, territory count,
				// state religion followers, total followers, religion name. All but the name also
				// carry a float value.
				LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[5];
				int parameterIndex = 0;
				parameters[parameterIndex++] = new LocalizedStringParameter
				{
					StringValue = convertedTerritoryCount,
					FloatValue = presentationData.NumberOfTerritoriesConvertedToOwnerStateReligion
				};
				parameters[parameterIndex++] = new LocalizedStringParameter
				{
					StringValue = territoryCount,
					FloatValue = (float)presentationData.TerritoryCount
				};
				parameters[parameterIndex++] = new LocalizedStringParameter
				{
					StringValue = stateReligionFollowers,
					FloatValue = presentationData.OwnerStateReligionFollowersInRegion
				};
				parameters[parameterIndex++] = new LocalizedStringParameter
				{
					StringValue = totalFollowers,
					FloatValue = presentationData.TotalReligionFollowersInRegion
				};
				parameters[parameterIndex++] = new LocalizedStringParameter
				{
					StringValue = religionName
				};
				Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
				// The localization call receives the key, a string built from the same formatted
				// values, and the parameter array.
				this.faithTooltipTarget.Description = UIServiceAccessManager.LocalizationService.Localize("%PopulationManagementPanelFaithDescription", string.Concat(new string[]
				{
					convertedTerritoryCount,
					" of the ",
					territoryCount,
					" Territories ",
					religionName,
					": of the ",
					totalFollowers,
					" [Population] Populations in the City, there are thus ",
					stateReligionFollowers,
					" [Follower] Followers of ",
					religionName,
					"."
				}), parameters);
			}
			// The text is always updated, but the label shows only for a strictly positive culture
			// output.
			this.cultureLabel.Text = FormatUtils.FormatAmount(presentationData.OwnerStateCultureOutput, true, Rounding.None, false, 0, false);
			this.cultureLabel.UITransform.VisibleSelf = (presentationData.OwnerStateCultureOutput > FixedPoint.Zero);
			// The culture tooltip is keyed to the local empire's index together with the cached
			// settlement GUID.
			this.cultureTooltipTarget.CultureIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			this.cultureTooltipTarget.SettlementGUID = this.settlementGuid;
		}

		/// <summary>
		/// Retags the stamp only if it is loaded. The lambda captures isCity so the tagger knows
		/// the settlement type.
		/// </summary>
		private void RefreshStampTags(bool isCity)
		{
			StampUtils.RefreshTagsIfLoaded(ref this.Stamp, delegate(ref UIStamp stamp)
			{
				this.AdvancedOutputGroup_Tagger(ref stamp, isCity);
			});
		}

		private void AdvancedOutputGroup_Tagger(ref UIStamp stamp, bool isCity)
		{
			// Only outposts get a tag; cities add nothing.
			if (!isCity)
			{
				stamp.AddTag(HelpLayerTags.OutpostTag);
			}
		}

		/// <summary>
		/// Does nothing unless god mode is enabled. Otherwise it posts a public order change for
		/// the settlement under the cursor, using an amount from GetCheatAmount(5, 100, false),
		/// with the god-given public order flag set.
		/// </summary>
		private void PublicOrderDebugButton_LeftClick(IUIButton source)
		{
			if (!Cyrotor.Mercury.Presentation.GodMode.Enabled)
			{
				return;
			}
			SandboxManager.PostOrder(new OrderChangeGodPublicOrder
			{
				SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
				PublicOrderDiff = CheatUtils.GetCheatAmount(5, 100, false),
				GiveGodPublicOrder = true
			});
		}

		/// <summary>
		/// Posts the same order type with no amount and GiveGodPublicOrder false, for the
		/// settlement under the cursor. The god-mode tooltip note tells the player to use this
		/// click.
		/// </summary>
		private void PublicOrderDebugButton_MiddleClick(IUIButton source)
		{
			if (!Cyrotor.Mercury.Presentation.GodMode.Enabled)
			{
				return;
			}
			SandboxManager.PostOrder(new OrderChangeGodPublicOrder
			{
				SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
				GiveGodPublicOrder = false
			});
		}

		/// <summary>
		/// Does nothing unless god mode is enabled. The settlement is identified by the tile index
		/// of its world position rather than by GUID, and the population change comes from
		/// GetCheatAmount(1, 10, false).
		/// </summary>
		private void PopulationDebugButton_LeftClick(IUIButton source)
		{
			if (!Cyrotor.Mercury.Presentation.GodMode.Enabled)
			{
				return;
			}
			SandboxManager.PostOrder(new EditorOrderAddOrRemovePopulation
			{
				SettlementTileIndex = Snapshots.SettlementCursorSnapshot.PresentationData.WorldPosition.ToTileIndex(),
				PopulationDiff = CheatUtils.GetCheatAmount(1, 10, false)
			});
		}

		/// <summary>
		/// The three tooltip target objects are created once and then mutated in place on each
		/// refresh, so the bound tooltips always read the latest values.
		/// </summary>
		private SettlementPropertyTooltipTarget publicOrderTooltipTarget = new SettlementPropertyTooltipTarget();

		private TitleAndDescription faithTooltipTarget = new TitleAndDescription();

		private PopulationManagementPanel_AdvancedOutputsGroup.CultureTooltipTarget cultureTooltipTarget = new PopulationManagementPanel_AdvancedOutputsGroup.CultureTooltipTarget();

		/// <summary>
		/// Nested group, driven through PostLoad, PreUnload and Refresh; its contents are refreshed
		/// only for cities.
		/// </summary>
		[SerializeField]
		private PopulationManagementPanel_AssignmentPolicyGroup assignmentPolicy;

		[Header("Public Order")]
		[SerializeField]
		private UITransform publicOrderGroup;

		[SerializeField]
		private UILabel publicOrderValueLabel;

		[SerializeField]
		private UILabel publicOrderTargetLabel;

		[SerializeField]
		private UITransform publicOrderValueGauge;

		[SerializeField]
		private UITransform publicOrderValueSpot;

		[SerializeField]
		private UIImage publicOrderValuePicto;

		[SerializeField]
		private UITransform publicOrderTargetGauge;

		[SerializeField]
		private UITransform publicOrderTargetSpot;

		/// <summary>
		/// Parent of the threshold markers that LoadPublicOrderThresholds creates, positions and
		/// hides.
		/// </summary>
		[SerializeField]
		private UITransform publicOrderThresholdGroup;

		/// <summary>
		/// Template that ReserveChildren clones for each threshold marker.
		/// </summary>
		[SerializeField]
		private UIImage publicOrderThresholdSample;

		[SerializeField]
		private UITooltip publicOrderTooltip;

		[SerializeField]
		private UIButton publicOrderDebugButton;

		[Header("Growth")]
		[SerializeField]
		private UILabel populationCountLabel;

		[SerializeField]
		private UILabel populationMaxLabel;

		[SerializeField]
		private UILabel growthLabel;

		[SerializeField]
		private UITransform growthValueGauge;

		[SerializeField]
		private UITransform growthValueSpot;

		[SerializeField]
		private UIImage growthValuePicto;

		[SerializeField]
		private UITransform growthTargetGauge;

		[SerializeField]
		private UITransform growthTargetSpot;

		[SerializeField]
		private UITooltip growthTooltip;

		/// <summary>
		/// Applies the growth style tags rebuilt in RefreshGrowthStyleTags; it is reloaded in Load
		/// and unloaded in Unload.
		/// </summary>
		[SerializeField]
		private StyleAdditionalTagListeners growthStyleTagsListeners;

		[SerializeField]
		private UIButton populationDebugButton;

		[Header("Faith/Culture")]
		[SerializeField]
		private UILabel faithLabel;

		[SerializeField]
		private UITooltip faithTooltip;

		[SerializeField]
		private UILabel cultureLabel;

		[SerializeField]
		private UITooltip cultureTooltip;

		/// <summary>
		/// Cached by each Refresh; read by the ISettlementGUIDProvider property and copied into the
		/// tooltip targets.
		/// </summary>
		private SimulationEntityGUID settlementGuid = SimulationEntityGUID.Zero;

		/// <summary>
		/// Style tags applied when population is at or above the limit (Overpopulation) and when
		/// growth gain is zero (Stagnation).
		/// </summary>
		private static readonly StaticString OverpopulationTags = new StaticString("Overpopulation");

		private static readonly StaticString StagnationTags = new StaticString("Stagnation");

		/// <summary>
		/// Tooltip data for the culture tooltip: a title and description plus the culture index and
		/// settlement GUID, exposed through explicit interface properties. RefreshFaithCulture sets
		/// both fields.
		/// </summary>
		public class CultureTooltipTarget : TitleAndDescription, ICultureIndexProvider, ISettlementGUIDProvider
		{
			int ICultureIndexProvider.CultureIndex
			{
				get
				{
					return this.CultureIndex;
				}
			}

			SimulationEntityGUID ISettlementGUIDProvider.SettlementGUID
			{
				get
				{
					return this.SettlementGUID;
				}
			}

			/// <summary>
			/// Default -1 and Zero until the first RefreshFaithCulture call fills them in.
			/// </summary>
			public int CultureIndex = -1;

			public SimulationEntityGUID SettlementGUID = SimulationEntityGUID.Zero;
		}
	}
}
