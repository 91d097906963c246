/*
 * Fills one tooltip data object for a constructible item from one of several sources: a UI mapper,
 * a constructible definition, a definition name, a queued construction, an empire-wide
 * construction, or a construction still on offer. The detailed overloads first set progress and
 * cost fields, then go through the name or definition overloads for title, description, image and
 * the data taken from the definition, and last build Failures from a flag set. Each overload
 * writes only some fields and leaves the rest as they were, so Clear resets everything to sentinel
 * values between uses.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Costs;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// One instance implements many small provider interfaces so a single object can feed every
    /// part of the tooltip. No Refresh overload resets the fields it does not write. For example,
    /// Refresh(ref ConstructionInfo) leaves MoneyInstantCost, ResourceAccessInfos and
    /// RemainingProductionStock as they were, and the empire-wide overload leaves SettlementGUID
    /// and PopulationInstantCost alone.
    /// </summary>
    public class ConstructibleItemTooltipTarget : TitleAndDescription, IImageProvider, IConstructibleDurationProvider, ICostProvider, IMoneyCostProvider, IProductionCostProvider,
        IPopulationCostProvider, ICultureCostProvider, IRemainingProductionStockProvider, IResourcePrerequisitesProvider, IConstructibleDefinitionProvider,
        ISettlementStartingPackageProvider, ISimulationEventEffectsProvider, IExploitationRuleProvider, ISettlementGUIDProvider, IEmpireIndexProvider,
        IGameplayOrientationHintProvider
    {
        #region IImageProvider implementation

        public UITexture Image { get; set; }

        #endregion

        #region IConstructibleDurationProvider implementation

        /// <summary>
        /// Set to -1 for empire-wide and on-offer constructions and by Clear. Only the queued,
        /// non-empire-wide path stores a real turn count.
        /// </summary>
        public int BaseDuration { get; set; }
        public int RemainingProductionTurn { get; set; }

        #endregion

        #region ICostProvider implementation

        /// <summary>
        /// Multiplied by the cost to get ProductionInvested, so it acts as a factor of cost. A cost
        /// of 200 at 0.25 gives 50 invested.
        /// </summary>
        public FixedPoint CurrentProgressPercent { get; set; }
        public FixedPoint NextProgressPercent { get; set; }
        public FixedPoint ProductionInvested { get; set; }
        public bool IsQueued { get; set; }
        public bool IsFrozen { get; set; }

        #endregion

        #region IResourcePrerequisitesProvider

        /// <summary>
        /// This public field also backs the explicit interface property below. The
        /// available-construction overload stores the source array reference here without copying
        /// it.
        /// </summary>
        public ResourceAccessInfo[] ResourceAccessInfos;
        ResourceAccessInfo[] IResourcePrerequisitesProvider.ResourceAccessInfos { get { return ResourceAccessInfos; } }
        /// <summary>
        /// Holds 0 when the source array is null and -1 after Clear, so -1 and 0 mean different
        /// things.
        /// </summary>
        public int ResourceAccessInfosCount { get; set; }

        #endregion

        #region IProductionCostProvider

        public ProductionCostType ProductionCostType { get; set; }
        public FixedPoint ProductionCost { get; set; }

        #endregion

        #region IMoneyCostProvider, ICultureCostProvider

        public FixedPoint MoneyInstantCost { get; set; }
        public FixedPoint CultureInstantCost { get; set; }
        public bool CanAffordCultureCost { get; set; }

        #endregion

        #region IPopulationCostProvider

        public FixedPoint PopulationInstantCost { get; set; }
        public bool CanAffordPopulationCost { get; set; }

        #endregion

        #region IRemainingProductionStockProvider

        public FixedPoint RemainingProductionStock { get; set; }

        #endregion

        #region IConstructibleDefinitionProvider

        public ConstructibleDefinition ConstructibleDefinition { get; set; }

        #endregion

        #region ISettlementStartingPackageProvider

        public SettlementStartingPackageDefinition SettlementStartingPackageDefinition { get; set; }

        #endregion

        #region ISimulationEventEffectsProvider

        public SimulationEventEffect[] SimulationEventEffects { get; set; }

        #endregion

        #region IExploitationRuleProvider

        public ExploitationRuleDefinition ExploitationRuleDefinition { get; set; }

        #endregion

        #region ISettlementGUIDProvider

        public SimulationEntityGUID SettlementGUID { get; set; }

        #endregion

        #region IEmpireIndexProvider

        public int EmpireIndex { get; set; }

        #endregion

        #region IGameplayOrientationHintProvider

        /// <summary>
        /// These are public fields that no Refresh overload writes. They keep whatever callers
        /// assign until Clear puts them back to NEUTRAL and empty.
        /// </summary>
        public GameplayOrientation GameplayOrientation = GameplayOrientation.NEUTRAL;
        public string GameplayOrientationHint = string.Empty;

        GameplayOrientation IGameplayOrientationHintProvider.GameplayOrientation { get { return GameplayOrientation; } }

        /// <summary>
        /// The header is a fixed localization key, and the title is hidden no matter what state the
        /// object is in.
        /// </summary>
        string IGameplayOrientationHintProvider.Header { get { return "%TooltipBrickAffinityBonusTitle"; } }

        bool IGameplayOrientationHintProvider.IsTitleVisible { get { return false; } }

        string IGameplayOrientationHintProvider.Hint { get { return GameplayOrientationHint; } }

        #endregion

        #region Public Functions

        /// <summary>
        /// Sets only Title, Description, Image and DebugInfo. Cost, progress and definition fields
        /// keep their current values.
        /// </summary>
        public void Refresh(Cyrotor.UI.UIMapper uiMapper)
        {
            Title = Utils.TextUtils.Localize(uiMapper.Title);
            Description = Utils.TextUtils.Localize(uiMapper.Description);
            Image = uiMapper.GetImage(Helpers.DataUtils.ImageSize.Tooltip);
            DebugInfo = uiMapper.Name.ToString();
        }
        /// <summary>
        /// Text and image come from the mapper for the definition passed in. For a participation
        /// definition, ConstructibleDefinition is replaced by the empire-wide construction it
        /// references, while the three Set helpers below still receive the original definition.
        /// </summary>
        public void Refresh(ConstructibleDefinition constructibleDefinition)
        {
            Cyrotor.UI.UIMapper uiMapper = Utils.DataUtils.GetUIMapper(constructibleDefinition.Name);

            if (uiMapper != null)
            {
                this.Refresh(uiMapper);
            }
            else
            {
                // Without a mapper, the raw definition name becomes the title and the description
                // becomes error text.
                Title = constructibleDefinition.Name.ToString();
                Description = Utils.TextUtils.ErrorText("Missing UIMapper");
                Image = UITexture.None;
            }

            EmpireWideConstructionParticipationDefinition participationDefinition = constructibleDefinition as EmpireWideConstructionParticipationDefinition;

            if (participationDefinition != null)
            {
                this.ConstructibleDefinition = participationDefinition.EmpireWideConstructionReference.GetDatatableElement<EmpireWideConstructionDefinition, ConstructibleDefinition>();
            }
            else {
                this.ConstructibleDefinition = constructibleDefinition;
            }

            SetSimulationEventEffects(constructibleDefinition);
            SetExploitationRuleDefinition(constructibleDefinition);
            SetSettlementStartingPackageDefinition(constructibleDefinition);

            // This runs last so it replaces the mapper name that Refresh(uiMapper) wrote to
            // DebugInfo.
            DebugInfo = constructibleDefinition.Name.ToString();
        }
        /// <summary>
        /// Handles an item already in construction. The false argument asks whether the item
        /// matches an empire-wide construction of the same empire. A non-negative index means the
        /// progress figures come from the snapshot's empire-wide data instead of the item itself.
        /// </summary>
        public void Refresh(ref ConstructionInfo constructionInfo)
        {
            int baseDuration, remainingProductionTurn = 0;
            FixedPoint currentProgressPercent = default(FixedPoint), nextProgressPercent = default(FixedPoint);
            FixedPoint cost, productionInvested;
            var empireWideConIndex = Utils.GameUtils.EmpireWide.IndexOfEmpireWideConstructionInfo(constructionInfo.ConstructibleDefinitionName, constructionInfo.EmpireIndex, false);

            if (empireWideConIndex >= 0)
            {
                // EmpireWideConstruction                
                var empireWideConstructionInfo = Interop.Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[empireWideConIndex];
                baseDuration = -1;
                remainingProductionTurn = empireWideConstructionInfo.NumberOfRemainingProductionTurn;
                currentProgressPercent = empireWideConstructionInfo.ProductionInvestedInPercent;
                // A frozen item shows zero as its next progress, not its current progress.
                // Invested 0.4 and gain 0.1 give 0.5 when the item is not frozen and 0 when it is
                // frozen.
                nextProgressPercent = constructionInfo.IsFrozen ? FixedPoint.Zero : empireWideConstructionInfo.ProductionInvestedInPercent + empireWideConstructionInfo.ProductionGainInPercent;
                cost = empireWideConstructionInfo.Cost;
                // The invested amount is derived from the percent because the empire-wide data
                // provides the percent here. The other branch reads the stored amount directly.
                productionInvested = cost * currentProgressPercent;
            }
            else
            {
                baseDuration = constructionInfo.NumberOfProductionTurns;
                // Fills the turn count and both percentages through ref. Their starting values of
                // 0 and default are used only as initial values for these refs.
                Utils.GameUtils.Settlement.GetProgressInformation(ref constructionInfo, ref remainingProductionTurn, ref currentProgressPercent, ref nextProgressPercent, false);
                cost = constructionInfo.ProductionCost;
                productionInvested = constructionInfo.ProductionInvested;
            }

            this.EmpireIndex = constructionInfo.EmpireIndex;
            this.BaseDuration = baseDuration;
            this.RemainingProductionTurn = remainingProductionTurn;
            this.CurrentProgressPercent = currentProgressPercent;
            this.NextProgressPercent = nextProgressPercent;
            this.ProductionInvested = productionInvested;
            // Set unconditionally in this overload. The empire-wide overload takes the value from
            // IsAllocated instead.
            this.IsQueued = true;
            this.IsFrozen = constructionInfo.IsFrozen;

            // Sets title, image and the definition-derived fields. It does not touch the cost
            // fields assigned below, so the order of these two blocks does not matter for them.
            Refresh(constructionInfo.ConstructibleDefinitionName);

            this.ProductionCostType = constructionInfo.ProductionCostType;
            this.ProductionCost = cost;
            this.PopulationInstantCost = constructionInfo.PopulationCost;
            this.CanAffordPopulationCost = constructionInfo.CanAffordPopulationCost;

            this.SettlementGUID = constructionInfo.SettlementSimulationEntityGUID;

            var constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(constructionInfo.ConstructibleDefinitionName);
            // The translated stability prerequisite is attached to both stability-limit failure
            // flags below.
            var stabilityPrerequisite = Utils.GameUtils.Settlement.TranslateStabilityPrerequisite(ref constructibleDefinition.SettlementStabilityPrerequisite);

            // Each AppendParam pairs one failure flag with the value shown in its message, and
            // Translate turns the set into the final Failures.
            Failures = constructionInfo.FailureFlags
                .GenerateFailures()
                .AppendParam(ConstructionFailureFlags.ProductionAllocationApplyTownQueueItemReachedStabilityMaximumOrMinimumLimit, stabilityPrerequisite)
                .AppendParam(ConstructionFailureFlags.ProductionAllocationApplyTownQueueItemReachedStabilityMaximumLimit, stabilityPrerequisite)                
                .AppendParam(ConstructionFailureFlags.ApplyTownQueueItemNotEnoughPopulation, Utils.FormatUtils.FormatCost(constructionInfo.PopulationCost))
                .Translate();
        }
        /// <summary>
        /// When Definition is null, the tooltip shows an error title that includes the tile index.
        /// In that case ConstructibleDefinition and the other definition-derived fields keep their
        /// previous values.
        /// </summary>
        public void Refresh(ref EmpireWideConstructionInfo empireWideConstructionInfo)
        {
            if (empireWideConstructionInfo.Definition != null)
            {
                Refresh((ConstructibleDefinition)empireWideConstructionInfo.Definition);
            }
            else
            {
                Title = Utils.TextUtils.ErrorText(string.Format("Unknown EmpireWideConstruction at Tile {0}", empireWideConstructionInfo.TileIndex));
                Description = Utils.TextUtils.ErrorText("Missing Definition & UIMapper");
                Image = UITexture.None;
            }

            FixedPoint cost, productionInvested;

            cost = empireWideConstructionInfo.Cost;
            productionInvested = empireWideConstructionInfo.ProductionInvestedInPercent * cost;

            this.EmpireIndex = empireWideConstructionInfo.EmpireIndex;
            this.BaseDuration = -1;
            this.RemainingProductionTurn = empireWideConstructionInfo.NumberOfRemainingProductionTurn;
            this.CurrentProgressPercent = empireWideConstructionInfo.ProductionInvestedInPercent;
            // The gain is always added here, whatever the value of IsFrozen.
            this.NextProgressPercent = this.CurrentProgressPercent + empireWideConstructionInfo.ProductionGainInPercent;
            this.ProductionInvested = productionInvested;
            this.IsQueued = empireWideConstructionInfo.IsAllocated;
            this.IsFrozen = empireWideConstructionInfo.IsFrozen;

            // The cost type is fixed to StrategicSimulation for every empire-wide construction,
            // whatever its definition says.
            this.ProductionCostType = ProductionCostType.StrategicSimulation;
            this.ProductionCost = empireWideConstructionInfo.Cost;

            Failures = empireWideConstructionInfo.FailureFlags
                .GenerateFailures()
                .Translate();

            // ConstructibleDefinition may still be left over from an earlier Refresh when
            // Definition was null. The text "Null" appears only when the field itself is null.
            this.DebugInfo = ConstructibleDefinition?.Name.ToString() ?? "Null";
        }
        /// <summary>
        /// Handles a construction that can still be chosen. buyoutActionType picks the cost path:
        /// only AddOrReplaceItemInQueue keeps the production cost and turn count. Any other action
        /// sets production cost to zero and turns to -1, leaving the instant costs from
        /// GetAvailableConstructionCosts.
        /// </summary>
        public void Refresh(ref AvailableConstructionInfo availableConstructionInfo, ConstructionFailureFlags constructionFailureFlags, ActionType buyoutActionType, FixedPoint remainingProductionStock)
        {
            var productionCost = availableConstructionInfo.ProductionCost;
            FixedPoint moneyInstantCost = default(FixedPoint), cultureInstantCost = default(FixedPoint), populationInstantCost = default(FixedPoint);

            Utils.GameUtils.Settlement.GetAvailableConstructionCosts(ref availableConstructionInfo, constructionFailureFlags, buyoutActionType, out moneyInstantCost, out cultureInstantCost, out populationInstantCost);

            if (buyoutActionType != ActionType.AddOrReplaceItemInQueue)
            {
                productionCost = FixedPoint.Zero;
                this.RemainingProductionTurn = -1;
            }
            else
            { 
                this.RemainingProductionTurn = availableConstructionInfo.NumberOfProductionTurns;
            }

            // For an item on offer, the empire and settlement come from the settlement cursor
            // snapshot, not from the construction info.
            var snapshot = Interop.Snapshots.SettlementCursorSnapshot.PresentationData;

            this.EmpireIndex = snapshot.EmpireIndex;
            this.BaseDuration = -1;
            // Current progress uses -1 here, while the other unset progress values use MinValue,
            // as Clear does.
            this.CurrentProgressPercent = -1;
            this.NextProgressPercent = FixedPoint.MinValue;
            this.ProductionInvested = FixedPoint.MinValue;
            this.IsQueued = false;
            this.IsFrozen = false;

            var constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(availableConstructionInfo.ConstructibleDefinitionName);
            // This call dereferences the looked-up definition. The same definition is used again
            // below for the stability prerequisite.
            this.Refresh(constructibleDefinition);

            this.ProductionCostType = availableConstructionInfo.ProductionCostType;
            this.ProductionCost = productionCost;
            this.MoneyInstantCost = moneyInstantCost;
            this.CultureInstantCost = cultureInstantCost;
            // Each affordability flag is true exactly when its failure bit is absent from the
            // flags passed in.
            this.CanAffordCultureCost = (constructionFailureFlags & ConstructionFailureFlags.ApplyTownQueueItemNotEnoughCulture) == 0;
            this.PopulationInstantCost = populationInstantCost;
            this.CanAffordPopulationCost = (constructionFailureFlags & ConstructionFailureFlags.ApplyTownQueueItemNotEnoughPopulation) == 0;
            this.RemainingProductionStock = remainingProductionStock;

            this.ResourceAccessInfos = availableConstructionInfo.ResourceAccessInfo;
            this.ResourceAccessInfosCount = availableConstructionInfo.ResourceAccessInfo?.Length ?? 0;
            this.SettlementGUID = snapshot.SettlementGUID;

            var stabilityPrerequisite = Utils.GameUtils.Settlement.TranslateStabilityPrerequisite(ref constructibleDefinition.SettlementStabilityPrerequisite);

            // Only when no failure is present and the scientist affinity is toggled on does
            // PopulationLimitHit get added, so the tooltip still shows a failure. No parameter is
            // appended for that flag.
            if (constructionFailureFlags == ConstructionFailureFlags.None)
            {
                if (Interop.Snapshots.AffinityPanelSnapshot.PresentationData.ScientistAffinityInfo.IsToggledOn)
                {
                    // scientist preset - add a fail flag sans formatter parameter
                    constructionFailureFlags |= ConstructionFailureFlags.PopulationLimitHit;
                }
            }

            this.Failures = constructionFailureFlags
                .GenerateFailures()
                .AppendParam(ConstructionFailureFlags.ProductionAllocationApplyTownQueueItemReachedStabilityMaximumOrMinimumLimit, stabilityPrerequisite)
                .AppendParam(ConstructionFailureFlags.ProductionAllocationApplyTownQueueItemReachedStabilityMaximumLimit, stabilityPrerequisite)
                .AppendParam(ConstructionFailureFlags.ApplyTownQueueItemNotEnoughMoney, Utils.FormatUtils.FormatCost(moneyInstantCost))
                .AppendParam(ConstructionFailureFlags.ApplyTownQueueItemNotEnoughPopulation, Utils.FormatUtils.FormatCost(populationInstantCost))
                .AppendParam(ConstructionFailureFlags.ApplyTownQueueItemNotEnoughCulture, Utils.FormatUtils.FormatCultureCost(cultureInstantCost))
                .Translate();
        }
        /// <summary>
        /// Tries the definition first, then falls back to the UI mapper alone, then to error text
        /// naming the definition.
        /// </summary>
        public void Refresh(StaticString definitionName)
        {
            var constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(definitionName);

            if (constructibleDefinition != null)
            {
                this.Refresh(constructibleDefinition);
                return;
            }

            Cyrotor.UI.UIMapper uiMapper = Utils.DataUtils.GetUIMapper(definitionName);

            if (uiMapper != null)
            {
                this.Refresh(uiMapper);
                // In this branch the definition-derived fields keep their previous values. The
                // suffix marks the lookup miss in DebugInfo.
                DebugInfo = definitionName + " - Unknown ConstructibleDefinition";
                return;
            }

            this.Title = Utils.TextUtils.ErrorText(definitionName.ToString());
            this.Description = Utils.TextUtils.ErrorText("Missing Definition & UIMapper");
            this.Image = UITexture.None;
            this.DebugInfo = definitionName.ToString();
        }
        public void Refresh(StaticString definitionName, int empireIndex)
        {
            Refresh(definitionName);

            // Refresh(definitionName) never writes EmpireIndex, so it is set afterward and is not
            // overwritten.
            this.EmpireIndex = empireIndex;
        }

        #region IProvider implementation

        /// <summary>
        /// Progress and cost values go to MinValue and counts, turns and indices to -1.
        /// RemainingProductionStock is the exception and goes to Zero.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            this.Image = UITexture.None;
            this.BaseDuration = -1;
            this.RemainingProductionTurn = -1;
            this.ProductionInvested = FixedPoint.MinValue;
            this.CurrentProgressPercent = FixedPoint.MinValue;
            this.NextProgressPercent = FixedPoint.MinValue;
            this.IsQueued = false;
            this.IsFrozen = false;
            this.ProductionCostType = ProductionCostType.None;
            this.ProductionCost = FixedPoint.MinValue;
            this.MoneyInstantCost = FixedPoint.MinValue;
            this.CultureInstantCost = FixedPoint.MinValue;
            this.CanAffordCultureCost = false;
            this.PopulationInstantCost = FixedPoint.MinValue;
            this.CanAffordPopulationCost = false;
            this.RemainingProductionStock = FixedPoint.Zero;
            this.ResourceAccessInfos = null;
            this.ResourceAccessInfosCount = -1;
            this.ConstructibleDefinition = null;
            this.SettlementStartingPackageDefinition = null;
            this.SimulationEventEffects = null;
            this.ExploitationRuleDefinition = null;
            this.SettlementGUID = SimulationEntityGUID.Zero;
            this.EmpireIndex = -1;
            GameplayOrientation = GameplayOrientation.NEUTRAL;
            GameplayOrientationHint = string.Empty;
        }

        #endregion

        #endregion

        #region Private Functions

        /// <summary>
        /// Effects come from an artificial wonder definition, either passed directly or reached
        /// through a participation definition's empire-wide reference. Any other definition, or a
        /// reference that is not a wonder, clears the effects to null.
        /// </summary>
        private void SetSimulationEventEffects(ConstructibleDefinition constructibleDefinition)
        {
            var artificialWonderDefinition = constructibleDefinition as ArtificialWonderDefinition;

            if (artificialWonderDefinition == null)
            {
                var participationDefinition = constructibleDefinition as EmpireWideConstructionParticipationDefinition;

                if (participationDefinition != null)
                {
                    artificialWonderDefinition = participationDefinition.EmpireWideConstructionReference.GetDatatableElement<EmpireWideConstructionDefinition, ConstructibleDefinition>() as ArtificialWonderDefinition;
                }
            }
            
            this.SimulationEventEffects = artificialWonderDefinition?.SimulationEventEffects;
        }
        /// <summary>
        /// Only extension district definitions carry an exploitation rule. Every other definition
        /// sets it to null.
        /// </summary>
        private void SetExploitationRuleDefinition(ConstructibleDefinition constructibleDefinition)
        {
            ExtensionDistrictDefinition districtDefinition = constructibleDefinition as ExtensionDistrictDefinition;
            this.ExploitationRuleDefinition = districtDefinition?.ExploitationRuleDefinition;
        }
        /// <summary>
        /// Only settler unit definitions provide a starting package, resolved from their
        /// SettlerStartingPack reference. Every other definition clears it.
        /// </summary>
        private void SetSettlementStartingPackageDefinition(ConstructibleDefinition constructibleDefinition)
        {
            SettlerUnitDefinition settlerUnitDefinition = constructibleDefinition as SettlerUnitDefinition;

            if (settlerUnitDefinition != null)
            {
                this.SettlementStartingPackageDefinition = settlerUnitDefinition.SettlerStartingPack.GetDatatableElement<SettlementStartingPackageDefinition>();
            }
            else
            {
                this.SettlementStartingPackageDefinition = null;
            }
        }

        #endregion
    }
}
