/*
 * Files avatar body definitions under the AvatarBody parent title, adding nothing beyond what the
 * user-element base sets.
 */
using Cyrotor.Mercury.Avatar;

namespace Cyrotor.Mercury.Wiki;

public class AvatarBodyWrapper : UserElementWrapper<AvatarBodyDefinition>
{
	public override void SetContract(AvatarBodyDefinition element)
	{
		base.SetContract(element);
		ParentTitle = "AvatarBody";
	}
}
