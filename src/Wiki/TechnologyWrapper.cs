/*
 * Builds wiki characteristics for a technology: tier, era, science cost formula, DLC prerequisite,
 * prerequisite technology titles, translated effects, unlocked items and unlocked settlement
 * starting packages. Effects are translated with the unlock effect types excluded. A single static
 * list shared by all instances collects both unlock lists, so the order of filling, adding and
 * clearing it matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki;

public class TechnologyWrapper : ContractWrapper<TechnologyDefinition>
{
	/// <summary>
	/// Shared by every technology wrapper and exposed through the MediaKeys override.
	/// </summary>
	private static string[] mediaKeys = new string[3] { "TechnologyPopupBackground", "Picto", "TechnologyScreenItemBackground" };

	/// <summary>
	/// Scratch list shared across all instances. GetUnlock fills it by reference, and it is cleared
	/// before being reused for starting packages.
	/// </summary>
	private static List<string> workingUnlockList = new List<string>();

	/// <summary>
	/// These effect types are left out of the Effects translation.
	/// </summary>
	private static List<Type> ignoredEffectTypes = new List<Type>
	{
		typeof(SimulationEventEffect_UnlockConstructible),
		typeof(SimulationEventEffect_UnlockResource),
		typeof(SimulationEventEffect_UnlockSettlementStartingPackage)
	};

	public override string[] MediaKeys => mediaKeys;

	public override void SetContract(TechnologyDefinition technology)
	{
		base.SetContract(technology);
		ParentTitle = "Technologies";
		base.Characteristics.Add("Tier", technology.Tier.ToString());
		base.Characteristics.Add("IsExclusiveToEra", technology.IsExclusiveToEra.ToString());
		base.Characteristics.Add("EraReference", UIMappersHelper.GetEraReferenceName(technology.EraDefinition.name));
		base.Characteristics.Add("EraIndex", technology.EraDefinition.EraIndex.ToString());
		// The cost formula is looked up by the RPN reference's serialized element name.
		base.Characteristics.Add("ScienceCost", RpnHelper.GetRpnFromKey(new StaticString(technology.CostRpnReference.XmlSerializableElementName)));
		base.Characteristics.Add("DLCPrerequisite", technology.DlcPrerequisite.DownloadableContent.ToString());
		// Prerequisite names are converted to technology titles, keeping their listed order.
		List<string> value = technology.TechnologyPrerequisite.TechnologyNames.Select(new Func<StaticString, string>(TitleHelper.GetTitle<TechnologyDefinition>)).ToList();
		base.Characteristics.Add("TechnologyPrerequisite", ListToString(value));
		string[] effects = SimulationEventEffectHelper.Translate(technology.SimulationEventEffects, ignoredEffectTypes);
		base.Characteristics.Add("Effects", ListToString(effects));
		SimulationEventEffectHelper.GetUnlock(technology.SimulationEventEffects, ref workingUnlockList);
		base.Characteristics.Add("Unlocks", ListToString(workingUnlockList));
		// Must come after the Unlocks add; clearing here keeps the earlier unlocks out of the
		// starting-package list.
		workingUnlockList.Clear();
		foreach (SimulationEventEffect simulationEventEffect in technology.SimulationEventEffects)
		{
			if (simulationEventEffect is SimulationEventEffect_UnlockSettlementStartingPackage simulationEventEffect_UnlockSettlementStartingPackage)
			{
				// Each starting package's mapper title is registered as a translation value and
				// then listed.
				UIMappersHelper.TryGetValue(simulationEventEffect_UnlockSettlementStartingPackage.StartingPackageReference.ElementName, out Cyrotor.UI.UIMapper mapper);
				UIMappersHelper.SaveTranslationValue(mapper.Title);
				workingUnlockList.Add(mapper.Title);
			}
		}
		base.Characteristics.Add("Unlocked_StartingPackage", ListToString(workingUnlockList));
	}
}
