/*
 * Exposes a single read-only property name string for consumers to read.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IPropertyNameProvider
	{
		string PropertyName { get; }
	}
}
