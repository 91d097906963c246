/*
 * Flattens an artificial wonder definition into string characteristics for the wiki. Obsolete or
 * hidden wonders are marked invalid and get no further data. Others receive the parent title, raw
 * and translated simulation event effects, and archetype names and weights.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki
{
	public class ArtificialWonderWrapper : EmpireWideConstructionWrapper<ArtificialWonderDefinition>
	{
		private static string[] mediaKeys = new string[3] { "Small", "Tooltip", "ArtificialWonderCard" };

		public override string[] MediaKeys => mediaKeys;

		public override void SetContract(ArtificialWonderDefinition wonder)
		{
			base.SetContract(wonder);
			// Validity is set before the checks, so a wonder that passes them ends valid and not
			// ignored.
			base.IsValid = true;
			base.Ignore = false;
			if (wonder.IsObsolete || wonder.Hidden)
			{
				base.IsValid = false;
				return;
			}
			ParentTitle = "ArtificialWonders";
			base.Characteristics.Add("SimulationEventEffects", ListToString(wonder.SimulationEventEffects));
			string[] values = SimulationEventEffectHelper.Translate(wonder.SimulationEventEffects);
			base.Characteristics.Add("Effects_Wonder", ListToString(values));
			List<string> archetypeWeights = new List<string>();
			List<string> archetypeValues = new List<string>();
			// Names and weights are appended together, so entry i of Archetypes_Values pairs with
			// entry i of Archetypes_Weights.
			foreach (ArtificialWonderDefinition.ArchetypeWeight archetype in wonder.Archetypes)
			{
				archetypeValues.Add(archetype.Archetype.ToString());
				archetypeWeights.Add(archetype.Weight.ToString());
			}
			base.Characteristics.Add("Archetypes_Values", ListToString(archetypeValues));
			base.Characteristics.Add("Archetypes_Weights", ListToString(archetypeWeights));
		}
	}
}
