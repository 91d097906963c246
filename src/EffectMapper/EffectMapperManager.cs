/*
 * Hands out reusable asynchronous evaluation requests for unit properties, effects, breakdowns,
 * prerequisites and tooltip data, and registers itself as the effect mapper service and its
 * control service. Each public Get method takes an operation from the free stack of its own type,
 * or constructs one that carries this manager's matching _Dismissed handler. It then calls Start
 * with the caller's arguments and returns the running operation. When that handler runs, it pushes
 * the operation back onto its stack, so the next request of that type reuses the instance instead
 * of allocating. IEffectMapperControlService.AfterDatabaseLoaded reads one named configuration and
 * hands it to three translators.
 */
namespace Cyrotor.Mercury.EffectMapper
{
    using Cyrotor.Framework;
    using Cyrotor.Mercury;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.UI.Tooltips;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// One instance serves both registered interfaces, so every caller of either interface draws
    /// from the same set of pools below, which live as long as the manager.
    /// </summary>
    public class EffectMapperManager : Manager, IEffectMapperService, IService, IEffectMapperControlService
    {
        /// <summary>
        /// Free stacks, one per operation type, each holding instances whose _Dismissed handler has
        /// run and that wait to be popped by the matching GetOrCreate helper; all start empty, so
        /// the first request of each type constructs a new operation.
        /// </summary>
        private Stack<UnitPropertiesAsyncOperation> freeUnitPropertiesAsyncOperations = new Stack<UnitPropertiesAsyncOperation>();
        /// <summary>
        /// Shared by all three GetConstructibleEffects overloads, so an instance started with a
        /// faction definition can later be restarted without one.
        /// </summary>
        private Stack<ConstructibleEffectAsyncOperation> freeConstructibleEffectAsyncOperations = new Stack<ConstructibleEffectAsyncOperation>();
        /// <summary>
        /// Shared by both GetSimulationEventEffectsEvaluation overloads, with or without an empire
        /// index.
        /// </summary>
        private Stack<SimulationEventEffectsAsyncOperation> freeSimulationEventEffectAsyncOperations = new Stack<SimulationEventEffectsAsyncOperation>();
        private Stack<StatusInfosEffectsAsyncOperation> freeStatusInfosEffectsAsyncOperations = new Stack<StatusInfosEffectsAsyncOperation>();
        private Stack<StatusInfosEffectsPreviewAsyncOperation> freeStatusInfosEffectsPreviewAsyncOperations = new Stack<StatusInfosEffectsPreviewAsyncOperation>();
        private Stack<UnlockEmpireBonusEffectAsyncOperation> freeUnlockEmpireBonusEffectAsyncOperations = new Stack<UnlockEmpireBonusEffectAsyncOperation>();
        /// <summary>
        /// Kept apart from the battle pool on the next line even though both are started with a
        /// WorldPosition, so the two operation types are never mixed.
        /// </summary>
        private Stack<WorldPositionAsyncOperation> freeWorldPositionAsyncOperations = new Stack<WorldPositionAsyncOperation>();
        private Stack<BattleWorldPositionAsyncOperation> freeBattleWorldPositionAsyncOperations = new Stack<BattleWorldPositionAsyncOperation>();
        /// <summary>
        /// Shared by every GetPropertyBreakdownEvaluation overload, including the one that supplies
        /// BreakdownOptions.None.
        /// </summary>
        private Stack<PropertyBreakdownAsyncOperation> freePropertyBreakdownAsyncOperations = new Stack<PropertyBreakdownAsyncOperation>();
        private Stack<DistrictPlacementBreakdownAsyncOperation> freeDistrictPlacementBreakdownAsyncOperations = new Stack<DistrictPlacementBreakdownAsyncOperation>();
        private Stack<DistrictFortificationBreakdownAsyncOperation> freeDistrictFortificationBreakdownAsyncOperations = new Stack<DistrictFortificationBreakdownAsyncOperation>();
        private Stack<ResourceAccessBreakdownAsyncOperation> freeResourceAccessBreakdownAsyncOperations = new Stack<ResourceAccessBreakdownAsyncOperation>();
        /// <summary>
        /// Entries are only removed by Pop on reuse, so this stack, like the others, grows to the
        /// largest number of its operations that were dismissed and not yet requested again.
        /// </summary>
        private Stack<ForwardedResourcesBreakdownAsyncOperation> freeForwardedResourcesBreakdownAsyncOperation = new Stack<ForwardedResourcesBreakdownAsyncOperation>();
        private Stack<DiplomaticMoraleDetailsAsyncOperation> freeDiplomaticMoraleDetailsAsyncOperations = new Stack<DiplomaticMoraleDetailsAsyncOperation>();
        private Stack<CostModifierAsyncOperation> freeCostModifierAsyncOperation = new Stack<CostModifierAsyncOperation>();
        private Stack<ConstructibleResourcePrerequisiteAsyncOperation> freeConstructibleResourcePrerequisiteAsyncOperation = new Stack<ConstructibleResourcePrerequisiteAsyncOperation>();
        private Stack<ReligionDetailsAsyncOperation> freeReligionDetailsAsyncOperation = new Stack<ReligionDetailsAsyncOperation>();
        private Stack<FaithBreakdownAsyncOperation> freeFaithBreakdownAsyncOperation = new Stack<FaithBreakdownAsyncOperation>();
        /// <summary>
        /// Shared by the three GetInfluenceBreakdownAsyncOperation overloads, which differ only in
        /// the Start overload they call.
        /// </summary>
        private Stack<InfluenceBreakdownAsyncOperation> freeInfluenceBreakdownAsyncOperation = new Stack<InfluenceBreakdownAsyncOperation>();
        private Stack<VeterancyEffectsAsyncOperation> freeVeterancyEffectsAsyncOperations = new Stack<VeterancyEffectsAsyncOperation>();
        private Stack<MinorFactionRelationEvaluationAsyncOperation> freeMinorFactionRelationEvaluationAsyncOperations = new Stack<MinorFactionRelationEvaluationAsyncOperation>();
        private Stack<NarrativeEventChoiceIdeologyEffectsAsyncOperation> freeNarrativeEventChoiceIdeologyEffectsAsyncOperation = new Stack<NarrativeEventChoiceIdeologyEffectsAsyncOperation>();
        private Stack<ConstructibleDistrictPrerequisitesAsyncOperation> freeConstructibleDistrictPrerequisitesAsyncOperation = new Stack<ConstructibleDistrictPrerequisitesAsyncOperation>();
        private Stack<RequestTooltipAsyncOperation> freeRequestTooltipAsyncOperation = new Stack<RequestTooltipAsyncOperation>();
        /// <summary>
        /// Holds DiplomaticAbilityEffectAsyncOperation instances;
        /// DiplomacyAbilityEffectAsyncOperation_Dismissed pushes onto it and
        /// GetOrCreateDiplomaticAbilityEffectAsyncOperation pops from it.
        /// </summary>
        private Stack<DiplomaticAbilityEffectAsyncOperation> freeDiplomaticEmpireBonusEffeectAsyncOperations = new Stack<DiplomaticAbilityEffectAsyncOperation>();

