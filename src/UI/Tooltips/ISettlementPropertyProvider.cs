/*
 * Describes a settlement property through its name, sub-property name, value text and a public
 * order effect definition name.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ISettlementPropertyProvider
	{
		string PropertyName { get; }

		string SubPropertyName { get; }

		string Value { get; }

		StaticString PublicOrderEffectDefinitionName { get; }
	}
}
