/*
 * Reports whether any runtime module other than the one named MercuryModuleName is active.
 * TryGetActiveRuntimeModules gets the module list through the runtime service from the service
 * locator, and HasAnyMod scans that list; a missing service or runtime counts as having no
 * modules.
 */
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework;
using System.Collections.ObjectModel;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class RuntimeUtils
	{
		/// <summary>
		/// HasAnyMod compares names to this by exact string inequality, so a module whose name
		/// differs in any character counts as another module.
		/// </summary>
		public const string MercuryModuleName = "Project Mercury";

		/// <summary>
		/// Returns true at the first module with another name. Returns false when the lookup fails,
		/// when the list is empty, or when every module carries this name.
		/// </summary>
		public static bool HasAnyMod()
		{
			if (!TryGetActiveRuntimeModules(out ReadOnlyCollection<RuntimeModule> runtimeModules))
			{
				return false;
			}
			for (int i = 0; i < runtimeModules.Count; i++)
			{
				if (runtimeModules[i].name != MercuryModuleName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// On failure the out value is null, so callers must check the return value before using
		/// the collection.
		/// </summary>
		public static bool TryGetActiveRuntimeModules(out ReadOnlyCollection<RuntimeModule> runtimeModules)
		{
			IRuntimeService service = Services.GetService<IRuntimeService>();
			if (service == null || service.Runtime == null)
			{
				runtimeModules = null;
				return false;
			}
			runtimeModules = service.Runtime.RuntimeModules;
			return true;
		}
	}
}
