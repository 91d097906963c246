/*
 * Application entry for the world generator. The static constructor sets the name, version and
 * identifier and forces invariant culture on the current thread. DoStartApplication runs the
 * startup steps strictly in sequence: logging, registries, plugin scenes, distribution client, log
 * cleanup, managers and databases. It then reloads the runtime with no modules and posts the
 * runtime state machine's initial state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Cyrotor.EGS;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.WorldGenerator;

namespace Cyrotor.Mercury
{
	public class WorldGeneratorApplication : Application
	{
		static WorldGeneratorApplication()
		{
			Name = "Mercury World generator";
			LoadVersionFromAssemblyAttribute(Assembly.GetExecutingAssembly());
			ApplicationIdentifier = GetApplicationIdentifier();
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		protected virtual IEnumerator DoReloadRuntime()
		{
			IRuntimeService runtimeService = null;
			yield return Services.DoWaitForBindService(delegate(IRuntimeService service)
			{
				runtimeService = service;
			});
			List<RuntimeModuleConfiguration> list = new List<RuntimeModuleConfiguration>();
			// Reloads with an empty module list, then polls once per frame until Runtime becomes
			// non-null.
			runtimeService.ReloadRuntime(list.ToArray());
			while (runtimeService.Runtime == null)
			{
				yield return null;
			}
		}

		protected override IEnumerator DoStartApplication()
		{
			yield return DoSetupDiagnosticsLogFile();
			LoadRegistry();
			yield return DoLoadPluginsScenes(Assembly.GetExecutingAssembly());
			yield return DoStartDigitalDistributionClient();
			yield return LoadUserRegistry().DoWaitForCompletion();
			yield return DoDeleteSupernumeraryDiagnosticsLogFiles();
			yield return DoStartManagers();
			yield return DoCommitDatabases();
			// DoStartRuntime reads service.Runtime directly, so the reload and its wait for a
			// non-null Runtime must finish first.
			yield return DoReloadRuntime();
			yield return DoStartRuntime();
		}

		protected override IEnumerator DoStartManagers()
		{
			yield return base.DoStartManagers();
		}

		protected virtual IEnumerator DoStartRuntime()
		{
			yield return Services.DoWaitForBindService<IRuntimeService>();
			IRuntimeService service = Services.GetService<IRuntimeService>();
			// Without an initial state type, it logs an error and posts no state change.
			if (service.Runtime.FiniteStateMachine.InitialStateType != null)
			{
				service.Runtime.FiniteStateMachine.PostStateChange(service.Runtime.FiniteStateMachine.InitialStateType);
			}
			else
			{
				Diagnostics.LogError("Runtime instance (of type: '{0}') has no initial state.", service.Runtime.GetType().FullName);
			}
		}
	}
}
