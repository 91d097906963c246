/*
 * A button that offers to finish a construction at once by paying money, influence or population,
 * the kind being set by the action type given to Bind. Bind stores that type and fills the tooltip
 * title, description and picto from the type's UI mapper. UpdateVisibility then shows the button
 * only when the construction info allows that kind of buyout. Refresh builds the cost label, puts
 * the costs and failures into the shared tooltip target, decides whether the button can be
 * clicked, and updates the tutorial tag. A left click first reports to the tutorial controller and
 * then raises LeftClick with the bound action type.
 */
using Cyrotor;
using Cyrotor.Graphics.Icons;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class BuyoutConstructibleButton : UIComponent
    {
        // Nested Types

        private class TooltipTarget : TitleAndDescription, IMoneyCostProvider, ICultureCostProvider, IPopulationCostProvider
        {
            // Properties

            public FixedPoint MoneyInstantCost { get; set; }
            /// <summary>
            /// Holds the influence cost: RefreshTooltip writes the influence amount here, because
            /// the tooltip reads it through the culture cost interface.
            /// </summary>
            public FixedPoint CultureInstantCost { get; set; }
            public bool CanAffordCultureCost { get; set; }
            public FixedPoint PopulationInstantCost { get; set; }
            public bool CanAffordPopulationCost { get; set; }

            // Methods

            public override void Clear()
            {
                // Resets every cost to zero and both affordability flags to false, then lets the
                // base reset its own content, so a reused button shows no stale costs after
                // Unbind.
                this.MoneyInstantCost = FixedPoint.Zero;
                this.CultureInstantCost = FixedPoint.Zero;
                this.CanAffordCultureCost = false;
                this.PopulationInstantCost = FixedPoint.Zero;
                this.CanAffordPopulationCost = false;
                base.Clear();
            }
        }

        /// <summary>
        /// Invalid until Bind runs and again after Unbind. While it is Invalid, UpdateVisibility
        /// hides the button and Refresh shows only a positive population cost.
        /// </summary>
        [NonSerialized] private ActionType buyoutActionType = ActionType.Invalid;

        /// <summary>
        /// One instance per button, reused across binds; Refresh changes its values in place and
        /// then notifies the tooltip.
        /// </summary>
        [NonSerialized] private TooltipTarget tooltipTarget = new TooltipTarget();

        // Fields

        [SerializeField] private UIButton button;
        [SerializeField] private UILabel label;
        [SerializeField] private UITooltip tooltip;
        [SerializeField] private UIAbstractImage picto;

        // Events

        public event Action<ActionType> LeftClick;

        // Methods

        public void Bind(ActionType buyoutActionType)
        {
            this.buyoutActionType = buyoutActionType;

            // Update mappers
            UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(buyoutActionType);

            // Update tooltip
            this.tooltipTarget.Title = enumUIMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            this.tooltipTarget.Description = enumUIMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper for {typeof(ActionType).Name} value: '{buyoutActionType.ToString()}'.");
            // The picto is optional; without a mapper it falls back to the white texture.
            if (picto != null)
            {
                picto.Texture = enumUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;
            }
            // The same target object is passed as both data arguments of the tooltip binding.
            tooltip.Bind(TooltipUtils.ActionControlsWithCosts, this.tooltipTarget, this.tooltipTarget);
        }

        public void Unbind()
        {
            // Clears the tooltip target and resets the action type to Invalid, so UpdateVisibility
            // hides the button until the next Bind.
            this.tooltipTarget.Clear();
            this.tooltip.Unbind();
            this.buyoutActionType = ActionType.Invalid;
        }

        public bool UpdateVisibility(ref ConstructionInfo constructionInfo)
        {
            // Each buyout kind reads its own flag from the construction info, and the population
            // buyout also needs affinities enabled in the scenario; any other action type leaves
            // the button hidden.
            bool enabled = false;
            if (this.buyoutActionType == ActionType.BuyoutByMoney) { enabled = constructionInfo.CanBeBoughtOutWithMoney; }
            else if (this.buyoutActionType == ActionType.BuyoutByInfluence) { enabled = constructionInfo.CanBeBoughtOutWithInfluence; }
            else if (this.buyoutActionType == ActionType.BuyoutByPopulation) { enabled = constructionInfo.CanBeBoughtOutWithPopulation && ScenarioUtils.AreAffinitiesEnabled; }
            this.UITransform.VisibleSelf = enabled;

            return enabled;
        }

        public void Refresh(ref ConstructionInfo constructionInfo, string stabilityRequirements)
        {
            FixedPoint moneyCost = FixedPoint.Zero;
            FixedPoint influenceCost = FixedPoint.Zero;
            // The base population cost is kept for every buyout kind, so it is listed even on the
            // money and influence buttons; the population buyout adds its buyout cost on top, e.g.
            // base 2 plus buyout 3 gives 5.
            FixedPoint populationCost = constructionInfo.PopulationCost;
            if (this.buyoutActionType == ActionType.BuyoutByMoney)
            {
                moneyCost = constructionInfo.BuyoutCost;
            }
            else if (this.buyoutActionType == ActionType.BuyoutByInfluence)
            {
                influenceCost = constructionInfo.InfluenceBuyoutCost;
            }
            else if (this.buyoutActionType == ActionType.BuyoutByPopulation)
            {
                populationCost = constructionInfo.PopulationCost + constructionInfo.PopulationBuyoutCost;
            }

            // Clears the shared builder before composing the label so no earlier text is carried
            // in.
            Utils.GameUtils.StringBuilder.Clear();
            // Only one branch above sets money or influence, so each of these parts appears only
            // on its own button, and there it is shown even when the cost is zero.
            if (moneyCost > FixedPoint.Zero || buyoutActionType == ActionType.BuyoutByMoney)
            {
                string costString = Utils.FormatUtils.FormatMoneyCost(moneyCost, true);
                if (!constructionInfo.CanAffordMoneyBuyout)
                {
                    costString = FormatUtils.FormatAsUnaffordable(costString);
                }
                Utils.GameUtils.StringBuilder.Append(costString);
            }
            if (influenceCost > FixedPoint.Zero || buyoutActionType == ActionType.BuyoutByInfluence)
            {
                string costString = Utils.FormatUtils.FormatCultureCost(influenceCost, true);
                if (!constructionInfo.CanAffordInfluenceBuyout)
                {
                    costString = FormatUtils.FormatAsUnaffordable(costString);
                }
                // A space separates the parts only when something was already appended.
                Utils.GameUtils.StringBuilder.Append(Utils.GameUtils.StringBuilder.Length > 0 ? ' ' + costString : costString);
            }
            if (populationCost > FixedPoint.Zero)
            {
                string costString = Utils.FormatUtils.FormatPopulationCost(-populationCost, true);
                bool canAfffordCost = true;

                // The population button checks the population buyout flag; the other buttons check
                // the plain population cost flag.
                if (buyoutActionType == ActionType.BuyoutByPopulation)
                {
                    canAfffordCost = constructionInfo.CanAffordPopulationBuyout;
                }
                else
                {
                    canAfffordCost = constructionInfo.CanAffordPopulationCost;
                }
                if (!canAfffordCost)
                {
                    costString = FormatUtils.FormatAsUnaffordable(costString);
                }

                Utils.GameUtils.StringBuilder.Append(Utils.GameUtils.StringBuilder.Length > 0 ? ' ' + costString : costString);
            }

            this.label.Text = Utils.GameUtils.StringBuilder.ToString();

            // The failure flags drive both the tooltip failure lines and whether the button can be
            // clicked; GodMode makes it clickable despite any failures.
            ConstructionFailureFlags constructionFailureFlags = constructionInfo.ComputeBuyoutFailureFlags(this.buyoutActionType);
            RefreshTooltip(constructionFailureFlags, moneyCost, influenceCost, populationCost, stabilityRequirements);
            this.UITransform.InteractiveSelf = constructionFailureFlags == ConstructionFailureFlags.None || GodMode.Enabled;

            // Must run after InteractiveSelf is set, since the tutorial tag follows that value.
            RefreshStamp();
        }

        protected override void Load()
        {
            // The child button is loaded before the base load and its handler is added afterwards;
            // Unload removes the handler first, keeping the subscriptions paired.
            this.button.LoadIfNecessary();

            base.Load();

            this.button.LeftClick += this.Button_LeftClick;
        }

        protected override void Unload()
        {
            this.button.LeftClick -= this.Button_LeftClick;

            base.Unload();
        }

        private void RefreshTooltip(ConstructionFailureFlags constructionFailureFlags, FixedPoint moneyCost, FixedPoint influenceCost, FixedPoint populationCost, string stabilityRequirements)
        {
            this.tooltipTarget.MoneyInstantCost = moneyCost;
            this.tooltipTarget.CultureInstantCost = influenceCost;
            // Tooltip affordability comes from the failure flags, not from the construction info
            // flags used for the label; a set bit marks that cost as not affordable.
            this.tooltipTarget.CanAffordCultureCost = (constructionFailureFlags & ConstructionFailureFlags.InfluenceCost) == 0;
            this.tooltipTarget.PopulationInstantCost = populationCost;
            this.tooltipTarget.CanAffordPopulationCost = (constructionFailureFlags & ConstructionFailureFlags.Population) == 0;

            // Each failure message gets its formatted amount as a parameter, and both stability
            // failures share the same requirement text; the result is then translated.
            this.tooltipTarget.Failures = FailureUtils
                .GenerateFailures(constructionFailureFlags)
                .AppendParam(ConstructionFailureFlags.Money, FormatUtils.FormatMoneyCost(moneyCost, false))
                .AppendParam(ConstructionFailureFlags.InfluenceCost, FormatUtils.FormatCultureCost(influenceCost, false))
                .AppendParam(ConstructionFailureFlags.Population, FormatUtils.FormatCost(populationCost))
                .AppendParam(ConstructionFailureFlags.ColonyStabilityRequired, stabilityRequirements)
                .AppendParam(ConstructionFailureFlags.ArmyStabilityRequired, stabilityRequirements)
                .Translate();

            // Needed because the target was changed in place rather than rebound.
            this.tooltip.OnContentChanged();
        }

        private void RefreshStamp()
        {
            // Skips the tag update while the stamp is not loaded.
            if (!this.button.Stamp.IsLoaded)
            {
                return;
            }

            // Tags are cleared on every refresh, so the enabled tag is removed once the button
            // stops being interactive.
            this.button.Stamp.ClearTags();

            if (this.UITransform.InteractiveSelf)
            {
                this.button.Stamp.AddTag(Cyrotor.Mercury.Data.Tutorial.TutorialTags.EnabledTag);
            }
        }

        private void Button_LeftClick(IUIButton button)
        {
            // The tutorial controller is told of the click before LeftClick listeners run.
            Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);

            this.LeftClick?.Invoke(this.buyoutActionType);
        }
    }
}
