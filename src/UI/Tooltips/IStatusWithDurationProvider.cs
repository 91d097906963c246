/*
 * Names a status definition and gives its duration as an integer.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IStatusWithDurationProvider
	{
		StaticString StatusDefinitionName { get; }

		int StatusDuration { get; }
	}
}
