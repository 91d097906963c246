/*
 * Files avatar personality definitions under AvatarPersonality and records the element name of
 * their body prerequisite as the BodyPrerequisite characteristic.
 */
using Cyrotor.Mercury.Avatar;

namespace Cyrotor.Mercury.Wiki;

public class AvatarPersonalityWrapper : UserElementWrapper<AvatarPersonalityDefinition>
{
	public override void SetContract(AvatarPersonalityDefinition element)
	{
		base.SetContract(element);
		ParentTitle = "AvatarPersonality";
		base.Characteristics.Add("BodyPrerequisite", element.BodyPrerequisite.ElementName.ToString());
	}
}