        /// <summary>
        /// Evaluates the properties of a unit that already exists as a simulation entity,
        /// identified by its guid.
        /// </summary>
        public UnitPropertiesAsyncOperation GetUnitProperties(SimulationEntityGUID unitGuid)
        {
            var asyncOperation = this.GetOrCreateUnitPropertiesAsyncOperation();
            // Start runs on every returned operation, new or recycled, which is how a reused
            // instance takes on this request's guid before the caller receives it.
            asyncOperation.Start(unitGuid);
            return asyncOperation;
        }

        /// <summary>
        /// Evaluates a unit definition without a context entity by forwarding to the two-argument
        /// overload.
        /// </summary>
        public UnitPropertiesAsyncOperation GetUnitProperties(UnitDefinition unitDefinition)
        {
            // The literal 0UL converts implicitly to SimulationEntityGUID, so the context handed
            // to Start is the guid with value zero.
            return this.GetUnitProperties(unitDefinition, 0UL);
        }

        /// <summary>
        /// Uses the same pool as the guid overload above, but the definition-plus-context Start
        /// overload.
        /// </summary>
        public UnitPropertiesAsyncOperation GetUnitProperties(UnitDefinition unitDefinition, SimulationEntityGUID contextGuid)
        {
            var asyncOperation = this.GetOrCreateUnitPropertiesAsyncOperation();
            asyncOperation.Start(unitDefinition, contextGuid);
            return asyncOperation;
        }

        public ConstructibleEffectAsyncOperation GetConstructibleEffects(ConstructibleDefinition constructibleDefinition)
        {
            // Forwards with a zero guid as context, the same convention GetUnitProperties uses for
            // definitions.
            return GetConstructibleEffects(constructibleDefinition, 0UL);
        }

        /// <summary>
        /// Starts the evaluation of a constructible's effects for the given context entity, without
        /// a faction definition.
        /// </summary>
        public ConstructibleEffectAsyncOperation GetConstructibleEffects(ConstructibleDefinition constructibleDefinition, SimulationEntityGUID contextGuid)
        {
            var asyncOperation = this.GetOrCreateConstructibleEffectAsyncOperation();
            asyncOperation.Start(constructibleDefinition, contextGuid);
            return asyncOperation;
        }

        /// <summary>
        /// Adds a faction definition to the Start call; the pool is the same one the two shorter
        /// overloads use.
        /// </summary>
        public ConstructibleEffectAsyncOperation GetConstructibleEffects(ConstructibleDefinition constructibleDefinition, SimulationEntityGUID contextGuid, FactionDefinition factionDefinition)
        {
            var asyncOperation = this.GetOrCreateConstructibleEffectAsyncOperation();
            asyncOperation.Start(constructibleDefinition, contextGuid, factionDefinition);
            return asyncOperation;
        }

        /// <summary>
        /// Evaluates a map position through a WorldPositionAsyncOperation; battle positions go
        /// through the next method and its own pool.
        /// </summary>
        public WorldPositionAsyncOperation GetWorldPositionEvaluation(WorldPosition worldPosition)
        {
            var asyncOperation = this.GetOrCreateWorldPositionAsyncOperation();
            asyncOperation.Start(worldPosition);
            return asyncOperation;
        }

        /// <summary>
        /// Same argument as GetWorldPositionEvaluation, but a BattleWorldPositionAsyncOperation
        /// from a separate stack is started with it.
        /// </summary>
        public BattleWorldPositionAsyncOperation GetBattleWorldPositionEvaluation(WorldPosition worldPosition)
        {
            var asyncOperation = GetOrCreateBattleWorldPositionAsyncOperation();
            asyncOperation.Start(worldPosition);
            return asyncOperation;
        }

