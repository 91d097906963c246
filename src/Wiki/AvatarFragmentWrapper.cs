/*
 * Turns an avatar fragment definition into wiki characteristics: gender prerequisite, fragment
 * slot, default flag, body prerequisite and the factions whose costume affinity the fragment
 * requires. Affinity references are resolved through a static map from costume-affinity element
 * name to faction title. That map is built lazily from the faction database on the first
 * SetContract call and is then shared by every instance.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki;

public class AvatarFragmentWrapper : UserElementWrapper<AvatarFragmentDefinition>
{
	public override string[] MediaKeys { get; set; }

	private static Dictionary<string, string> costumeAffinityToFactionDictionnary { get; set; }

	public override void SetContract(AvatarFragmentDefinition avatarFragment)
	{
		base.SetContract(avatarFragment);
		if (costumeAffinityToFactionDictionnary == null)
		{
			InitializeCostumeAffinity();
		}
		ParentTitle = "AvatarFragments";
		// Reported as "None" whenever the fragment does not use a gender prerequisite, whatever
		// GenderPrerequisite holds.
		string value = "None";
		if (avatarFragment.UseGenderPrerequisite)
		{
			value = avatarFragment.GenderPrerequisite.ToString();
		}
		base.Characteristics.Add("GenderPrerequisite", value);
		base.Characteristics.Add("FragmentSlot", avatarFragment.AvatarFragmentSlot.ToString());
		base.Characteristics.Add("IsDefault", avatarFragment.DefaultFragment.ToString());
		List<string> list = new List<string>();
		for (int i = 0; i < avatarFragment.AffinityPrerequisiteReferences.Length; i++)
		{
			DatatableElementReference datatableElementReference = avatarFragment.AffinityPrerequisiteReferences[i];
			// Affinities that no faction points at are dropped silently, so the list can be
			// shorter than the reference array.
			if (costumeAffinityToFactionDictionnary.TryGetValue(datatableElementReference.ElementName.ToString(), out var factionTitle))
			{
				list.Add(factionTitle);
			}
		}
		base.Characteristics.Add("CostumeAffinities", ListToString(list));
		base.Characteristics.Add("BodyPrerequisite", avatarFragment.BodyPrerequisite.ElementName.ToString());
	}

	private void InitializeCostumeAffinity()
	{
		costumeAffinityToFactionDictionnary = new Dictionary<string, string>();
		foreach (FactionDefinition item in Databases.GetDatabase<FactionDefinition>())
		{
			// Keyed by each faction's costume affinity name, so if two factions share one
			// affinity, the later faction in database order overwrites the earlier.
			costumeAffinityToFactionDictionnary[item.AvatarCostumeVisualAffinity.ElementName.ToString()] = TitleHelper.GetTitle(item);
		}
	}
}
