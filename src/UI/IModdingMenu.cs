/*
 * Contract for a modding menu: it indexes modules by name, gives ref access to module info,
 * selects modules, moves them to a loading index, and marks itself dirty.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI
{
	public interface IModdingMenu
	{
		int IndexOfModuleInfo(StaticString moduleName);

		ref ModdingMenu.ModuleInfo GetModuleInfo(int moduleIndex);

		void SetSelected(StaticString moduleName, bool selected);

		void MoveTo(StaticString moduleName, int loadingIndex);

		void Dirtyfy();
	}
}