        /// <summary>
        /// Breakdown for placing an extension, named by extensionDefinitionName, on one tile of a
        /// settlement.
        /// </summary>
        public DistrictPlacementBreakdownAsyncOperation GetDistrictPlacementBreakdownEvaluation(SimulationEntityGUID settlementGuid, int tileIndex, StaticString extensionDefinitionName)
        {
            var asyncOperation = GetOrCreateDistrictPlacementBreakdownAsyncOperation();
            // Start takes the tile index first and the settlement guid second, the reverse of this
            // method's parameter order, so the two must not be swapped when either signature
            // changes.
            asyncOperation.Start(tileIndex, settlementGuid, extensionDefinitionName);
            return asyncOperation;
        }

        /// <summary>
        /// Breakdown of one property of an entity, shaped by the caller's options.
        /// </summary>
        public PropertyBreakdownAsyncOperation GetPropertyBreakdownEvaluation(SimulationEntityGUID simulationEntityGuid, string propertyName, BreakdownOptions options)
        {
            var asyncOperation = this.GetOrCreatePropertyBreakdownAsyncOperation();
            asyncOperation.Start(simulationEntityGuid, propertyName, options);
            return asyncOperation;
        }

        /// <summary>
        /// Sub-property form; it draws from the same pool as the overload above, so either Start
        /// overload may run on an instance the other one used before.
        /// </summary>
        public PropertyBreakdownAsyncOperation GetPropertyBreakdownEvaluation(SimulationEntityGUID simulationEntityGuid, string propertyName, string subPropertyName, BreakdownOptions options)
        {
            PropertyBreakdownAsyncOperation asyncOperation = this.GetOrCreatePropertyBreakdownAsyncOperation();
            asyncOperation.Start(simulationEntityGuid, propertyName, subPropertyName, options);
            return asyncOperation;
        }

        /// <summary>
        /// The breakdown of a sub-property, with no breakdown option.
        /// </summary>
        public PropertyBreakdownAsyncOperation GetPropertyBreakdownEvaluation(SimulationEntityGUID simulationEntityGuid, string propertyName, string subPropertyName)
        {
            // Routes through the four-argument overload, so this path shares its pool and its
            // Start call.
            return this.GetPropertyBreakdownEvaluation(simulationEntityGuid, propertyName, subPropertyName, BreakdownOptions.None);
        }

        /// <summary>
        /// Breakdown of a district's fortification, needing both the owning settlement guid and the
        /// district guid.
        /// </summary>
        public DistrictFortificationBreakdownAsyncOperation GetDistrictFortificationBreakdownEvaluation(SimulationEntityGUID settlementGuid, SimulationEntityGUID districtGuid)
        {
            var asyncOperation = this.GetOrCreateDistrictFortificationBreakdownAsyncOperation();
            asyncOperation.Start(settlementGuid, districtGuid);
            return asyncOperation;
        }

        /// <summary>
        /// Breakdown of one resource type between two empires; both indices reach Start in the
        /// order received, so the first is always empireIndex.
        /// </summary>
        public ResourceAccessBreakdownAsyncOperation GetResourceAccessBreakdown(int empireIndex, ResourceType resourceType, int otherEmpireIndex)
        {
            ResourceAccessBreakdownAsyncOperation asyncOperation = this.GetOrCreateResourceAccessBreakdownAsyncOperation();
            asyncOperation.Start(empireIndex, resourceType, otherEmpireIndex);
            return asyncOperation;
        }

        /// <summary>
        /// Breakdown of resources forwarded for a single merchant empire index.
        /// </summary>
        public ForwardedResourcesBreakdownAsyncOperation GetForwardedResourcesBreakdown(int merchantEmpireIndex)
        {
            ForwardedResourcesBreakdownAsyncOperation asyncOperation = this.GetOrCreateForwardedResourcesBreakdownAsyncOperation();
            asyncOperation.Start(merchantEmpireIndex);
            return asyncOperation;
        }

        /// <summary>
        /// Evaluates an array of simulation event effects with no empire index given to Start.
        /// </summary>
        public SimulationEventEffectsAsyncOperation GetSimulationEventEffectsEvaluation(SimulationEventEffect[] simulationEventEffects)
        {
            var asyncOperation = this.GetOrCreateSimulationEventEffectsAsyncOperation();
            asyncOperation.Start(simulationEventEffects);
            return asyncOperation;
        }

        /// <summary>
        /// Same pool as the overload above; this one also hands an empire index to Start.
        /// </summary>
        public SimulationEventEffectsAsyncOperation GetSimulationEventEffectsEvaluation(SimulationEventEffect[] simulationEventEffects, int empireIndex)
        {
            var asyncOperation = this.GetOrCreateSimulationEventEffectsAsyncOperation();
            asyncOperation.Start(simulationEventEffects, empireIndex);
            return asyncOperation;
        }

        /// <summary>
        /// Effects of an entity's statuses, narrowed to the given categories; the list goes to
        /// Start as received.
        /// </summary>
        public StatusInfosEffectsAsyncOperation GetStatusEffects(SimulationEntityGUID entityGuid, ListOfStruct<StaticString> categories)
        {
            StatusInfosEffectsAsyncOperation asyncOperation = this.GetOrCreateStatusInfosEffectsAsyncOperation();
            asyncOperation.Start(entityGuid, categories);
            return asyncOperation;
        }

        /// <summary>
        /// Previews a status by name for a given duration, without needing an entity.
        /// </summary>
        public StatusInfosEffectsPreviewAsyncOperation GetStatusEffectsPreview(StaticString statusName, int duration)
        {
            StatusInfosEffectsPreviewAsyncOperation asyncOperation = GetOrCreateStatusInfosEffectsPreviewAsyncOperation();
            asyncOperation.Start(statusName, duration);
            return asyncOperation;
        }

