/* ApplicationPawnIntegration.cs */

using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Globalization;

using Newtonsoft.Json;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.IO;

/// <summary>
/// Application subclass that fixes its identity in a static constructor and then extends the start
/// sequence with database commit, runtime reload and runtime start.
/// </summary>
public class ApplicationPawnIntegration : Application
{
	#region Static constuctor
	static ApplicationPawnIntegration()
	{
		// The static constructor runs once before the type is first used, so identifier, name and
		// version are set before any instance starts; the version is read from the executing
		// assembly's attributes.
		Application.ApplicationIdentifier = new ApplicationIdentifier(0);
		Application.Name = "Application Pawn Integration";
		Application.LoadVersionFromAssemblyAttribute(Assembly.GetExecutingAssembly());

		// Only the thread running the static constructor gets the invariant culture, so number and
		// date formatting on it does not depend on the machine locale.
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
	}
	#endregion

	#region Protected methods
	protected virtual IEnumerator DoReloadRuntime()
	{
		IRuntimeService runtimeService = null;
		// Waits until the runtime service is bound; the callback captures it, so the service is
		// non-null after this yield.
		yield return Services.DoWaitForBindService<IRuntimeService>(service => { runtimeService = service; });

		List<RuntimeModuleConfiguration> runtimeModuleConfigurations = new List<RuntimeModuleConfiguration>();
		// Reloads with an empty module configuration array, then polls once per frame until the
		// new runtime instance exists.
		runtimeService.ReloadRuntime(runtimeModuleConfigurations.ToArray());
		while (runtimeService.Runtime == null)
			yield return null;
	}
	#endregion

	#region Protected overides methods
	protected override IEnumerator DoStartApplication()
	{
		yield return base.DoStartApplication();
		{
			// The order matters: DoStartRuntime dereferences Runtime, which DoReloadRuntime
			// guarantees is non-null before it returns.
			yield return DoCommitDatabases();
			yield return DoReloadRuntime();
			yield return DoStartRuntime();
		}
	}

	protected override IEnumerator DoStartManagers()
	{
		yield return base.DoStartManagers();
	}

	protected virtual IEnumerator DoStartRuntime()
	{
		yield return Services.DoWaitForBindService<IRuntimeService>();
		{
			IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
			// Posts a transition to the state machine's initial state; with no initial state the
			// runtime is left unstarted and only an error is logged.
			if (runtimeService.Runtime.FiniteStateMachine.InitialStateType != null)
				runtimeService.Runtime.FiniteStateMachine.PostStateChange(runtimeService.Runtime.FiniteStateMachine.InitialStateType);
			else
				Diagnostics.LogError($"Runtime instance (of type: '{runtimeService.Runtime.GetType().FullName}') has no initial state.");
		}
	}
	#endregion
}
