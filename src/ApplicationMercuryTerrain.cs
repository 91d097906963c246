/*
 * Starts the terrain application. The static constructor sets its identifier, name and version.
 * DoStartApplication runs as a coroutine: it loads the plugin scenes and reloads the runtime with
 * no module configurations. It then waits, a frame at a time, until a world map provider is
 * registered, passes that provider's map, feedback and size to the presentation and world position
 * modules, and starts the child Presentation. OnDisable clears the static provider references that
 * startup set.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using System.Collections;
using System.Globalization;
using System.Threading;
using UnityEngine;

[ExecuteInEditMode]
public class ApplicationMercuryTerrain : Cyrotor.Framework.Application
{
  #region Constructors

  static ApplicationMercuryTerrain()
  {
    ApplicationIdentifier = new ApplicationIdentifier(0);
    Name = "Mercury Terrain";

    LoadVersionFromAssemblyAttribute(System.Reflection.Assembly.GetExecutingAssembly());

    // Using the invariant culture on this thread makes number and date formatting and parsing
    // independent of the machine's locale.
    Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
  }

  #endregion Constructors



  #region Application overrides

  protected override IEnumerator DoStartApplication()
  {
    yield return base.DoStartApplication();

    DefineSymbolsLog.LogAllDefineSymbols();

    yield return new WaitForEndOfFrame();

    yield return DoLoadPluginsScenes(System.Reflection.Assembly.GetExecutingAssembly());

    yield return new WaitForEndOfFrame();

    yield return DoReloadRuntime();

    IWorldMapProvider worldMapProvider = null;

    // Polls once per frame, so startup stalls here for as long as no IWorldMapProvider is
    // registered in the render context.
    while (worldMapProvider == null)
    {
      worldMapProvider = RenderContextAccess.GetInstance<IWorldMapProvider>();

      if (worldMapProvider == null)
      {
        yield return null;
      }
    }

    // setup the WorldPosition module with world map and cycling data brought by our world map provider
    Presentation.WorldMapProvider = worldMapProvider;
    Presentation.WorldMapFeedbackProvider = worldMapProvider.WorldMapFeedbackProvider;
    WorldPosition.SetWorldSize(worldMapProvider.MapWidth, worldMapProvider.MapHeight, worldMapProvider.UseMapCycling);

    Presentation presentation = this.transform.GetComponentInChildren<Presentation>();
    // Exceptions thrown inside the presentation start coroutine go to the handler below, which
    // only logs them.
    yield return presentation.DoStart(this.Presentation_DoStart_ExceptionHandler);
  }

  protected void OnDisable()
  {
    Presentation.WorldMapProvider = null;
    Presentation.WorldMapFeedbackProvider = null;
  }

  #endregion Application overrides

  protected IEnumerator DoReloadRuntime()
  {
    IRuntimeService runtimeService = null;

    yield return Services.DoWaitForBindService<IRuntimeService>((IRuntimeService service) =>
    {
      runtimeService = service;
    });

    // An empty configuration array is passed, and the loop below yields until Runtime is non-null,
    // so the caller resumes only once the runtime exists.
    runtimeService.ReloadRuntime(System.Array.Empty<RuntimeModuleConfiguration>());

    while (runtimeService.Runtime == null)
    {
      yield return null;
    }
  }

  private void Presentation_DoStart_ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
  {
    Diagnostics.LogException(e.Exception);
  }
}
