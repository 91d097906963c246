/*
 * Shares one FX output layer among UI FX renderers in a render context. Load registers the manager
 * in RenderContextAccess and tries to resolve the FX component renderer, the camera graphic
 * service and the output layer. Until all of them resolve, Update retries every frame; once they
 * do, LoadFx hooks a camera pre-cull event that refreshes a shared MaterialPropertyBlock.
 * Renderers reserve an index and then call Render with it to append their per-renderer draw to a
 * command buffer. If the renderer or the camera service disappears, Update unloads the FX so they
 * are resolved again on the next frame.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Graphics.Tools;
using UnityEngine;
using UnityEngine.Rendering;
using Guid = Cyrotor.Framework.Guid;

namespace Cyrotor.Mercury.UI.UIFx
{
  public class UIFxRenderingManager : LoadableBehaviour
  {
    [SerializeField]
    private float onPreCullPriority = 10f;
    [SerializeField]
    [FakeAssetReference(typeof (FxOutputLayer))]
    private Guid outputLayer = UIFxRenderingManager.UIFxOutputLayerGuid;
    [SerializeField]
    [Cyrotor.Graphics.RenderContext.RenderContext]
    private int renderContext;
    [NonSerialized]
    private FxOutputLayer loadedOutputLayer;
    [NonSerialized]
    private FxComponentRenderer fxComponentRenderer;
    [NonSerialized]
    private MaterialPropertyBlock materialPropertyBlock;
    [NonSerialized]
    private CameraGraphicService cameraGraphicService;
    [NonSerialized]
    private DynamicIndexAllocator dynamicIndexAllocator;
    [NonSerialized]
    private bool fxLoaded;
    private static readonly Guid UIFxOutputLayerGuid = new Guid("955abe961d69922419b377d58ab174ef");

    public bool FxLoaded => this.fxLoaded;

    public int ReserveRendererIndex(MonoBehaviour owner)
    {
      int max = FxOutputLayer.QuickSortPerRendererMaxRendererIndex;
      // Indices 0 through QuickSortPerRendererMaxRendererIndex are allowed, so at most max + 1 are
      // handed out; beyond that the method returns -1.
      if (this.dynamicIndexAllocator.Count < max + 1)
        return this.dynamicIndexAllocator.ReserveIndex();
      Diagnostics.LogWarning("Too much UIFx renderer index are requested ({0} max), uiFx called by {1} won't be renderered", (object) (max + 1), (object) owner);
      return -1;
    }

    public void ReleaseRendererIndex(int rendererIndex) => this.dynamicIndexAllocator.ReleaseIndex(rendererIndex);

    public void Render(int rendererIndex, CommandBuffer commandBuffer)
    {
      // Draws nothing unless the FX are loaded, the output layer is present and the manager is
      // loaded, and nothing for a negative index such as the -1 returned when indices run out.
      if (!this.fxLoaded || (UnityEngine.Object) this.fxComponentRenderer == (UnityEngine.Object) null || (UnityEngine.Object) this.loadedOutputLayer == (UnityEngine.Object) null)
        return;
      if (!this.Loaded || rendererIndex < 0)
        return;
      this.loadedOutputLayer.AddPerRendererDrawToCommandBuffer(rendererIndex, this.fxComponentRenderer.RenderMode, this.materialPropertyBlock, commandBuffer);
    }

    protected void Update()
    {
      if (!this.Loaded)
        return;
      if (!this.fxLoaded)
      {
        if (!this.ResolveFxDependencies())
          return;
        this.LoadFx();
      }
      else
      {
        // While both dependencies are still present nothing happens; losing either one unloads the
        // FX.
        if ((UnityEngine.Object) this.cameraGraphicService != (UnityEngine.Object) null && (UnityEngine.Object) this.fxComponentRenderer != (UnityEngine.Object) null)
          return;
        this.UnloadFx();
      }
    }

    protected void OnEnable() => this.LoadIFN();

    protected override void OnDisable() => this.UnloadIFN();

    protected bool ResolveFxDependencies()
    {
      // Lookups happen only for missing references, so repeated calls from Update reuse what was
      // already found.
      if ((UnityEngine.Object) this.fxComponentRenderer == (UnityEngine.Object) null)
        this.fxComponentRenderer = RenderContextAccess.GetInstance<IFxManager>(this.renderContext)?.GetFxComponent<FxComponentRenderer>();
      this.cameraGraphicService = this.cameraGraphicService ?? RenderContextAccess.GetInstance<CameraGraphicService>(this.renderContext);
      bool rendererResolved = (UnityEngine.Object) this.fxComponentRenderer != (UnityEngine.Object) null && this.fxComponentRenderer.DependenciesResolved();
      bool cameraResolved = (UnityEngine.Object) this.cameraGraphicService != (UnityEngine.Object) null && this.cameraGraphicService.DependenciesResolved();
      bool outputLayerLoaded = false;
      bool invalidSortMethod = false;
      if (rendererResolved)
      {
        // The output layer is loaded once and kept; UnloadFx does not clear it, only Unload does.
        this.loadedOutputLayer = (UnityEngine.Object) this.loadedOutputLayer != (UnityEngine.Object) null ? this.loadedOutputLayer : AssetDatabase.TryLoadAsset<FxOutputLayer>(this.outputLayer, 16U, (FxOutputLayer) null);
        outputLayerLoaded = (UnityEngine.Object) this.loadedOutputLayer != (UnityEngine.Object) null;
        // The layer must sort PerRenderer or PerDrawPerRenderer, because draws are added per
        // renderer index. Any other method fails resolution, with a warning only while
        // WarnAboutFailedDependencies is positive.
        invalidSortMethod = outputLayerLoaded && this.loadedOutputLayer.SortMethod != FxOutputLayer.SortMethodEnum.PerDrawPerRenderer && this.loadedOutputLayer.SortMethod != FxOutputLayer.SortMethodEnum.PerRenderer;
        if (invalidSortMethod && RenderContextAccess.WarnAboutFailedDependencies > 0)
          Diagnostics.LogWarning("Invalid output layer " + this.loadedOutputLayer.name + ", output layer used by UIFx should use \"PerRenderer\" sort method");
      }
      return rendererResolved & cameraResolved & outputLayerLoaded && !invalidSortMethod;
    }

    protected override void Load()
    {
      this.dynamicIndexAllocator = new DynamicIndexAllocator(FxOutputLayer.QuickSortPerRendererMaxRendererIndex);
      base.Load();
      // Registering here lets other components find this manager through RenderContextAccess even
      // while the FX are still unresolved; Update finishes loading later.
      RenderContextAccess.AddInstance<UIFxRenderingManager>(this.renderContext, this);
      if (!this.ResolveFxDependencies())
        return;
      this.LoadFx();
    }

    protected void LoadFx()
    {
      this.materialPropertyBlock = new MaterialPropertyBlock();
      // The pre-cull callback is registered with onPreCullPriority and this component as owner,
      // the same owner used to unregister it in UnloadFx.
      this.cameraGraphicService.RegisterPreCullEvent(new EventContainer<Camera>.EventDelegate(this.OnPreCullEvent), this.onPreCullPriority, (UnityEngine.Object) this);
      this.fxLoaded = true;
    }

    protected override void Unload()
    {
      // Removes the registration, clears every reserved index and drops the output layer, then
      // unloads the FX only if they were loaded.
      RenderContextAccess.RemoveInstance<UIFxRenderingManager>(this.renderContext, (object) this);
      base.Unload();
      this.loadedOutputLayer = (FxOutputLayer) null;
      this.dynamicIndexAllocator.Clear(true);
      if (!this.fxLoaded)
        return;
      this.UnloadFx();
    }

    protected void UnloadFx()
    {
      if ((UnityEngine.Object) this.cameraGraphicService != (UnityEngine.Object) null)
        this.cameraGraphicService.UnregisterPreCullEvent(new EventContainer<Camera>.EventDelegate(this.OnPreCullEvent), (UnityEngine.Object) this);
      if (this.materialPropertyBlock != null)
        this.materialPropertyBlock.Clear();
      this.materialPropertyBlock = (MaterialPropertyBlock) null;
      this.fxComponentRenderer = (FxComponentRenderer) null;
      this.cameraGraphicService = (CameraGraphicService) null;
      this.fxLoaded = false;
    }

    /// <summary>
    /// Before each camera culls, the block is rebuilt from the FX component renderer's data, and
    /// Render then passes it with every per-renderer draw.
    /// </summary>
    protected void OnPreCullEvent(Camera camera)
    {
      this.materialPropertyBlock.Clear();
      this.fxComponentRenderer.AddDataToMaterialPropertyBlock(this.materialPropertyBlock);
    }
  }
}
