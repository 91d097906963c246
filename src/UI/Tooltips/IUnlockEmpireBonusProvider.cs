/*
 * Names a descriptor through one read-only static string property.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IUnlockEmpireBonusProvider
	{
		StaticString DescriptorName { get; }
	}
}