        /// <summary>
        /// Effects that unlocking an empire bonus would bring, looked up by descriptor name.
        /// </summary>
        public UnlockEmpireBonusEffectAsyncOperation GetUnlockEmpireBonusEffects(StaticString descriptorName)
        {
            var asyncOperation = GetOrCreateUnlockEmpireBonusEffectAsyncOperation();
            asyncOperation.Start(descriptorName);
            return asyncOperation;
        }


        /// <summary>
        /// Effects of a diplomatic ability for one agreement category at one level.
        /// </summary>
        public DiplomaticAbilityEffectAsyncOperation GetDiplomaticAbilityEffects(AgreementCategory category, int level)
        {
            var asyncOperation = GetOrCreateDiplomaticAbilityEffectAsyncOperation();
            asyncOperation.Start(category, level);
            return asyncOperation;
        }

        /// <summary>
        /// Morale details between two empires, with this caller's empire index first and the other
        /// empire second.
        /// </summary>
        public DiplomaticMoraleDetailsAsyncOperation GetDiplomaticMoraleDetailsAsyncOperation(int myEmpireIndex, int otherEmpireIndex)
        {
            var asyncOperation = this.GetOrCreateDiplomaticMoraleDetailsAsyncOperation();
            asyncOperation.Start(myEmpireIndex, otherEmpireIndex);
            return asyncOperation;
        }

        /// <summary>
        /// Evaluation of a single cost modifier definition.
        /// </summary>
        public CostModifierAsyncOperation GetCostModifierAsyncOperation(CostModifierDefinition costModifierDefinition)
        {
            var asyncOperation = GetOrCreateCostModifierAsyncOperation();
            asyncOperation.Start(costModifierDefinition);
            return asyncOperation;
        }

        /// <summary>
        /// Resource prerequisites of a constructible as they apply to one empire.
        /// </summary>
        public ConstructibleResourcePrerequisiteAsyncOperation GetConstructibleResourcePrerequisiteAsyncOperation(
            ConstructibleDefinition constructibleDefinition, int empireIndex)
        {
            var asyncOperation = GetOrCreateConstructibleResourcePrerequisiteAsyncOperation();
            asyncOperation.Start(constructibleDefinition, empireIndex);
            return asyncOperation;
        }

        /// <summary>
        /// District prerequisites of a constructible, named by definitionName, within one
        /// settlement.
        /// </summary>
        public ConstructibleDistrictPrerequisitesAsyncOperation GetConstructibleDistrictPrerequisitesAsyncOperation(
            SimulationEntityGUID settlementGUID, StaticString definitionName)
        {
            var asyncOperation = GetOrCreateConstructibleDistrictPrerequisitesAsyncOperation();
            asyncOperation.Start(settlementGUID, definitionName);
            return asyncOperation;
        }

        /// <summary>
        /// Details of a single religion by index.
        /// </summary>
        public ReligionDetailsAsyncOperation GetReligionDetailsAsyncOperation(int religionIndex)
        {
            var asyncOperation = GetOrCreateReligionDetailsAsyncOperation();
            asyncOperation.Start(religionIndex);
            return asyncOperation;
        }

        /// <summary>
        /// Faith breakdown of one religion within one territory.
        /// </summary>
        public FaithBreakdownAsyncOperation GetFaithBreakdownAsyncOperation(int religionIndex, int territoryIndex)
        {
            var asyncOperation = GetOrCreateFaithBreakdownAsyncOperation();
            asyncOperation.Start(religionIndex, territoryIndex);
            return asyncOperation;
        }

        /// <summary>
        /// Influence breakdown of a culture within one territory.
        /// </summary>
        public InfluenceBreakdownAsyncOperation GetInfluenceBreakdownAsyncOperation(int cultureIndex, int territoryIndex)
        {
            var asyncOperation = GetOrCreateInfluenceBreakdownAsyncOperation();
            asyncOperation.Start(cultureIndex, territoryIndex);
            return asyncOperation;
        }

        /// <summary>
        /// Influence breakdown of a culture within one settlement; same pool as the territory
        /// overload, different Start overload.
        /// </summary>
        public InfluenceBreakdownAsyncOperation GetInfluenceBreakdownAsyncOperation(int cultureIndex,
            SimulationEntityGUID settlementGuid)
        {
            var asyncOperation = GetOrCreateInfluenceBreakdownAsyncOperation();
            asyncOperation.Start(cultureIndex, settlementGuid);
            return asyncOperation;
        }

        /// <summary>
        /// Influence breakdown of a culture with only the culture index given to Start.
        /// </summary>
        public InfluenceBreakdownAsyncOperation GetInfluenceBreakdownAsyncOperation(int cultureIndex)
        {
            var asyncOperation = GetOrCreateInfluenceBreakdownAsyncOperation();
            asyncOperation.Start(cultureIndex);
            return asyncOperation;
        }

        /// <summary>
        /// Veterancy effects of an existing unit entity.
        /// </summary>
        public VeterancyEffectsAsyncOperation GetVeterancyEffectsAsyncOperation(SimulationEntityGUID unitGuid)
        {
            VeterancyEffectsAsyncOperation asyncOperation = this.GetOrCreateVeterancyEffectsAsyncOperation();
            asyncOperation.Start(unitGuid);
            return asyncOperation;
        }

        /// <summary>
        /// Relation evaluation between a minor faction and a patron, both given by index.
        /// </summary>
        public MinorFactionRelationEvaluationAsyncOperation GetMinorFactionRelationEvaluationAsyncOperation(int minorFactionIndex, int patronIndex)
        {
            var asyncOperation = GetOrCreateMinorFactionRelationEvaluationAsyncOperation();
            asyncOperation.Start(minorFactionIndex, patronIndex);
            return asyncOperation;
        }

