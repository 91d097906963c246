/*
 * Files avatar morph definitions under AvatarMorphs. It records their body prerequisite, morph
 * name, depiction morph and intensity as strings, on top of the user-element base characteristics.
 */
using Cyrotor.Mercury.Avatar;

namespace Cyrotor.Mercury.Wiki;

public class AvatarMorphWrapper : UserElementWrapper<AvatarMorphDefinition>
{
	public override string[] MediaKeys { get; set; }

	public override void SetContract(AvatarMorphDefinition avatarMorph)
	{
		base.SetContract(avatarMorph);
		ParentTitle = "AvatarMorphs";
		base.Characteristics.Add("BodyPrerequisite", avatarMorph.BodyPrerequisite.ElementName.ToString());
		base.Characteristics.Add("MorphName", avatarMorph.MorphName);
		base.Characteristics.Add("DepictionMorph", avatarMorph.DepictionMorph.ToString());
		base.Characteristics.Add("Intensity", avatarMorph.Intensity.ToString());
	}
}
