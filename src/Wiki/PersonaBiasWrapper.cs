/*
 * Files persona bias definitions under PersonaBias. It records the bias family's title and
 * description, looked up through UI mappers by the family's element name, plus the archetype
 * prerequisite's category and inversion flag.
 */
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki;

public class PersonaBiasWrapper : UserElementWrapper<PersonaBiasDefinition>
{
	public override string[] MediaKeys { get; set; }

	public override void SetContract(PersonaBiasDefinition personaBias)
	{
		base.SetContract(personaBias);
		ParentTitle = "PersonaBias";
		// The boolean result is not checked, so the family fields receive whatever the out values
		// hold when no mapper matches.
		UIMappersHelper.TryGetDescriptionAndTitle(personaBias.BiasFamily.ElementName, out var outTitle, out var outLocalizedDescription);
		base.Characteristics.Add("Family_Name", outTitle);
		base.Characteristics.Add("Family_Description", outLocalizedDescription);
		base.Characteristics.Add("Archetype_Category", personaBias.ArchetypePrerequisite.ArchetypeCategory.ToString());
		base.Characteristics.Add("Archetype_Value", personaBias.ArchetypePrerequisite.ArchetypeCategory.ToString());
		base.Characteristics.Add("Archetype_Inversion", personaBias.ArchetypePrerequisite.IsInverted.ToString());
	}
}