        /// <summary>
        /// Ideology effects that one narrative event choice would have for a major empire.
        /// </summary>
        public NarrativeEventChoiceIdeologyEffectsAsyncOperation GetNarrativeEventChoiceIdeologyEffectsAsyncOperation(
            int majorEmpireIndex,
            NarrativeEventChoice narrativeEventChoice)
        {
            var asyncOperation = GetOrCreateNarrativeEventChoiceIdeologyEffectsAsyncOperation();
            asyncOperation.Start(majorEmpireIndex, narrativeEventChoice);
            return asyncOperation;
        }

        /// <summary>
        /// Tooltip data for a single request object.
        /// </summary>
        public RequestTooltipAsyncOperation GetRequestTooltipAsyncOperation(Request request)
        {
            var asyncOperation = GetOrCreateRequestTooltipAsyncOperation();
            asyncOperation.Start(request);
            return asyncOperation;
        }
        #region Helper Methods
        /// <summary>
        /// Each helper below follows the same rule: reuse the most recently dismissed instance
        /// before allocating, since Stack.Pop is last in, first out.
        /// </summary>
        private UnitPropertiesAsyncOperation GetOrCreateUnitPropertiesAsyncOperation()
        {
            // Stack<T> has no locking of its own and none is taken here, so Get calls and
            // dismissals must happen on one thread at a time.
            if (this.freeUnitPropertiesAsyncOperations.Count > 0)
            {
                return this.freeUnitPropertiesAsyncOperations.Pop();
            }

            // The method group converts to a delegate bound to this manager, so every operation
            // built here keeps a reference back to the manager and returns to this stack when that
            // delegate runs.
            return new UnitPropertiesAsyncOperation(this.UnitPropertiesAsyncOperation_Dismissed);
        }

        private ConstructibleEffectAsyncOperation GetOrCreateConstructibleEffectAsyncOperation()
        {
            if (this.freeConstructibleEffectAsyncOperations.Count > 0)
            {
                return this.freeConstructibleEffectAsyncOperations.Pop();
            }

            // The handler must match the pool type; passing a different handler would send
            // dismissed operations to another stack.
            return new ConstructibleEffectAsyncOperation(this.ConstructibleEffectAsyncOperation_Dismissed);
        }

        private SimulationEventEffectsAsyncOperation GetOrCreateSimulationEventEffectsAsyncOperation()
        {
            if (this.freeSimulationEventEffectAsyncOperations.Count > 0)
            {
                return this.freeSimulationEventEffectAsyncOperations.Pop();
            }

            // The handler name uses Effect in the singular, but it targets the same stack this
            // helper pops from.
            return new SimulationEventEffectsAsyncOperation(this.SimulationEventEffectAsyncOperation_Dismissed);
        }

        private StatusInfosEffectsAsyncOperation GetOrCreateStatusInfosEffectsAsyncOperation()
        {
            if (this.freeStatusInfosEffectsAsyncOperations.Count > 0)
            {
                return this.freeStatusInfosEffectsAsyncOperations.Pop();
            }

            // Instances built here carry StatusInfosEffectsAsyncOperation_Dismissed, which refills
            // freeStatusInfosEffectsAsyncOperations.
            return new StatusInfosEffectsAsyncOperation(StatusInfosEffectsAsyncOperation_Dismissed);
        }

        private StatusInfosEffectsPreviewAsyncOperation GetOrCreateStatusInfosEffectsPreviewAsyncOperation()
        {
            if (this.freeStatusInfosEffectsPreviewAsyncOperations.Count > 0)
            {
                return this.freeStatusInfosEffectsPreviewAsyncOperations.Pop();
            }

            return new StatusInfosEffectsPreviewAsyncOperation(StatusInfosEffectsPreviewAsyncOperation_Dismissed);
        }

        private UnlockEmpireBonusEffectAsyncOperation GetOrCreateUnlockEmpireBonusEffectAsyncOperation()
        {
            if (this.freeUnlockEmpireBonusEffectAsyncOperations.Count > 0)
            {
                return this.freeUnlockEmpireBonusEffectAsyncOperations.Pop();
            }

            return new UnlockEmpireBonusEffectAsyncOperation(UnlockEmpireBonusEffectAsyncOperation_Dismissed);
        }

        /// <summary>
        /// Pops from freeDiplomaticEmpireBonusEffeectAsyncOperations, the pool that
        /// DiplomacyAbilityEffectAsyncOperation_Dismissed fills.
        /// </summary>
        private DiplomaticAbilityEffectAsyncOperation GetOrCreateDiplomaticAbilityEffectAsyncOperation()
        {
            if (this.freeDiplomaticEmpireBonusEffeectAsyncOperations.Count > 0)
            {
                return this.freeDiplomaticEmpireBonusEffeectAsyncOperations.Pop();
            }

            // The handler given here is DiplomacyAbilityEffectAsyncOperation_Dismissed, whose name
            // differs from the operation type but which pushes to the stack popped above.
            return new DiplomaticAbilityEffectAsyncOperation(DiplomacyAbilityEffectAsyncOperation_Dismissed);
        }

        private WorldPositionAsyncOperation GetOrCreateWorldPositionAsyncOperation()
        {
            if (this.freeWorldPositionAsyncOperations.Count > 0)
            {
                return this.freeWorldPositionAsyncOperations.Pop();
            }

            return new WorldPositionAsyncOperation(this.WorldPositionAsyncOperation_Dismissed);
        }

