/*
 * Single-method contract for UI elements that can be asked to reload.
 */
namespace Cyrotor.Mercury.UI
{
	public interface IReloadable
	{
		void Reload();
	}
}
