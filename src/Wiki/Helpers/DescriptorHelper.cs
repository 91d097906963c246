/*
 * Turns descriptor effects into name/value text for the wiki's characteristic tables. For a
 * district, the property effects of its own descriptors and of each prototype in its chain are
 * summed into a map of stat totals. That map is then copied into the caller's dictionary. For a
 * unit, descriptor evaluations from the unit, its specialty's abilities and its class's abilities
 * are merged into one UnitPropertiesEvaluation. A static list makes sure each descriptor name
 * counts once. That list and the lazily loaded evaluation database are shared static state, so
 * unit evaluations must not overlap.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Simulation;
using Cyrotor.Framework.Simulation.Description;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using UnityEngine;
using Framework = Cyrotor.Framework;

namespace Cyrotor.Mercury.Wiki.Helpers
{
    public static class DescriptorHelper 
    {
        /// <summary>
        /// Loaded on the first unit evaluation. AddDescriptorToPropertyEvaluation and the two
        /// ability overloads read it, so Evaluate(UnitDefinition, ...) has to have run before they
        /// are called directly.
        /// </summary>
        private static IDatabase<DescriptorEvaluation> descriptorEvaluationDatabase;
        /// <summary>
        /// Holds the descriptor names already merged during the current unit evaluation. A
        /// descriptor shared between, say, the unit and one of its class abilities is therefore
        /// added once.
        /// </summary>
        private static List<StaticString> workingAlreadyUsedDescriptor=new List<StaticString>();
        /// <summary>
        /// Stats accumulate in a fresh map on each call, so values from an earlier district never
        /// carry over. A key already present in characteristics makes Dictionary.Add throw.
        /// </summary>
        public static void Evaluate(DistrictDefinition district, Dictionary<string,string> characteristics)
        {
            System.Collections.Generic.Dictionary<string, FixedPoint> stats = new System.Collections.Generic.Dictionary<string, FixedPoint>();
            GetModifiedProperty(district, stats);
            AddStatsToCharacteristics(stats, characteristics);
        }
        public static void Evaluate(UnitDefinition unit, Dictionary<string,string> characteristics)
        {
            // Clearing first makes the duplicate check span exactly this unit's sources: its own
            // descriptors, then its specialty's abilities, then its class's abilities.
            workingAlreadyUsedDescriptor.Clear();
            if (descriptorEvaluationDatabase == null)
                descriptorEvaluationDatabase = Databases.GetDatabase<DescriptorEvaluation>();
            UnitPropertiesEvaluation upe = new UnitPropertiesEvaluation();
            //Retrieve from own
            AddDescriptorToPropertyEvaluation(unit.AllDescriptors, ref upe);
            //Retrieve from abilities
            Evaluate(unit.UnitSpecialty.GetDatatableElement<UnitSpecialty>(), ref upe);
            Evaluate(unit.UnitClass.GetDatatableElement<UnitClass>(), ref upe);
            // Copies indices 0 to 12 of both the property name table and upe.Values. Each key is
            // the first name listed for that property, and each value goes through an int cast
            // before ToString.
            for(int i = 0, count = 13; i < count; i++)
            {
                StaticString propertyString = UnitPropertiesEvaluation.PropertyNamesByProperty[i][0];
                FixedPoint propertyValue = upe.Values[i];
                characteristics.Add(propertyString.ToString(), ((int)propertyValue).ToString());
            }
        }
        
        /// <summary>
        /// A null specialty or a missing ability list adds nothing. Each ability's descriptor
        /// references pass through the shared duplicate check.
        /// </summary>
        public static void Evaluate(UnitSpecialty unitSpecialty, ref UnitPropertiesEvaluation unitEvaluation)
        {
            if (unitSpecialty == null || unitSpecialty.AbilityReferences == null)
                return;
            for(int i = 0, count = unitSpecialty.AbilityReferences.Length; i < count; i++)
                AddDescriptorToPropertyEvaluation(unitSpecialty.AbilityReferences[i].GetDatatableElement<UnitAbility>().DescriptorReferences, ref unitEvaluation);
        }
        public static void Evaluate(UnitClass unitClass, ref UnitPropertiesEvaluation unitEvaluation)
        {
            if (unitClass == null || unitClass.AllAbilityReferences == null)
                return;
            for(int i = 0, count = unitClass.AllAbilityReferences.Length; i < count; i++)
                AddDescriptorToPropertyEvaluation(unitClass.AllAbilityReferences[i].GetDatatableElement<UnitAbility>().DescriptorReferences, ref unitEvaluation);
        }

        public static void AddDescriptorToPropertyEvaluation(DatatableElementReference[] descriptors, ref UnitPropertiesEvaluation unitEvaluation) {
            foreach (DatatableElementReference datatableElementReference in descriptors)
            {
                if (workingAlreadyUsedDescriptor.Contains(datatableElementReference.ElementName))
                    continue;
                // The name is recorded before the database lookup. A descriptor with no evaluation
                // entry is therefore also skipped on any later occurrence.
                workingAlreadyUsedDescriptor.Add(datatableElementReference.ElementName);
                DescriptorEvaluation descriptorEvaluation;
                if (!descriptorEvaluationDatabase.TryGetValue(datatableElementReference.ElementName, out descriptorEvaluation))
                {
                    continue;
                }
                unitEvaluation.Add(descriptorEvaluation);
            }
        }

        /// <summary>
        /// For every descriptor that resolves to a DescriptorEvaluation, this stores each property
        /// effect's cached translation under a key and returns the keys in order. The key is built
        /// from elementName, the descriptor name and the effect's index. Example: elementName "Foo"
        /// and descriptor "Bar" with two evaluations yield "%Foo_Bar_0" and "%Foo_Bar_1".
        /// Descriptors that do not resolve, or that have no evaluations, add no keys.
        /// </summary>
        public static List<string> GetDescriptorEvaluationTranslation(DatatableElementReference[] descriptors, StaticString elementName) {
            List<string> translations = new List<string>();
            for (int i = 0; i < descriptors.Length; i++)
            {
                    var descriptorReference = descriptors[i];
                    var desc = descriptorReference.GetDatatableElement<DescriptorEvaluation>();
                    if (desc?.PropertyEffectEvaluations != null)
                    {
                        for(int j = 0, evaluationCount = desc.PropertyEffectEvaluations.Length; j < evaluationCount; j++)
                        {
                            var per = desc.PropertyEffectEvaluations[j];
                            var translationKey = $"%{elementName}_{descriptorReference.ElementName}_{j}";
                            UIMappersHelper.SaveTranslationValue(translationKey, per.TranslationCache);
                            translations.Add(translationKey);
                        }
                    }
                }
            return translations;
        }
        /// <summary>
        /// Adds the district's own descriptor effects, then recurses into the district named by
        /// Prototype, summing into the same map. The chain stops when Prototype is empty or the
        /// lookup does not give an ExtensionDistrictDefinition.
        /// </summary>
        private static void GetModifiedProperty(DistrictDefinition district, Dictionary<string, FixedPoint> stats)
        {
            if (district)
            {
                foreach (DatatableElementReference datatableElementReference in district.OwnDescriptorReferences)
                {
                    Descriptor descriptor = datatableElementReference.GetDatatableElement<Descriptor>();
                    ChangeStats(stats, descriptor);
                }
            }
            if (district.Prototype == string.Empty) return;
            // The prototype is looked up by name in the ConstructibleDefinition database. The "as"
            // cast turns a missing entry (the null default) or a different definition type into
            // null.
            ExtensionDistrictDefinition proto =   Databases.GetDatabase<ConstructibleDefinition>(false).GetValue(new StaticString(district.Prototype), null) as ExtensionDistrictDefinition;
            if (proto) GetModifiedProperty(proto, stats);
        }
        
        private static void ChangeStats(Dictionary<string, FixedPoint> stats, Descriptor descriptor)
        {
            Effect[] effects = descriptor.Effects;
            for (int i = 0; i < effects.Length; i++)
            {
                foreach (PropertyEffect effect in effects[i].PropertyEffects)
                {
                    // Only effects with an empty PropertyLocalName are summed; all others are left
                    // out of the stats.
                    if(effect.PropertyLocalName.Length == 0)
                        ApplyEffectOnStat(stats, effect);
                }
            }
        }

        /// <summary>
        /// Only the first operator and the first constant are read. Example: a missing stat starts
        /// at 0, an Addition effect with constant 3 makes it 3, and a later Substruction effect
        /// with constant 1 makes it 2.
        /// </summary>
        private static void ApplyEffectOnStat(Dictionary<string, FixedPoint> stats, PropertyEffect effect)
        {
            AddIfNotExist(stats, effect.TargetProperty);
            if (effect.RpnOperationStack.Length == 0)
            {
                // With no operator, a lone constant is added. With no constant, the stat stays at
                // 0 but is still listed.
                if (effect.ConstantStack.Length != 0) 
                    stats[effect.TargetProperty] += effect.ConstantStack[0];
                return;
            }

            Operation operation = effect.RpnOperationStack[0];
            switch (operation)
            {
                case Operation.Addition:
                    stats[effect.TargetProperty] += effect.ConstantStack[0];
                    break;
                case Operation.Substruction:
                    stats[effect.TargetProperty] -= effect.ConstantStack[0];
                    break;
                // Any other operator is logged and thrown, which aborts the whole district
                // evaluation.
                default:
                    Debug.Log(effect.RpnOperationStack[0]);
                    throw new ArgumentOutOfRangeException("Operation not treated", $"Operator ${effect.RpnOperationStack[0]} not treated");
            }
        }
        private static void AddIfNotExist(Dictionary<string, FixedPoint> stats, string property)
        {
            if (!stats.ContainsKey(property)) stats.Add(property, 0);
        }

        /// <summary>
        /// Values are written with FixedPoint's own ToString, unlike the unit path, which applies
        /// an int cast first.
        /// </summary>
        private static void AddStatsToCharacteristics(System.Collections.Generic.Dictionary<string, FixedPoint> stats, Dictionary<string, string> characteristics)
        {
            foreach (KeyValuePair<string, FixedPoint> stat in stats)
            {
                characteristics.Add(stat.Key, stat.Value.ToString());
            }
        }
	}
}