        private BattleWorldPositionAsyncOperation GetOrCreateBattleWorldPositionAsyncOperation()
        {
            if (this.freeBattleWorldPositionAsyncOperations.Count > 0)
            {
                return this.freeBattleWorldPositionAsyncOperations.Pop();
            }

            // Kept separate from the world position helper so a battle evaluation never receives a
            // WorldPositionAsyncOperation instance.
            return new BattleWorldPositionAsyncOperation(this.BattleWorldPositionAsyncOperation_Dismissed);
        }

        private PropertyBreakdownAsyncOperation GetOrCreatePropertyBreakdownAsyncOperation()
        {
            if (this.freePropertyBreakdownAsyncOperations.Count > 0)
            {
                return this.freePropertyBreakdownAsyncOperations.Pop();
            }

            // Every property breakdown instance, whichever overload later starts it, is bound to
            // PropertyBreakdownAsyncOperation_Dismissed.
            return new PropertyBreakdownAsyncOperation(this.PropertyBreakdownAsyncOperation_Dismissed);
        }

        private DistrictPlacementBreakdownAsyncOperation GetOrCreateDistrictPlacementBreakdownAsyncOperation()
        {
            if (this.freeDistrictPlacementBreakdownAsyncOperations.Count > 0)
            {
                return this.freeDistrictPlacementBreakdownAsyncOperations.Pop();
            }

            return new DistrictPlacementBreakdownAsyncOperation(this.DistrictPlacementBreakdownAsyncOperation_Dismissed);
        }

        private DistrictFortificationBreakdownAsyncOperation GetOrCreateDistrictFortificationBreakdownAsyncOperation()
        {
            if (this.freeDistrictFortificationBreakdownAsyncOperations.Count > 0)
            {
                return this.freeDistrictFortificationBreakdownAsyncOperations.Pop();
            }

            return new DistrictFortificationBreakdownAsyncOperation(this.DistrictFortificationBreakdownAsyncOperation_Dismissed);
        }

        private ResourceAccessBreakdownAsyncOperation GetOrCreateResourceAccessBreakdownAsyncOperation()
        {
            if (this.freeResourceAccessBreakdownAsyncOperations.Count > 0)
            {
                return this.freeResourceAccessBreakdownAsyncOperations.Pop();
            }

            // A new instance is bound to ResourceAccessBreakdownAsyncOperation_Dismissed, which
            // returns it to freeResourceAccessBreakdownAsyncOperations.
            return new ResourceAccessBreakdownAsyncOperation(this.ResourceAccessBreakdownAsyncOperation_Dismissed);
        }

        private ForwardedResourcesBreakdownAsyncOperation GetOrCreateForwardedResourcesBreakdownAsyncOperation()
        {
            if (this.freeForwardedResourcesBreakdownAsyncOperation.Count > 0)
            {
                return this.freeForwardedResourcesBreakdownAsyncOperation.Pop();
            }

            return new ForwardedResourcesBreakdownAsyncOperation(this.ForwardedResourcesBreakdownAsyncOperation_Dismissed);
        }

        private DiplomaticMoraleDetailsAsyncOperation GetOrCreateDiplomaticMoraleDetailsAsyncOperation()
        {
            if (this.freeDiplomaticMoraleDetailsAsyncOperations.Count > 0)
            {
                return this.freeDiplomaticMoraleDetailsAsyncOperations.Pop();
            }

            return new DiplomaticMoraleDetailsAsyncOperation(this.DiplomaticMoraleDetailsAsyncOperation_Dismissed);
        }

        private CostModifierAsyncOperation GetOrCreateCostModifierAsyncOperation()
        {
            if (this.freeCostModifierAsyncOperation.Count > 0)
            {
                return this.freeCostModifierAsyncOperation.Pop();
            }

            // The handler here is CostModifierEvaluationAsyncOperation_Dismissed, and it pushes to
            // freeCostModifierAsyncOperation.
            return new CostModifierAsyncOperation(this.CostModifierEvaluationAsyncOperation_Dismissed);
        }

        private ConstructibleResourcePrerequisiteAsyncOperation GetOrCreateConstructibleResourcePrerequisiteAsyncOperation()
        {
            if (this.freeConstructibleResourcePrerequisiteAsyncOperation.Count > 0)
            {
                return this.freeConstructibleResourcePrerequisiteAsyncOperation.Pop();
            }

            return new ConstructibleResourcePrerequisiteAsyncOperation(this.ConstructibleResourcePrerequisiteAsyncOperation_Dismissed);
        }

        private ConstructibleDistrictPrerequisitesAsyncOperation GetOrCreateConstructibleDistrictPrerequisitesAsyncOperation()
        {
            if (this.freeConstructibleDistrictPrerequisitesAsyncOperation.Count > 0)
            {
                return this.freeConstructibleDistrictPrerequisitesAsyncOperation.Pop();
            }

            return new ConstructibleDistrictPrerequisitesAsyncOperation(this.ConstructibleDistrictPrerequisitesAsyncOperation_Dismissed);
        }

        private ReligionDetailsAsyncOperation GetOrCreateReligionDetailsAsyncOperation()
        {
            if (this.freeReligionDetailsAsyncOperation.Count > 0)
            {
                return this.freeReligionDetailsAsyncOperation.Pop();
            }

            return new ReligionDetailsAsyncOperation(this.ReligionDetailsAsyncOperation_Dismissed);
        }

        private FaithBreakdownAsyncOperation GetOrCreateFaithBreakdownAsyncOperation()
        {
            if (this.freeFaithBreakdownAsyncOperation.Count > 0)
            {
                return this.freeFaithBreakdownAsyncOperation.Pop();
            }

            return new FaithBreakdownAsyncOperation(this.FaithBreakdownAsyncOperation_Dismissed);
        }

