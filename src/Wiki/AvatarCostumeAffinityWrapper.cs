/*
 * Files avatar costume affinity definitions under the AvatarCostumeAffinity parent title, adding
 * no characteristics beyond the user-element base.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Wiki;

public class AvatarCostumeAffinityWrapper : UserElementWrapper<AvatarCostumeAffinityDefinition>
{
	public override void SetContract(AvatarCostumeAffinityDefinition element)
	{
		base.SetContract(element);
		ParentTitle = "AvatarCostumeAffinity";
	}
}
