/*
 * Try-style call that returns a bool and hands an AlterationImpactInfo back through out.
 */
namespace Cyrotor.Mercury.Animation
{
	public interface IAlterationImpactInfoProvider
	{
		bool TryGetAlterationImpactInfo(out AlterationImpactInfo info);
	}
}