        private InfluenceBreakdownAsyncOperation GetOrCreateInfluenceBreakdownAsyncOperation()
        {
            if (this.freeInfluenceBreakdownAsyncOperation.Count > 0)
            {
                return this.freeInfluenceBreakdownAsyncOperation.Pop();
            }

            // Shared by all three influence overloads; a recycled instance may have been started
            // with a territory, a settlement or only a culture index before.
            return new InfluenceBreakdownAsyncOperation(this.InfluenceBreakdownAsyncOperation_Dismissed);
        }

        private VeterancyEffectsAsyncOperation GetOrCreateVeterancyEffectsAsyncOperation()
        {
            if (this.freeVeterancyEffectsAsyncOperations.Count > 0)
            {
                return this.freeVeterancyEffectsAsyncOperations.Pop();
            }

            return new VeterancyEffectsAsyncOperation(this.VeterancyEffectsAsyncOperation_Dismissed);
        }

        private MinorFactionRelationEvaluationAsyncOperation GetOrCreateMinorFactionRelationEvaluationAsyncOperation()
        {

            // Same logic as the other helpers, written without the this qualifier.
            if (freeMinorFactionRelationEvaluationAsyncOperations.Count > 0)
            {
                return freeMinorFactionRelationEvaluationAsyncOperations.Pop();
            }

            return new MinorFactionRelationEvaluationAsyncOperation(MinorFactionRelationEvaluationAsyncOperation_Dismissed);
        }

        private NarrativeEventChoiceIdeologyEffectsAsyncOperation GetOrCreateNarrativeEventChoiceIdeologyEffectsAsyncOperation()
        {
            if (this.freeNarrativeEventChoiceIdeologyEffectsAsyncOperation.Count > 0)
            {
                return this.freeNarrativeEventChoiceIdeologyEffectsAsyncOperation.Pop();
            }

            return new NarrativeEventChoiceIdeologyEffectsAsyncOperation(this.NarrativeEventChoiceIdeologyEffectsAsyncOperation_Dismissed);
        }

        private RequestTooltipAsyncOperation GetOrCreateRequestTooltipAsyncOperation()
        {
            if (freeRequestTooltipAsyncOperation.Count > 0)
            {
                return freeRequestTooltipAsyncOperation.Pop();
            }

            // Bound to RequestTooltipAsyncOperation_Dismissed, which returns the instance to
            // freeRequestTooltipAsyncOperation.
            return new RequestTooltipAsyncOperation(this.RequestTooltipAsyncOperation_Dismissed);
        }

        #endregion

        /// <summary>
        /// Each handler receives its operation as the base RequestAsyncOperation; the as cast
        /// yields null for any other type, and that null would be pushed, popped later and have
        /// Start called on it, so only operations of the matching type may arrive here.
        /// </summary>
        private void UnitPropertiesAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            // Nothing stops the same instance from being pushed twice; if one operation were
            // dismissed twice, two later requests would pop and share that one object.
            this.freeUnitPropertiesAsyncOperations.Push(requestAsyncOperation as UnitPropertiesAsyncOperation);
        }

