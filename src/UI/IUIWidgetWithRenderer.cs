/*
 * Exposes a widget's renderer, constrained to a reference type with a public parameterless
 * constructor.
 */
namespace Cyrotor.Mercury.UI
{
	public interface IUIWidgetWithRenderer<T> where T : class, IUIWidgetRenderer, new()
	{
		T WidgetRenderer { get; }
	}
}
