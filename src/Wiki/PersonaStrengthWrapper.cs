/*
 * Files persona strength definitions under PersonaStrengths. It records the strength family's
 * title and localized description, looked up through UI mappers by the family's element name; the
 * lookup's boolean result is not checked.
 */
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki;

public class PersonaStrengthWrapper : UserElementWrapper<PersonaStrengthDefinition>
{
	public override string[] MediaKeys { get; set; }

	public override void SetContract(PersonaStrengthDefinition personaStrength)
	{
		base.SetContract(personaStrength);
		ParentTitle = "PersonaStrengths";
		UIMappersHelper.TryGetDescriptionAndTitle(personaStrength.StrengthFamily.ElementName, out var outTitle, out var outLocalizedDescription);
		base.Characteristics.Add("Family_Name", outTitle);
		base.Characteristics.Add("Family_Description", outLocalizedDescription);
	}
}