        private void ConstructibleEffectAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            // Once pushed, the instance can be popped and restarted by the next
            // GetConstructibleEffects call, so a holder still reading it afterwards would see the
            // new request's state.
            this.freeConstructibleEffectAsyncOperations.Push(requestAsyncOperation as ConstructibleEffectAsyncOperation);
        }

        private void SimulationEventEffectAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeSimulationEventEffectAsyncOperations.Push(requestAsyncOperation as SimulationEventEffectsAsyncOperation);
        }

        private void StatusInfosEffectsAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeStatusInfosEffectsAsyncOperations.Push(requestAsyncOperation as StatusInfosEffectsAsyncOperation);
        }

        private void StatusInfosEffectsPreviewAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {

            // Returns a preview operation to its own stack, separate from the one used for status
            // effects of an entity.
            this.freeStatusInfosEffectsPreviewAsyncOperations.Push(requestAsyncOperation as StatusInfosEffectsPreviewAsyncOperation);
        }

        private void UnlockEmpireBonusEffectAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeUnlockEmpireBonusEffectAsyncOperations.Push(requestAsyncOperation as UnlockEmpireBonusEffectAsyncOperation);
        }


        private void DiplomacyAbilityEffectAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            // Pushes onto freeDiplomaticEmpireBonusEffeectAsyncOperations, the stack
            // GetOrCreateDiplomaticAbilityEffectAsyncOperation pops from.
            this.freeDiplomaticEmpireBonusEffeectAsyncOperations.Push(requestAsyncOperation as DiplomaticAbilityEffectAsyncOperation);
        }

        private void WorldPositionAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeWorldPositionAsyncOperations.Push(requestAsyncOperation as WorldPositionAsyncOperation);
        }

        private void BattleWorldPositionAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            // Battle position operations go back only to the battle stack, never to the world
            // position one.
            this.freeBattleWorldPositionAsyncOperations.Push(requestAsyncOperation as BattleWorldPositionAsyncOperation);
        }

        private void PropertyBreakdownAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            // Refills the pool shared by all property breakdown overloads.
            this.freePropertyBreakdownAsyncOperations.Push(requestAsyncOperation as PropertyBreakdownAsyncOperation);
        }

        private void DistrictPlacementBreakdownAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeDistrictPlacementBreakdownAsyncOperations.Push(requestAsyncOperation as DistrictPlacementBreakdownAsyncOperation);
        }

        private void DistrictFortificationBreakdownAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeDistrictFortificationBreakdownAsyncOperations.Push(requestAsyncOperation as DistrictFortificationBreakdownAsyncOperation);
        }

        private void ResourceAccessBreakdownAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            // Returns a resource access breakdown operation for reuse by the next
            // GetResourceAccessBreakdown call.
            this.freeResourceAccessBreakdownAsyncOperations.Push(requestAsyncOperation as ResourceAccessBreakdownAsyncOperation);
        }

        private void ForwardedResourcesBreakdownAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeForwardedResourcesBreakdownAsyncOperation.Push(requestAsyncOperation as ForwardedResourcesBreakdownAsyncOperation);
        }
        private void DiplomaticMoraleDetailsAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeDiplomaticMoraleDetailsAsyncOperations.Push(requestAsyncOperation as DiplomaticMoraleDetailsAsyncOperation);
        }

        private void CostModifierEvaluationAsyncOperation_Dismissed(RequestAsyncOperation baseAsyncOperation)
        {
            // This group of handlers names the parameter baseAsyncOperation, but the behavior is
            // the same cast and push.
            this.freeCostModifierAsyncOperation.Push(baseAsyncOperation as CostModifierAsyncOperation);
        }

        private void ConstructibleResourcePrerequisiteAsyncOperation_Dismissed(RequestAsyncOperation baseAsyncOperation)
        {
            this.freeConstructibleResourcePrerequisiteAsyncOperation.Push(baseAsyncOperation as ConstructibleResourcePrerequisiteAsyncOperation);
        }

        private void ReligionDetailsAsyncOperation_Dismissed(RequestAsyncOperation baseAsyncOperation)
        {
            this.freeReligionDetailsAsyncOperation.Push(baseAsyncOperation as ReligionDetailsAsyncOperation);
        }

        private void FaithBreakdownAsyncOperation_Dismissed(RequestAsyncOperation baseAsyncOperation)
        {
            this.freeFaithBreakdownAsyncOperation.Push(baseAsyncOperation as FaithBreakdownAsyncOperation);
        }

        private void InfluenceBreakdownAsyncOperation_Dismissed(RequestAsyncOperation baseAsyncOperation)
        {
            // Refills the one pool used by all three influence breakdown overloads.
            this.freeInfluenceBreakdownAsyncOperation.Push(baseAsyncOperation as InfluenceBreakdownAsyncOperation);
        }

        private void VeterancyEffectsAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeVeterancyEffectsAsyncOperations.Push(requestAsyncOperation as VeterancyEffectsAsyncOperation);
        }

        private void MinorFactionRelationEvaluationAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            // Returns the operation to the pool used by
            // GetMinorFactionRelationEvaluationAsyncOperation.
            this.freeMinorFactionRelationEvaluationAsyncOperations.Push(requestAsyncOperation as MinorFactionRelationEvaluationAsyncOperation);
        }

        private void NarrativeEventChoiceIdeologyEffectsAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            this.freeNarrativeEventChoiceIdeologyEffectsAsyncOperation.Push(requestAsyncOperation as NarrativeEventChoiceIdeologyEffectsAsyncOperation);
        }

        private void RequestTooltipAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            // Returns the tooltip operation to freeRequestTooltipAsyncOperation for the next
            // GetRequestTooltipAsyncOperation call.
            this.freeRequestTooltipAsyncOperation.Push(requestAsyncOperation as RequestTooltipAsyncOperation);
        }

        private void ConstructibleDistrictPrerequisitesAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
        {
            // Returns the operation to the pool used by
            // GetConstructibleDistrictPrerequisitesAsyncOperation.
            this.freeConstructibleDistrictPrerequisitesAsyncOperation.Push(requestAsyncOperation as ConstructibleDistrictPrerequisitesAsyncOperation);
        }

        /// <summary>
        /// Explicit interface implementation, so it is reachable only through an
        /// IEffectMapperControlService reference, not through an EffectMapperManager variable.
        /// </summary>
        void IEffectMapperControlService.AfterDatabaseLoaded()
        {
            // Looks up the single configuration named by ConfigurationName in the
            // EffectMapperConfiguration database, so that database must already be loaded when
            // this runs.
            EffectMapperConfiguration effectMapperConfiguration = Databases.GetDatabase<EffectMapperConfiguration>().GetValue(EffectMapperManager.ConfigurationName);
            // The three translators are loaded in turn from the same configuration object, each
            // through its own static entry point.
            EffectTranslator.Load(effectMapperConfiguration);
            CostModifierTranslator.LoadConfiguration(effectMapperConfiguration);
            DistrictTranslator.LoadConfiguration(effectMapperConfiguration);
        }

        /// <summary>
        /// Name of the one configuration entry that AfterDatabaseLoaded reads; being static
        /// readonly, it is set when the type is initialized, before any instance method can use it.
        /// </summary>
        static readonly StaticString ConfigurationName = new StaticString("EffectMapperConfiguration_Default");

        /// <summary>
        /// Coroutine that binds services: the base binding is yielded first, and the two
        /// registrations below run only when the enumerator is resumed after it.
        /// </summary>
        protected override IEnumerator DoBindServices()
        {
            // Yields the base class binding as a nested enumerator before this manager adds its
            // own services.
            yield return base.DoBindServices();
            // Registers this same instance under both interfaces, so callers of either one share
            // the same pools and configuration.
            Services.AddService<IEffectMapperService>(this);
            Services.AddService<IEffectMapperControlService>(this);
        }

    }
}
