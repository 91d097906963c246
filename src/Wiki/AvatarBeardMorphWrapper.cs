/*
 * Wraps an avatar beard morph definition for the wiki export. It files the definition under
 * AvatarBeardMorphs and records its body prerequisite's element name and its morph asset name as
 * characteristics.
 */
using Cyrotor.Mercury.Avatar;

namespace Cyrotor.Mercury.Wiki;

public class AvatarBeardMorphWrapper : UserElementWrapper<AvatarBeardMorphDefinition>
{
	public override string[] MediaKeys { get; set; }

	public override void SetContract(AvatarBeardMorphDefinition avatarMorph)
	{
		base.SetContract(avatarMorph);
		ParentTitle = "AvatarBeardMorphs";
		base.Characteristics.Add("BodyPrerequisite", avatarMorph.BodyPrerequisite.ElementName.ToString());
		base.Characteristics.Add("MorphAssetName", avatarMorph.MorphAssetName);
	}
}
