/*
 * Shows one tooltip box for the tooltip that the tooltip manager reports under the mouse or
 * forces. It binds the brick prefabs of the tooltip's class to the tooltip data and places the box
 * next to an anchor or the mouse. PostLoad makes sure each referenced prefab has a pooled
 * instance, then subscribes to TooltipUpdate. Event handlers only record requests in a flag state;
 * Tick advances that state, binding bricks after a short delay and showing, sizing and placing the
 * window once any display delay and async brick loading have passed. Hiding, or a new hover,
 * unbinds the tooltip and returns its bricks to their pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using Cyrotor.UI.UIEffects;
using Cyrotor.UI.Windows;
using UnityEngine.UI;
using UIInteractable = Cyrotor.UI.Interactables.UIInteractable;
using UIInteractivityManager = Cyrotor.UI.Interactables.UIInteractivityManager;
using UITooltip = Cyrotor.UI.Interactables.UITooltip;
using UITooltipAnchorMode = Cyrotor.UI.Interactables.UITooltipAnchorMode;
using UITooltipData = Cyrotor.UI.Interactables.UITooltipData;
using UITooltipEventsArg = Cyrotor.UI.Interactables.UITooltipEventsArg;
using UITooltipManager = Cyrotor.UI.Interactables.UITooltipManager;

namespace Cyrotor.Mercury.UI.Tooltips
{
  /// <summary>
  /// Tick is never called inside this class, so binding and showing only move forward when other
  /// code calls it. SpecificUpdate only repositions an already bound, cursor-following tooltip.
  /// </summary>
  public class MercuryTooltipWindow : UIWindow
  {
    /// <summary>
    /// Box width used when no visible brick reports a positive preferred width.
    /// </summary>
    public const float DefaultWidth = 360f;

    /// <summary>
    /// Fallback hover delay in seconds, used only when IUISettingsService cannot be found.
    /// </summary>
    private const float DefaultDelay = 0.3f;
    /// <summary>
    /// Zero means RequestShowTooltip does not set WaitingForDelay, because the delay must exceed
    /// float.Epsilon for that flag to be set.
    /// </summary>
    private const float DefaultDelayIfTooltipShown = 0;
    /// <summary>
    /// Seconds Tick waits before binding or rebinding bricks. Each new request resets it, so hovers
    /// that follow each other within 0.1 s bind only the last tooltip.
    /// </summary>
    private const float BindingDelay = 0.1f;

    /// <summary>
    /// Channel passed to Diagnostics for this window's warnings and errors.
    /// </summary>
    private const ulong UIDiagnosticsChannel = 57;

    /// <summary>
    /// Used when a tooltip has no class of its own. PostLoad only logs a warning when it is
    /// missing, and binding then fails for class-less tooltips.
    /// </summary>
    [SerializeField]
    private UITooltipClassDefinition defaultClass;

    /// <summary>
    /// Its alpha is toggled by OnGlobalTooltipsVisibilityChanged.
    /// </summary>
    [SerializeField]
    private UIMaterialModifier rootMaterialModifier;

    /// <summary>
    /// The box that UpdatePosition moves and AdjustTooltipSize resizes. Its width and height also
    /// set the limits of the final clamp.
    /// </summary>
    [SerializeField]
    private UITransform boxTransform;

    /// <summary>
    /// Follows the box width. Its top offset and top corner radii depend on whether a header brick
    /// is visible.
    /// </summary>
    [SerializeField]
    private BlurBackgroundWidget background;

    /// <summary>
    /// Parent under which every brick instance is created.
    /// </summary>
    [SerializeField]
    private UITable1D bricksTable;
    /// <summary>
    /// Cached in Load and cleared in Unload. CreateBrick instantiates children through it, and its
    /// size-change event drives resizing.
    /// </summary>
    [NonSerialized]
    private UITransform bricksTableTransform;

    /// <summary>
    /// Visual anchor group that SetupVisualAnchor attaches above or below the box, and hides when
    /// it is not used.
    /// </summary>
    [Header("Visual Anchor")]
    [SerializeField]
    private UITransform anchorGroup;

    /// <summary>
    /// Gap between the anchor point and the box. It is applied only on the axis that separates the
    /// box from its anchor, and never in AroundMouse mode.
    /// </summary>
    [SerializeField]
    private float offset = 4;
    /// <summary>
    /// Margin that keeps the visual anchor inside the box. X = Lerp(margin, boxWidth - anchorWidth
    /// - margin, position). For example, box 360, anchor 24, margin 8, position 0.5 gives Lerp(8,
    /// 328, 0.5) = 168.
    /// </summary>
    [SerializeField]
    private float anchorMinDistanceToEdges = 8;

    [Header("Input Icon")]
    [SerializeField]
    private UILabel inputIconLabel;
    

    
    /// <summary>
    /// Pools of idle brick instances, keyed by the prefab's GetInstanceID. A brick is removed while
    /// it is bound and added back on release. A prefab used twice in one class therefore needs two
    /// instances, and the second is created on demand. Emptied lists stay in the dictionary.
    /// </summary>
    private Dictionary<int, List<UITooltipBrick>> bricksPerInstanceId =
      new Dictionary<int, List<UITooltipBrick>>();
    
    [NonSerialized]
    private UITooltip currentTooltip;
    /// <summary>
    /// Class actually used for binding: the tooltip's own class or defaultClass. Forced events
    /// compare against it to choose between an in-place update and a full rebind.
    /// </summary>
    private UITooltipClassDefinition currentTooltipClass;
    /// <summary>
    /// Flag combination advanced by Tick. Tick does nothing while the value is exactly Unbound,
    /// Unbinding or Bound.
    /// </summary>
    private BindingState currentTooltipBindingState = BindingState.Unbound;
    /// <summary>
    /// Countdown to binding, restarted by every show or update request.
    /// </summary>
    private float bindingDelay;
    /// <summary>
    /// Countdown to display, decreased only while WaitingForDelay is set.
    /// </summary>
    private float displayDelay;
    /// <summary>
    /// Anchor captured at bind time. It is kept so that UnbindTooltip unsubscribes from the same
    /// transform it subscribed to.
    /// </summary>
    private AnchorDescription currentAnchor = AnchorDescription.Empty;
    /// <summary>
    /// Bricks taken from the pools for the current tooltip, in the order of the class definitions.
    /// UnbindTooltipBricks empties it.
    /// </summary>
    private ListOfStruct<BoundTooltipBrick> currentTooltipBricks = new ListOfStruct<BoundTooltipBrick>();
    
    /// <summary>
    /// Raised at the end of every SpecificUpdate, after any cursor-following reposition.
    /// </summary>
    public event Action OnSpecificUpdate;
    

    /// <summary>
    /// Flags, so each waiting condition can be cleared on its own. Tick shows the window only when
    /// the value equals Bound exactly, that is, after every waiting flag has been cleared.
    /// Unbinding is set alone while a hide runs.
    /// </summary>
    [Flags]
    private enum BindingState
    {
      Unbound = 0,
      WaitingForBricksBinding = 1 << 0,
      Bound = 1 << 1,
      WaitingForDelay = 1 << 2,
      WaitingForAsyncs = 1 << 3,
      Updating = 1 << 4,
      Unbinding = 1 << 5,
    }

    /// <summary>
    /// Pairs a definition with the pooled instance bound to it, and records whether Bind returned
    /// true. Because this is a struct stored in ListOfStruct, updates to BindingSuccessfull go
    /// through a ref to the Data element; a var copy would lose them.
    /// </summary>
    protected struct BoundTooltipBrick
    {
      public readonly UITooltipBrickDefinition Definition;
      public readonly UITooltipBrick Brick;
      public bool BindingSuccessfull;

      /// <summary>
      /// Both references are null, so InstanceId is -1.
      /// </summary>
      public static BoundTooltipBrick Empty = new BoundTooltipBrick(null, null);

      public BoundTooltipBrick(UITooltipBrickDefinition definition, UITooltipBrick brick)
      {
        this.Definition = definition;
        this.Brick = brick;
        this.BindingSuccessfull = false;
      }

      /// <summary>
      /// Same key the pools use. It is -1 when the definition or its prefab is missing.
      /// </summary>
      public int InstanceId => this.Definition?.Prefab?.GetInstanceID() ?? -1;
    }
    
    
    /// <summary>
    /// Snapshot of the anchor mode and anchor object. The WeakReference does not keep the anchor
    /// from being garbage collected, so its Target is checked before every use.
    /// </summary>
    private struct AnchorDescription
    {
      /// <summary>
      /// Default value: Anchor is null and AnchorMode holds the enum's zero value.
      /// </summary>
      public static AnchorDescription Empty;

      public UITooltipAnchorMode AnchorMode;
      public WeakReference Anchor;

      public AnchorDescription(UITooltip tooltip)
      {
        // Any mode other than AroundMouse needs an anchor object. When it is missing, the code
        // logs a warning and falls back to following the mouse.
        if (tooltip.Anchor == null && tooltip.AnchorMode != UITooltipAnchorMode.AroundMouse)
        {
          Diagnostics.LogWarning(UIDiagnosticsChannel, $"Incorrect tooltip anchor: Anchor:NULL - Mode:{tooltip.AnchorMode} ({tooltip.ToString()})");
          
          this.AnchorMode = UITooltipAnchorMode.AroundMouse;
          this.Anchor = null;
        }
        else
        {
          this.AnchorMode = tooltip.AnchorMode;
          // Wrapped only when non-null, so AroundMouse without an anchor keeps Anchor null.
          this.Anchor = (tooltip.Anchor != null) ? new WeakReference(tooltip.Anchor) : null;
        }
      }

      /// <summary>
      /// True for the five mouse-relative modes. SpecificUpdate repositions these every frame while
      /// bound; anchored modes are repositioned only by anchor change events.
      /// </summary>
      public bool AnchorStickToCursor
      {
        get
        {
          return   this.AnchorMode == UITooltipAnchorMode.AroundMouse || this.AnchorMode == UITooltipAnchorMode.LeftOfMouse ||
                   this.AnchorMode == UITooltipAnchorMode.RightOfMouse || this.AnchorMode == UITooltipAnchorMode.TopOfMouse ||
                   this.AnchorMode == UITooltipAnchorMode.BottomOfMouse;
        }
      }
    }
    
    
    
    
    /// <summary>
    /// Alpha 0 hides the box visually without changing its visibility state or binding.
    /// </summary>
    public void OnGlobalTooltipsVisibilityChanged(bool visible)
    {
      this.rootMaterialModifier.SetAlpha(visible ? 1 : 0);
    }

    
    /// <summary>
    /// Called from every UpdatePosition, so the label never stays visible after a reposition.
    /// </summary>
    public void SetupInputIcon()
    {
      this.inputIconLabel.UITransform.VisibleSelf = false;
    }
    
    

    #region async Unity methods
    
    /// <summary>
    /// The subscription is skipped when bricksTable is not assigned.
    /// </summary>
    protected override void Load()
    {
      base.Load();

      this.bricksTableTransform = this.bricksTable?.GetComponent<UITransform>();
      if (this.bricksTableTransform != null)
      {
        this.bricksTableTransform.PositionOrSizeChange += this.BricksTableTransform_PositionOrSizeChange;
      }
    }
    
    /// <summary>
    /// Unsubscribes before base.Unload, using the same cached transform that Load subscribed to.
    /// </summary>
    protected override void Unload()
    {
      if (this.bricksTableTransform != null)
      {
        this.bricksTableTransform.PositionOrSizeChange -= this.BricksTableTransform_PositionOrSizeChange;
        this.bricksTableTransform = null;
      }
      
      base.Unload();
    }

    /// <summary>
    /// Walks every tooltip class in the database and makes sure each valid brick prefab has at
    /// least one pooled instance, so most first displays need no instantiation. The TooltipUpdate
    /// subscription comes last, so this window never receives tooltip events if the database is
    /// missing.
    /// </summary>
    protected override IEnumerator PostLoad()
    {
      yield return base.PostLoad();

      if (this.defaultClass == null)
      {
        Diagnostics.LogWarning(UIDiagnosticsChannel, "No default TooltipClass specified in TooltipWindow");
      }

      IDatabase<UITooltipClassDefinition> tooltipClassesDatabase = Databases.GetDatabase<UITooltipClassDefinition>(false);
      if (tooltipClassesDatabase == null)
      {
        Diagnostics.LogError("Could not find the UITooltipClassDefinition database.");
        yield break;
      }
      
      foreach (var tooltipClass in tooltipClassesDatabase)
      {
        for (int j = 0, length = tooltipClass.BrickDefinitionsCount; j < length; j++)
        {
          UITooltipBrickDefinition tooltipBrickDefinition = tooltipClass.GetBrickDefinition(j);

          if (tooltipBrickDefinition == null)
          {
            Diagnostics.LogWarning(UIDiagnosticsChannel,
              $"TooltipBrick {j} in '{tooltipClass.ToString()}' is null");
            continue;
          }
          
          if (tooltipBrickDefinition.Prefab == null)
          {
            Diagnostics.LogWarning(UIDiagnosticsChannel,
              $"TooltipBrick {j} in '{tooltipClass.ToString()}' has no Prefab referenced.");
            continue;
          }
          
          // A prefab shared by several classes gets only one instance here.
          if (!AnyAvailableBrick(tooltipBrickDefinition))
          {
            if (!this.CreateBrick(tooltipBrickDefinition))
            {
              Diagnostics.LogError(UIDiagnosticsChannel,
                $"TooltipBrick {j} in '{tooltipClass.ToString()}' could not be instanciated.");
              continue;
            }
          }
          
        }
      }

      UITooltipManager.Instance.TooltipUpdate += this.TooltipManager_TooltipUpdate;
    }

    /// <summary>
    /// Unsubscribes first so no event can rebind during teardown. UnbindTooltip then returns the
    /// in-use bricks to their pools before the pools are walked, so every instance, including the
    /// ones on screen, gets PreUnload.
    /// </summary>
    protected override void PreUnload()
    {
      if (UITooltipManager.Instance != null)
      {
        UITooltipManager.Instance.TooltipUpdate -= this.TooltipManager_TooltipUpdate;
      }
      
      this.UnbindTooltip();
      
      foreach (var keyValue in bricksPerInstanceId)
      {
        for (int i = 0, length = keyValue.Value.Count; i < length; i++)
        {
          keyValue.Value[i].PreUnload();
        }
      }
      
      base.PreUnload();
    }

    /// <summary>
    /// Order and visibility are refreshed before any notification. Only TooltipBrick instances that
    /// ended up visible receive OnTooltipShown with the message, target and context.
    /// </summary>
    protected override void OnBeginShow(bool instant)
    {
      base.OnBeginShow(instant);

      this.RefreshBricksOrderAndVisibility();

      UITooltipData tooltipData = currentTooltip.Data;
      
      for (int i = 0, length = currentTooltipBricks.Length; i < length; i++)
      {
        var boundBrick = currentTooltipBricks.Data[i];
        if (boundBrick.Brick is TooltipBrick brick 
            && brick.UITransform.VisibleSelf)
        {
          brick.OnTooltipShown(tooltipData.Message, tooltipData.Target, tooltipData.Context);
        }
      }
    }

    /// <summary>
    /// Unbinding waits for the end of the hide, so bricks keep their content while HideTooltip's
    /// animated hide runs.
    /// </summary>
    protected override void OnEndHide(bool instant)
    {
      base.OnEndHide(instant);

      this.UnbindTooltip();
    }

    protected override void SpecificUpdate()
    {
      base.SpecificUpdate();
      
      // A bit test, so a bound tooltip still waiting for a delay or async loading also follows the
      // cursor.
      if ((this.currentTooltipBindingState & BindingState.Bound) != 0 && this.currentAnchor.AnchorStickToCursor)
      {
        this.UpdatePosition();
      }
      
      
      if (this.OnSpecificUpdate != null)
        this.OnSpecificUpdate();
    }

    protected override void OnVisibilityChanged(UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
    {
      base.OnVisibilityChanged(oldState, newState);
    }

    #endregion
    #region delay
    
    
    /// <summary>
    /// Reads TooltipDelay from IUISettingsService on every call, falling back to DefaultDelay with
    /// a warning when the service is missing.
    /// </summary>
    private float GetDelay(UITooltip tooltip)
    {
      var settsingService = Services.GetService<IUISettingsService>();

      if (settsingService == null)
      {
        Diagnostics.LogWarning($"IUISettingsService could not be found. Fallback to DefaultDelay {DefaultDelay}");
        return DefaultDelay;
      }

      return settsingService.TooltipDelay;
    }
    
    /// <summary>
    /// When a window is already visible, a new hover shows with no delay, except the Terrain and
    /// BattleTerrain classes, which keep the full delay. A null tooltip counts as not terrain and
    /// gets 0.
    /// </summary>
    private float GetDelayIfTooltipShown(UITooltip tooltip)
    {
      bool isTerrain = tooltip != null && (tooltip.TooltipClass == TooltipUtils.Terrain || tooltip.TooltipClass ==  TooltipUtils.BattleTerrain);

      return (isTerrain)?GetDelay(tooltip):DefaultDelayIfTooltipShown;
    }
    
    #endregion
    #region tooltip brick
    
    /// <summary>
    /// True only when a pool exists for the prefab and still holds at least one idle instance.
    /// </summary>
    private bool AnyAvailableBrick(UITooltipBrickDefinition brickDefinition)
    {
      int tooltipBrickInstanceId = brickDefinition.Prefab.GetInstanceID();
      
      List<UITooltipBrick> bricks = null;
      
      if (!this.bricksPerInstanceId.TryGetValue(tooltipBrickInstanceId, out bricks))
      {
        return false;
      }
      
      return bricks.Count > 0;
    }
    
    /// <summary>
    /// Instantiates the prefab under the bricks table, requires a UITooltipBrick on its root, runs
    /// the brick's PostLoad, hides it and adds it to its pool, creating the pool on first use. It
    /// returns false without touching the pools on either failure.
    /// </summary>
    private bool CreateBrick(UITooltipBrickDefinition brickDefinition)
    {
      Transform prefab = brickDefinition.Prefab;
      int instanceId = prefab.GetInstanceID();
      
      var uiTransfom = this.bricksTableTransform.InstantiateChild(prefab, null);
      if (uiTransfom == null)
      {
        Diagnostics.LogWarning($"UITooltipBrick could not be instanciated.");
        
        return false;
      }
      
      var brick = uiTransfom?.GetComponent<UITooltipBrick>();
      if (brick == null)
      {
        Diagnostics.LogWarning($"UITooltipBrick '{prefab.name}' has no UITooltipBrick component at its root.");
        return false;
      }

      brick.PostLoad();
      
      List<UITooltipBrick> keyBricks = null;

      bool valueExists = bricksPerInstanceId.TryGetValue(instanceId, out keyBricks);
      if (!valueExists)
      {
        // Brick never used before,  create its pool
        keyBricks = new List<UITooltipBrick>();
        bricksPerInstanceId.Add(instanceId, keyBricks);
      }
      
      // Idle bricks stay hidden; RefreshBricksOrderAndVisibility decides visibility once they are
      // bound.
      brick.UITransform.VisibleSelf = false;
      keyBricks.Add(brick);

      return true;
    }

    #endregion
    #region tooltip class & bricks
    
    /// <summary>
    /// Overwrites the whole state with WaitingForBricksBinding, dropping every flag of the previous
    /// request. The actual binding is left to Tick.
    /// </summary>
    private void RequestTooltipBinding(UITooltip tooltip)
    {
      this.currentTooltip = tooltip;
      this.currentTooltipBindingState = BindingState.WaitingForBricksBinding;
      this.bindingDelay = BindingDelay;
    }
    
    /// <summary>
    /// Resolves the class, binds its bricks and fails when none bound, which makes Tick unbind
    /// everything. On success it subscribes to a non-cursor anchor and ORs in Bound, plus
    /// WaitingForAsyncs when a bound brick is not ready. A WaitingForDelay flag set earlier is
    /// kept.
    /// </summary>
    private bool TryBindCurrentTooltip()
    {
      this.currentTooltipClass = this.currentTooltip.TooltipClass ?? this.defaultClass;
      if (this.currentTooltipClass == null)
      {
        Diagnostics.LogError(UIDiagnosticsChannel, "No tooltip class specified in '" + this.currentTooltip.ToString() + "'. No fallback available.");

        return false;
      }

      // Bind tooltip Bricks

      this.BindTooltipBricks(this.currentTooltip.Data);

      bool atLeastOneBrick = false;
      bool needsAsync = false;
      
      for (int i = 0, length = currentTooltipBricks.Length; i < length; i++)
      {
        var boundBrick = currentTooltipBricks.Data[i];
        if (boundBrick.BindingSuccessfull)
        {
          atLeastOneBrick = true;
          
          if (boundBrick.Brick is TooltipBrick brick)
          {
            // A bound TooltipBrick whose IsReady is false keeps the window from showing until Tick
            // sees it ready.
            needsAsync |= !brick.IsReady;
          }
        }
      }
      
      if (!atLeastOneBrick)
      {
        return false;
      }
      // Bind anchoring

      this.currentAnchor = new AnchorDescription(this.currentTooltip);

      // Only anchored, non-cursor tooltips listen for anchor movement; cursor modes are
      // repositioned in SpecificUpdate instead.
      if (!this.currentAnchor.AnchorStickToCursor && this.currentAnchor.Anchor != null && this.currentAnchor.Anchor.Target != null)
      {
        if (this.currentAnchor.Anchor.Target is UITransform uiTransform)
        {
          uiTransform.GlobalPositionOrSizeChange += this.Anchor_GlobalPositionOrSizeChange;
        }
      }
      
      this.currentTooltipBindingState |= BindingState.Bound;
      
      if (needsAsync)
      {
        this.currentTooltipBindingState |= BindingState.WaitingForAsyncs;
      }
      
      return true;
    }
    
    /// <summary>
    /// The state is reset first. The event is removed only while the weakly held anchor is still
    /// alive; then bricks are unbound and released and every reference cleared.
    /// </summary>
    private void UnbindTooltip()
    {
      this.currentTooltipBindingState = BindingState.Unbound;
      
      if (!this.currentAnchor.AnchorStickToCursor && this.currentAnchor.Anchor != null && this.currentAnchor.Anchor.Target != null)
      {
        if (this.currentAnchor.Anchor.Target is UITransform uiTransform)
        {
          uiTransform.GlobalPositionOrSizeChange -= this.Anchor_GlobalPositionOrSizeChange;
        }
      }
      
      this.UnbindTooltipBricks();
      
      this.currentAnchor = AnchorDescription.Empty;
      this.currentTooltipClass = null;
      this.currentTooltip = null;
    }
    
    /// <summary>
    /// Adds flags instead of replacing them, so Bound and the current bricks are kept and rebound
    /// with the new data after BindingDelay.
    /// </summary>
    private void RequestUpdateTooltip(UITooltip tooltip)
    {
      this.currentTooltipBindingState |=  BindingState.WaitingForBricksBinding | BindingState.Updating;
      this.bindingDelay = BindingDelay;
    }
    
    /// <summary>
    /// Rebinds the bricks already taken, in place through refs, without resolving the class again,
    /// so the brick set stays the one chosen at the first binding.
    /// </summary>
    private void UpdateTooltip()
    {
      bool needsAsync = false;
      
      for (int i = 0, length = currentTooltipBricks.Length; i < length; i++)
      {
        ref var boundBrick = ref currentTooltipBricks.Data[i];
        boundBrick.BindingSuccessfull = boundBrick.Brick.Bind(boundBrick.Definition, this.currentTooltip.Data);
        
        if (boundBrick.BindingSuccessfull)
        {
          if (boundBrick.Brick is TooltipBrick brick)
          {
            needsAsync |= !brick.IsReady;
          }
        }
      }
      
      if (needsAsync)
      {
        this.currentTooltipBindingState |= BindingState.WaitingForAsyncs;
      }
    }

    /// <summary>
    /// Skips null definitions and logs bricks that cannot be obtained. The list order follows the
    /// class definitions, which RefreshBricksOrderAndVisibility uses to order siblings.
    /// </summary>
    private void BindTooltipBricks(UITooltipData tooltipData)
    {
      for (int i = 0,
        length = currentTooltipClass.BrickDefinitionsCount; i < length; i++)
      {
        UITooltipBrickDefinition definition = currentTooltipClass.GetBrickDefinition(i);
        if (definition == null)
        {
          continue;
        }
        
        BoundTooltipBrick boundTooltipBrick = BoundTooltipBrick.Empty;
        
        if (!TryGetOrCreateTooltipBrick(definition, out boundTooltipBrick))
        {
          Diagnostics.LogError(UIDiagnosticsChannel,
            $"TooltipBrick {i} in '{currentTooltipClass.ToString()}' could not be instanciated.");
          continue;
        }

        boundTooltipBrick.BindingSuccessfull = boundTooltipBrick.Brick.Bind(definition, tooltipData);
        
        currentTooltipBricks.Add(ref boundTooltipBrick);
      }
    }
    
    /// <summary>
    /// Each brick is unbound, hidden and returned to its pool, then the list is cleared for the
    /// next binding.
    /// </summary>
    private void UnbindTooltipBricks()
    {
      for (int i = 0, length = currentTooltipBricks.Length; i < length; i++)
      {
        ref BoundTooltipBrick boundTooltipBrick = ref currentTooltipBricks.Data[i];

        boundTooltipBrick.Brick.Unbind();
        boundTooltipBrick.Brick.UITransform.VisibleSelf = false;
        
        ReleaseTooltipBrick(ref boundTooltipBrick);
      }
      
      currentTooltipBricks.Clear();
    }

    /// <summary>
    /// Creates an instance when the pool is empty, then takes the first idle one. It returns false
    /// when creation fails or the pool is still empty.
    /// </summary>
    private bool TryGetOrCreateTooltipBrick(UITooltipBrickDefinition definition,  out BoundTooltipBrick result)
    {
      result = BoundTooltipBrick.Empty;

      if (!AnyAvailableBrick(definition))
      {
        if (!CreateBrick(definition))
        {
          return false;
        }
      }

      int tooltipBrickInstanceId = definition.Prefab.GetInstanceID();
      List<UITooltipBrick> bricks = null;
      
      if (!this.bricksPerInstanceId.TryGetValue(tooltipBrickInstanceId, out bricks))
      {
        return false;
      } 
      
      if (bricks.Count == 0)
      {
        return false;
      }
      
      // Removing the brick from its pool while it is in use stops a second definition with the
      // same prefab from getting the same instance.
      result = new BoundTooltipBrick(definition, bricks[0]);
      bricks.RemoveAt(0);
      
      return true;
    }
    
    /// <summary>
    /// Returns the brick to the pool of its prefab id. A missing pool is logged and created so the
    /// instance is not lost.
    /// </summary>
    private void ReleaseTooltipBrick(ref BoundTooltipBrick boundTooltipBrick)
    {
      List<UITooltipBrick> bricks = null;
      
      if (!this.bricksPerInstanceId.TryGetValue(boundTooltipBrick.InstanceId, out bricks))
      {
        Diagnostics.LogError("No pool for "+ boundTooltipBrick.Brick.name +"?");
        bricks = new List<UITooltipBrick>();
        this.bricksPerInstanceId.Add(boundTooltipBrick.InstanceId, bricks);
      }
      
      bricks.Add(boundTooltipBrick.Brick);
    }

    #endregion
    #region update tooltip
    
    /// <summary>
    /// A brick is shown when its Bind succeeded and, for a TooltipBrick, when CanBeShown is also
    /// true. Shown bricks are forced into rising sibling order in class order. For example, with
    /// visible sibling indices 3 then 1, the second is moved to index 4. Returns whether any brick
    /// is visible.
    /// </summary>
    private bool RefreshBricksOrderAndVisibility()
    {
      bool atLeastOneBrick = false;
      
      int lastBrickSiblingIndex = -1;
      for (int i = 0, length = currentTooltipBricks.Length; i < length; i++)
      {
        ref BoundTooltipBrick boundBrick = ref currentTooltipBricks.Data[i];
        var brick = boundBrick.Brick;
        bool isBrickSuccessfull = false;

        if (boundBrick.BindingSuccessfull)
        {
          if (boundBrick.Brick is TooltipBrick tooltipBrick)
          {
            isBrickSuccessfull = tooltipBrick.CanBeShown;
          }
          else
          {
            isBrickSuccessfull = true;
          }
        }
        
        if (isBrickSuccessfull)
        {
          // A brick already after the previous visible one keeps its index; only out-of-order ones
          // are moved.
          int siblingIndex = boundBrick.Brick.transform.GetSiblingIndex();
          if (lastBrickSiblingIndex > siblingIndex)
          {
            siblingIndex = lastBrickSiblingIndex+1;
            brick.transform.SetSiblingIndex(siblingIndex);
          }
          lastBrickSiblingIndex = siblingIndex;
        }
        boundBrick.Brick.UITransform.VisibleSelf = isBrickSuccessfull;
        atLeastOneBrick |= isBrickSuccessfull;
      }
      
      return atLeastOneBrick;
    }
    
    /// <summary>
    /// Applies the computed width to the box, stretches every brick without a positive
    /// PreferedWidth to that width, then fits the background.
    /// </summary>
    private void AdjustTooltipSize()
    {
      this.ComputeDimensions(out Vector2 boxWidthHeight, out float backgroundTop);
      this.boxTransform.WidthHeight = boxWidthHeight;
      
      for (int i = 0, length = currentTooltipBricks.Length; i < length; i++)
      {
        var boundBrick = currentTooltipBricks.Data[i];
        if (boundBrick.Brick is TooltipBrick brick && brick.PreferedWidth <= 0)
        {
          brick.UITransform.Width = boxWidthHeight.x;
        }
      }

      this.AdjustBackground(ref boxWidthHeight, backgroundTop);
    }

    
    /// <summary>
    /// Width is the largest PreferedWidth among visible TooltipBricks, else DefaultWidth; for
    /// example, 0, 280 and 420 give 420, and all zeros give 360. Height is copied from the bricks
    /// table. backgroundTop is the Bottom of the last visible header brick, or 0 without one.
    /// </summary>
    private void ComputeDimensions(out Vector2 boxWidthHeight, out float backgroundTop)
    {
      float preferedWidth = 0;
      backgroundTop = 0f;

      for (int i = 0, length = currentTooltipBricks.Length; i < length; i++)
      {
        var boundBrick = currentTooltipBricks.Data[i];
        if (boundBrick.Brick is TooltipBrick brick && brick.UITransform.VisibleSelf)
        {
          float brickPreferedWidth = brick.PreferedWidth;
          if (brickPreferedWidth > preferedWidth)
          {
            preferedWidth = brickPreferedWidth;
          }
          
          if (brick.IsHeader)
          {
            backgroundTop = brick.UITransform.Bottom;
          }
        }
      }
      
      boxWidthHeight = this.bricksTableTransform.WidthHeight;
      boxWidthHeight.x = DefaultWidth;
      if (preferedWidth > 0)
      {
        boxWidthHeight.x = preferedWidth;
      }
    }
    
    /// <summary>
    /// Sets the background top offset to backgroundTop. When that is 0, the top corners copy the
    /// bottom radii; otherwise they are set to 0.
    /// </summary>
    private void AdjustBackground(ref Vector2 boxWidthHeight, float backgroundTop)
    {
      this.background.UITransform.Width = boxWidthHeight.x;

      this.background.UITransform.TopAnchor = this.background.UITransform.TopAnchor.SetOffset(backgroundTop);
      bool useSharpCorner = Mathf.Abs(backgroundTop) < float.Epsilon;
      this.background.TopLeftCornerRadius = useSharpCorner ? this.background.BottomLeftCornerRadius : 0;
      this.background.TopRightCornerRadius = useSharpCorner ? this.background.BottomRightCornerRadius : 0;
    }
    
    
    /// <summary>
    /// Only MercuryTooltip instances use a visual anchor. Top rotates the group 180 degrees and
    /// attaches its bottom relative to the first visible brick; Bottom attaches its top at 100
    /// percent. The returned y offset of plus or minus the group height is added to the box
    /// position by UpdatePosition.
    /// </summary>
    private void SetupVisualAnchor(out Vector2 offsets)
    {
      // Visual anchor
      offsets = Vector2.zero;
      bool useVisualAnchor = false;

      if (this.currentTooltip is MercuryTooltip mercuryTooltip)
      {
        var visualAnchor = mercuryTooltip.VisualAnchor;
        switch (visualAnchor)
        {
          case TooltipVisualAnchor.Top:
            this.anchorGroup.TopAnchor = this.anchorGroup.TopAnchor.SetAttach(false);
            float boxTop = 0;
            // boxTop comes from the first visible brick in class order, or stays 0 if none is
            // visible.
            for (int i = 0, length = currentTooltipBricks.Length; i < length; i++)
            {
              var uiTransform = currentTooltipBricks.Data[i].Brick.UITransform;
              if (uiTransform.VisibleSelf)
              {
                boxTop = uiTransform.Top;
                break;
              }
            }
            
            this.anchorGroup.BottomAnchor =
              this.anchorGroup.BottomAnchor.SetAttach(true)
                               .SetPercent(0)
                               .SetOffset(this.background.UITransform.TopAnchor.Offset - boxTop);
            
            this.anchorGroup.Rotation = new Vector3(0, 0, 180);
            offsets.y = this.anchorGroup.Height;
            useVisualAnchor = true;
            break;

          case TooltipVisualAnchor.Bottom:
            this.anchorGroup.BottomAnchor = this.anchorGroup.BottomAnchor.SetAttach(false);
            this.anchorGroup.TopAnchor = this.anchorGroup.TopAnchor.SetAttach(true).SetPercent(1);
            this.anchorGroup.Rotation = Vector3.zero;
            offsets.y = -this.anchorGroup.Height;
            useVisualAnchor = true;
            break;

          case TooltipVisualAnchor.None:
            break;

          default:
            break;
        }

        if (useVisualAnchor)
        {
          // Adujst visual anchor depending on position

          this.anchorGroup.X = Mathf.Lerp(this.anchorMinDistanceToEdges,
              this.boxTransform.Width - this.anchorGroup.Width - this.anchorMinDistanceToEdges,
              mercuryTooltip.VisualAnchorPosition);
        }
      }

      this.anchorGroup.VisibleSelf = useVisualAnchor;

    }


    /// <summary>
    /// Finds the anchor point in tooltip view space, places the box against it for the mode using
    /// the current box size, converts the result to window-local coordinates, adds the visual
    /// anchor offsets and clamps the box inside the window. A collected or non-UITransform anchor
    /// falls back to AroundMouse.
    /// </summary>
    private void UpdatePosition()
    {
      // OFFSETS

      Vector2 offsets = Vector2.zero;
      this.SetupVisualAnchor(out offsets);

      // Input icons
      
      this.SetupInputIcon();

      Vector2 mousePositionInTooltipView =
        UIInteractivityManager.Instance.GetMousePosition(UITooltipManager.Instance.TooltipView);

      UITransform anchorTransform = this.currentAnchor.Anchor  != null  && this.currentAnchor.Anchor.Target != null ? this.currentAnchor.Anchor.Target as UITransform : null;

      var boxWidthHeight = this.boxTransform.WidthHeight;

      UITooltipAnchorMode anchorMode = (anchorTransform != null) ? this.currentAnchor.AnchorMode : UITooltipAnchorMode.AroundMouse;

      // get the position of the anchorTarget that should be used by the tooltip as its (0,0) origin reference
      Vector2 anchorPositionInTooltipView = this.ComputeAnchorPosition(anchorTransform, anchorMode, mousePositionInTooltipView);

      // adjust the tooltip's origin point relatively to its children. To know where the tooltip's origin should be placed in order for it appear where it should (on top or left of its anchor for example),
      // we need to know its width and height, hence the adjustment here, after the evaluation of its children dimensions.
      Vector2 tooltipPosition = Vector2.zero;
      // AroundMouse puts the box's left edge at the mouse and shifts it down by its height. For
      // example, mouse (500, 300) with box (360, 120) gives (500, 180).
      if (anchorMode == UITooltipAnchorMode.AroundMouse)
      {
        tooltipPosition.x = anchorPositionInTooltipView.x;
        tooltipPosition.y = anchorPositionInTooltipView.y - boxWidthHeight.y;
      }
      else
      {
        // Horizontal placement. For example, WC with anchor xMin 200, offset 4 and width 360 gives
        // x = -164, which the final clamp raises to at least 0.
        switch (anchorMode)
        {
          case UITooltipAnchorMode.RightOfMouse:
          case UITooltipAnchorMode.EN:
          case UITooltipAnchorMode.EC:
          case UITooltipAnchorMode.ES:
            tooltipPosition.x = anchorPositionInTooltipView.x + offset;
            break;

          case UITooltipAnchorMode.NW:
          case UITooltipAnchorMode.SW:
            tooltipPosition.x = anchorPositionInTooltipView.x;
            break;

          // far left
          case UITooltipAnchorMode.LeftOfMouse:
          case UITooltipAnchorMode.WN:
          case UITooltipAnchorMode.WC:
          case UITooltipAnchorMode.WS:
            tooltipPosition.x = anchorPositionInTooltipView.x - offset - boxWidthHeight.x;
            break;

          // far right
          case UITooltipAnchorMode.NE:
          case UITooltipAnchorMode.SE:
            tooltipPosition.x = anchorPositionInTooltipView.x - boxWidthHeight.x;
            break;

          // middle
          case UITooltipAnchorMode.TopOfMouse:
          case UITooltipAnchorMode.NC:
          case UITooltipAnchorMode.BottomOfMouse:
          case UITooltipAnchorMode.SC:
            tooltipPosition.x = anchorPositionInTooltipView.x - (boxWidthHeight.x * 0.5f);
            break;

          default:
            Diagnostics.LogWarning(UIDiagnosticsChannel, "Unknown AnchorMode '{0}'",
              anchorMode);
            tooltipPosition.x = anchorPositionInTooltipView.x;
            break;
        }

        // Vertical placement, using the same anchor point and box height.
        switch (anchorMode)
        {
          case UITooltipAnchorMode.TopOfMouse:
          case UITooltipAnchorMode.NW:
          case UITooltipAnchorMode.NC:
          case UITooltipAnchorMode.NE:
            tooltipPosition.y = anchorPositionInTooltipView.y - offset - boxWidthHeight.y;
            break;

          case UITooltipAnchorMode.WS:
          case UITooltipAnchorMode.ES:
            tooltipPosition.y = anchorPositionInTooltipView.y - boxWidthHeight.y;
            break;

          case UITooltipAnchorMode.BottomOfMouse:
          case UITooltipAnchorMode.SW:
          case UITooltipAnchorMode.SC:
          case UITooltipAnchorMode.SE:
            tooltipPosition.y = anchorPositionInTooltipView.y + offset;
            break;

          case UITooltipAnchorMode.WN:
          case UITooltipAnchorMode.EN:
            tooltipPosition.y = anchorPositionInTooltipView.y;
            break;

          // middle
          case UITooltipAnchorMode.LeftOfMouse:
          case UITooltipAnchorMode.WC:
          case UITooltipAnchorMode.RightOfMouse:
          case UITooltipAnchorMode.EC:
            tooltipPosition.y = anchorPositionInTooltipView.y - boxWidthHeight.y * 0.5f;
            break;

          default:
            Diagnostics.LogWarning(UIDiagnosticsChannel, "Unknown AnchorMode '{0}'",
              anchorMode);
            tooltipPosition.y = anchorPositionInTooltipView.y - boxWidthHeight.y;
            break;
        }
      }

      Vector2 finalPosition = new Vector2(tooltipPosition.x, tooltipPosition.y);
      
      // final adjustment
      finalPosition -= UITransform.Position2D;
      
      finalPosition += offsets; // Visual anchor offsets
      // Keeps the whole box inside this window, after the visual anchor offsets have been added.
      finalPosition.x = Mathf.Clamp(finalPosition.x, 0f, UITransform.Width - boxWidthHeight.x);
      finalPosition.y = Mathf.Clamp(finalPosition.y, 0f, UITransform.Height - boxWidthHeight.y);
      
      this.boxTransform.Position2D = finalPosition;
    }

    /// <summary>
    /// Picks an edge or the center of the anchor rectangle for each axis, and uses the mouse on any
    /// axis the mode does not list. TopOfMouse and BottomOfMouse take the mouse x, LeftOfMouse and
    /// RightOfMouse the mouse y, and AroundMouse both.
    /// </summary>
    private Vector2 ComputeAnchorPosition(UITransform anchor, UITooltipAnchorMode anchorMode, Vector2 mousePositionInTooltipView)
    {
      Vector2 result = Vector2.zero;

      Rect anchorRect = anchor != null ? this.ComputeAnchorRectInTooltipView(anchor) : Rect.zero;

      switch (anchorMode)
      {
        case UITooltipAnchorMode.NW:
        case UITooltipAnchorMode.SW:
        case UITooltipAnchorMode.LeftOfMouse:
        case UITooltipAnchorMode.WN:
        case UITooltipAnchorMode.WC:
        case UITooltipAnchorMode.WS:
          result.x = anchorRect.xMin;
          break;

        case UITooltipAnchorMode.NE:
        case UITooltipAnchorMode.SE:
        case UITooltipAnchorMode.RightOfMouse:
        case UITooltipAnchorMode.EN:
        case UITooltipAnchorMode.EC:
        case UITooltipAnchorMode.ES:
          result.x = anchorRect.xMax;
          break;

        case UITooltipAnchorMode.NC:
        case UITooltipAnchorMode.SC:
          // Horizontal center; for example, xMin 100 with width 50 gives 125.
          result.x = anchorRect.xMin + 0.5f * anchorRect.width;
          break;

        default:
          result.x = mousePositionInTooltipView.x;
          break;
      }

      switch (anchorMode)
      {
        case UITooltipAnchorMode.TopOfMouse:
        case UITooltipAnchorMode.NW:
        case UITooltipAnchorMode.NC:
        case UITooltipAnchorMode.NE:
        case UITooltipAnchorMode.WN:
        case UITooltipAnchorMode.EN:
          result.y = anchorRect.yMin;
          break;

        case UITooltipAnchorMode.BottomOfMouse:
        case UITooltipAnchorMode.SW:
        case UITooltipAnchorMode.SC:
        case UITooltipAnchorMode.SE:
        case UITooltipAnchorMode.WS:
        case UITooltipAnchorMode.ES:
          result.y = anchorRect.yMax;
          break;

        case UITooltipAnchorMode.WC:
        case UITooltipAnchorMode.EC:
          result.y = anchorRect.yMin + 0.5f * anchorRect.height;
          break;

        default:
          result.y = mousePositionInTooltipView.y;
          break;
      }

      return result;
    }


    /// <summary>
    /// The anchor can belong to another view, found by its global group index, with the main
    /// fullscreen view as fallback. Its min and max corners pass through that view's projection and
    /// then the inverse of the tooltip view's projection; the x and y of each result form the
    /// rectangle.
    /// </summary>
    private Rect ComputeAnchorRectInTooltipView(UITransform anchor)
    {
      UIView anchorView = UITooltipManager.Instance.GetViewForGroupIndex(anchor.GroupIndexGlobally);
      if (anchorView == null)
      {
        anchorView = UIHierarchyManager.Instance.MainFullscreenView;
      }

      Rect anchorRect = anchor.GlobalRect;

      // anchor view projection space => tooltip view projection space
      Matrix4x4 anchorViewProjMatrix = anchorView.ProjectionMatrix;
      Matrix4x4 anchorViewToTooltipViewMatrix = UITooltipManager.Instance.TooltipView.ProjectionMatrix.inverse *
                                                anchorViewProjMatrix;

      // Project positions to tooltip view space
      Vector4 projMin = new Vector4(anchorRect.xMin, anchorRect.yMin, 0f, 1f);
      Vector4 projMax = new Vector4(anchorRect.xMax, anchorRect.yMax, 0f, 1f);

      Vector2 localMin = anchorViewToTooltipViewMatrix * projMin;
      Vector2 localMax = anchorViewToTooltipViewMatrix * projMax;

      return Rect.MinMaxRect(localMin.x, localMin.y, localMax.x, localMax.y);
    }

    #endregion
    #region display requests
    
    /// <summary>
    /// Binding and display delays count down in parallel in Tick, so a 0.3 s delay binds at 0.1 s
    /// and shows at 0.3 s at the earliest. A zero delay shows as soon as binding and async loading
    /// finish.
    /// </summary>
    private void RequestShowTooltip(UITooltip tooltip, float delay)
    {
      this.RequestTooltipBinding(tooltip);

      
      this.displayDelay = delay;
      if (delay > float.Epsilon)
      {
        this.currentTooltipBindingState |= BindingState.WaitingForDelay;
      }
    }
    
    /// <summary>
    /// A visible or animating window is marked Unbinding and hidden, and OnEndHide then unbinds it.
    /// An already hidden window is unbound at once.
    /// </summary>
    private void HideTooltip(bool instant)
    {
      if (this.Visibility != VisibilityState.Hidden)
      {
        this.currentTooltipBindingState = BindingState.Unbinding;
        WindowsUtils.HideWindow(this, instant);
      }
      else
      {
        this.UnbindTooltip();
      }
    }
    
    #endregion
    #region event handlers
    
    /// <summary>
    /// All events are ignored while the manager's ShowTooltips is false. Handlers only change
    /// requests and flags; Tick does the binding.
    /// </summary>
    private void TooltipManager_TooltipUpdate(object sender, UITooltipEventsArg args)
    {
      if (!UITooltipManager.Instance.ShowTooltips)
      {
        return;
      }

      switch (args.EventType)
      {
        case UITooltipEventsArg.Type.MouseHover:

          // Hover on a bound tooltip replaces the current one. The delay is chosen from Visibility
          // as it stands after the instant hide call.
          if (args.Tooltip.IsBound)
          {
            // New tooltip
            this.HideTooltip(true);
            var delay = (this.Visibility != VisibilityState.Hidden)
              ? this.GetDelayIfTooltipShown(args.Tooltip)
              : this.GetDelay(args.Tooltip);
            this.RequestShowTooltip(args.Tooltip, delay);
          }

          break;

        case UITooltipEventsArg.Type.MouseOut:
          this.HideTooltip(false);
          break;

        // Unbound tooltips hide. Terrain classes always restart with the full delay. Others act
        // only while a tooltip is bound: the same tooltip and class updates in place, anything
        // else switches with no delay. A non-terrain forced event arriving before binding is
        // dropped.
        case UITooltipEventsArg.Type.Forced:
          
          if (!args.Tooltip.IsBound)
          {
            this.HideTooltip(false);
          }
          else if (args.Tooltip.Data.Class == TooltipUtils.Terrain
                   || args.Tooltip.Data.Class == TooltipUtils.BattleTerrain)
          {
            this.HideTooltip(true);
            
            this.RequestShowTooltip(args.Tooltip, this.GetDelay(args.Tooltip));
          }
          else if ((this.currentTooltipBindingState & BindingState.Bound) != 0)
          {
            var tooltipClass =  args.Tooltip.Data.Class ?? this.defaultClass;
            
            if (args.Tooltip == this.currentTooltip && tooltipClass == this.currentTooltipClass)
            {
              // Update tooltip
              this.RequestUpdateTooltip(args.Tooltip);
            }
            else
            {
              this.HideTooltip(true);
              
              this.RequestShowTooltip(args.Tooltip, 0);
            }
          }
          break;

        default:
          // Error
          Diagnostics.LogError("Unknown tooltip event type '{0}'", args.EventType);
          break;
      }
    }
    
    /// <summary>
    /// Keeps an anchored box attached to an anchor that moves or resizes while shown.
    /// </summary>
    private void Anchor_GlobalPositionOrSizeChange(bool positionChanged, bool sizeChanged)
    {
      if (this.Shown)
      {
        this.UpdatePosition();
      }
    }

    /// <summary>
    /// Only size changes matter here, since they change the box width, background and clamped
    /// position.
    /// </summary>
    private void BricksTableTransform_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
    {
      if (sizeChanged && this.Shown)
      {
        this.AdjustTooltipSize();
        this.UpdatePosition();
      }
    }
    
    /// <summary>
    /// Runs one step of the binding state machine. A fully Bound state needs no work and returns
    /// early, which is also why the window is shown only once per binding.
    /// </summary>
    internal void Tick()
    {
      if (this.currentTooltipBindingState == BindingState.Unbound
          || this.currentTooltipBindingState == BindingState.Unbinding
          || this.currentTooltipBindingState == BindingState.Bound)
      {
        return;
      }
      
      float deltaTime = Time.deltaTime;
      
      bool waitingForBricksBinding = (this.currentTooltipBindingState & BindingState.WaitingForBricksBinding) != 0;
      bool updating = (this.currentTooltipBindingState & BindingState.Updating) != 0;
      
      if (waitingForBricksBinding)
      {
        this.bindingDelay -= deltaTime;

        // Once the countdown drops below zero, either the existing bricks are rebound or the first
        // binding is tried; a failed first binding unbinds everything.
        if (this.bindingDelay < 0f)
        {
          this.currentTooltipBindingState &= ~BindingState.WaitingForBricksBinding;
          waitingForBricksBinding = false;

          if (updating)
          {
            this.UpdateTooltip();
          }
          else
          {
            if (!this.TryBindCurrentTooltip())
            {
              this.UnbindTooltip();
              return;
            }
          }
        }
      }
      
      if ((this.currentTooltipBindingState & BindingState.WaitingForDelay) != 0)
      {
        this.displayDelay -= deltaTime;

        if (this.displayDelay < 0f)
        {
          this.currentTooltipBindingState &= ~BindingState.WaitingForDelay;
        }
      }
      
      // Checked only after binding has finished. noMoreAsyncs becomes true when a bound
      // TooltipBrick is still not ready, and the flag is cleared only when it stays false.
      if (!waitingForBricksBinding 
         && (this.currentTooltipBindingState & BindingState.WaitingForAsyncs) != 0)
      {
        bool noMoreAsyncs = false;
        
        for (int i = 0, length = currentTooltipBricks.Length; i < length; i++)
        {
          ref var boundBrick = ref currentTooltipBricks.Data[i];
          if (boundBrick.BindingSuccessfull)
          {
            if (boundBrick.Brick is TooltipBrick brick && !brick.IsReady)
            {
              noMoreAsyncs = true;
              break;
            }
          }
        }

        if (!noMoreAsyncs)
        {
          this.currentTooltipBindingState &= ~BindingState.WaitingForAsyncs;
        }
      }
      
      
      // An update is applied only when no delay or async flag is pending. The window visibility
      // then follows whether any brick can be shown.
      bool boundAndUpdated = this.currentTooltipBindingState == (BindingState.Bound | BindingState.Updating);
      
      if (boundAndUpdated)
      {
        this.currentTooltipBindingState &= ~BindingState.Updating;

        bool anyBrick = this.RefreshBricksOrderAndVisibility();
        WindowsUtils.UpdateWindowVisibility(this, anyBrick, false);
        
        if (anyBrick)
        {
          this.AdjustTooltipSize();
          this.UpdatePosition();
        }
      }
      else
      {
        // First display happens when the state equals Bound exactly. Showing the window runs
        // OnBeginShow, which orders bricks and notifies them before the box is sized and placed.
        bool boundAndAtLeastOneBrick = (this.currentTooltipBindingState == BindingState.Bound);
        if (boundAndAtLeastOneBrick)
        {
          WindowsUtils.WindowsService.ShowWindow(this, false);
          this.AdjustTooltipSize();
          this.UpdatePosition();
        }
      }
    }
    #endregion
  }
}
