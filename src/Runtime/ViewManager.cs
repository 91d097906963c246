/*
 * Exposes the framework view manager under this namespace, adding no behaviour.
 */
namespace Cyrotor.Mercury.Runtime
{
	public class ViewManager : Cyrotor.Framework.Presentation.ViewManager
	{ }
}
