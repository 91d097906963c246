/*
 * Shows a help overlay that highlights UI components on screen and explains them in a text box.
 * Each help-element definition names targets; every target is matched to visible stamped
 * components, grouped by priority layer, and lower-layer matches that overlap higher-layer ones
 * are dropped before pooled highlights are attached. PostLoad must run before showing because it
 * fetches the databases and services, activates the help action map and subscribes the toggle;
 * PreUnload undoes these steps. Showing disables the camera map, focuses the input control and
 * builds highlights after interactions reset; hiding stops that work, releases every highlight and
 * re-enables the camera map.
 */
using Cyrotor.Framework;
using static Cyrotor.Framework.Application;
using Cyrotor.Framework.Input;
using static Cyrotor.Framework.Input.ActionMapper;
using Cyrotor.Framework.Interactions;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class HelpLayerScreen : UIWindow
  {
    /// <summary>
    /// Highlights attached since the last show, each taken from helpHighlightPool;
    /// ReleaseHighlights hands them back to the pool and empties this list when the window hides.
    /// </summary>
    private List<HelpLayer_AbstractHighlight> currentHighlights = new List<HelpLayer_AbstractHighlight>();
    /// <summary>
    /// Handle returned when the help action map is activated in PostLoad; the name below is kept as
    /// well because PreUnload deactivates the map by name.
    /// </summary>
    private InteractionID helpLayerActionMap = InteractionID.Zero;
    private ActionSubscriptionID helpLayerToggleAction = ActionSubscriptionID.Zero;
    private string helpLayerActionMapName = string.Empty;
    /// <summary>
    /// Receives focus while the window is shown, and its scroll and 2D axis events are forwarded to
    /// the text box.
    /// </summary>
    [SerializeField]
    private Cyrotor.UI.Interactables.UIControl inputControl;
    [SerializeField]
    private UITransform highlightPoolRoot;
    [SerializeField]
    private HelpLayerScreen_TextBox textBox;
    [SerializeField]
    private Transform helpLayerToggleAnchor;
    /// <summary>
    /// Pool of highlight instances keyed by highlight definition; it is loaded in Load with
    /// highlightPoolRoot, filled by GetOrCreateHighlightFor and refilled by ReleaseHighlight.
    /// </summary>
    private DefinitionCollectionPool<HelpLayer_AbstractHighlight, HelpLayerHighlightDefinition> helpHighlightPool;
    private IDatabase<HelpLayerHighlightDefinition> allHighlightDefinitions;
    private IDatabase<HelpLayerElementDefinition> allElementDefinitions;
    private IDatabase<HelpLayerCategoryDefinition> allCategoriesDefinitions;
    private IActionMappingService actionMappingService;
    private IUIResetInteractionService resetInteractionService;
    /// <summary>
    /// Kept so OnBeginHide can stop a reset-and-refresh that is still running when the window
    /// hides.
    /// </summary>
    private UnityCoroutine interactionsResetCoroutine;

    /// <summary>
    /// Read-only access to the serialized toggle anchor transform.
    /// </summary>
    [SerializeField]
    public Transform HelpLayerToggleAnchor
    {
      get
      {
        return this.helpLayerToggleAnchor;
      }
    }

    /// <summary>
    /// The base window handles the event first; only an exit event it did not consume hides this
    /// window, and every other event is passed on by returning false.
    /// </summary>
    public override bool CatchInputEvent(ref Cyrotor.UI.InputEvent inputEvent)
    {
      if (base.CatchInputEvent(ref inputEvent))
        return true;
      if (inputEvent.IsExitEvent())
      {
        WindowsUtils.HideWindow<HelpLayerScreen>(false);
        return true;
      }
      return false;
    }

    /// <summary>
    /// The input control is loaded before the base window, and the scroll handlers are attached
    /// last; Unload detaches them in the reverse order before unloading the pool and the base.
    /// </summary>
    protected override void Load()
    {
      this.inputControl.LoadIfNecessary();
      base.Load();
      this.helpHighlightPool.Load(this.highlightPoolRoot, (System.Action<HelpLayer_AbstractHighlight, HelpLayerHighlightDefinition, ArraySegment<object>>) null, (System.Action<HelpLayer_AbstractHighlight, ArraySegment<object>>) null);
      this.inputControl.MouseScroll += new System.Action<Cyrotor.UI.Interactables.IUIControl, float>(this.InputControl_MouseScroll);
      this.inputControl.AxisUpdate2D += new System.Action<Cyrotor.UI.Interactables.IUIControl, Vector2>(this.InputControl_AxisUpdate2D);
    }

    protected override void Unload()
    {
      this.inputControl.AxisUpdate2D -= new System.Action<Cyrotor.UI.Interactables.IUIControl, Vector2>(this.InputControl_AxisUpdate2D);
      this.inputControl.MouseScroll -= new System.Action<Cyrotor.UI.Interactables.IUIControl, float>(this.InputControl_MouseScroll);
      this.helpHighlightPool.Unload();
      base.Unload();
    }

    /// <summary>
    /// Waits for the base PostLoad, then caches the databases and services the rest of the class
    /// uses without null checks.
    /// </summary>
    protected override IEnumerator PostLoad()
    {
      yield return base.PostLoad();
      this.allHighlightDefinitions = Databases.GetDatabase<HelpLayerHighlightDefinition>(false);
      this.allElementDefinitions = Databases.GetDatabase<HelpLayerElementDefinition>(false);
      this.allCategoriesDefinitions = Databases.GetDatabase<HelpLayerCategoryDefinition>(false);
      this.actionMappingService = Services.GetService<IActionMappingService>();
      this.resetInteractionService = Services.GetService<IUIResetInteractionService>();
      string toggleActionName;
      // Builds at Experimental accessibility or above use the public help map and its shortcut
      // toggle; all others use the internal map and toggle.
      if (Cyrotor.Framework.Application.Version.Accessibility >= VersionAccessibility.Experimental)
      {
        this.helpLayerActionMapName = "Presentation.HelpLayer";
        toggleActionName = "Presentation.HelpLayer.ShortcutToggleHelpLayer";
      }
      else
      {
        this.helpLayerActionMapName = "Presentation.HelpLayer.Internal";
        toggleActionName = "Presentation.HelpLayer.Internal.ToggleHelpLayer";
      }
      this.helpLayerActionMap = this.actionMappingService.Activate(this.helpLayerActionMapName, (ushort) 40, (ushort) 1);
      // The toggle callback is registered for the Started state only, and the returned
      // subscription is what PreUnload unsubscribes.
      this.helpLayerToggleAction = this.actionMappingService.Subscribe(new ActionStateCallback(this.ToggleHelpLayer), new Cyrotor.StaticString(toggleActionName), ActionState.Started);
      this.textBox.PostLoad();
    }

    /// <summary>
    /// The toggle subscription is dropped before its action map is deactivated, and the cached
    /// service and databases are cleared only after both calls that need the service.
    /// </summary>
    protected override void PreUnload()
    {
      this.textBox.PreUnload();
      this.helpLayerToggleAction.Unsubscribe();
      this.actionMappingService.Deactivate(this.helpLayerActionMapName);
      this.actionMappingService = (IActionMappingService) null;
      this.allHighlightDefinitions = (IDatabase<HelpLayerHighlightDefinition>) null;
      this.allElementDefinitions = (IDatabase<HelpLayerElementDefinition>) null;
      this.allCategoriesDefinitions = (IDatabase<HelpLayerCategoryDefinition>) null;
      base.PreUnload();
    }

    /// <summary>
    /// The camera map stays deactivated while the overlay is visible. Highlights are not built
    /// here: a coroutine first waits for every interaction to reset, and any exception it throws is
    /// routed to the exception handler.
    /// </summary>
    protected override void OnBeginShow(bool instant)
    {
      base.OnBeginShow(instant);
      this.actionMappingService.Deactivate("Presentation.Camera");
      this.inputControl.Focus(true);
      this.interactionsResetCoroutine = UnityCoroutine.StartCoroutine((MonoBehaviour) this, new Func<IEnumerator>(this.ResetAllInteractionsThenRefresh), new EventHandler<CoroutineExceptionEventArgs>(this.ResetAllInteractionsThenRefreshExceptionHandler));
    }

    /// <summary>
    /// Stopping the coroutine first prevents a late RefreshHighlights from attaching highlights
    /// after the hide. The text box is unbound before the highlights are detached, and the camera
    /// map is reactivated before the base hide runs.
    /// </summary>
    protected override void OnBeginHide(bool instant)
    {
      if (this.interactionsResetCoroutine?.Coroutine != null)
        this.StopCoroutine(this.interactionsResetCoroutine.Coroutine);
      this.interactionsResetCoroutine = (UnityCoroutine) null;
      this.textBox.Unbind();
      this.ReleaseHighlights();
      this.inputControl.Focus(false);
      this.actionMappingService.Activate("Presentation.Camera", (ushort) 200, (ushort) 1000);
      base.OnBeginHide(instant);
    }

    /// <summary>
    /// Flips the Shown state of the registered HelpLayerScreen window, so the same action opens and
    /// closes it; the action parameters are not used.
    /// </summary>
    private void ToggleHelpLayer(ActionDefinition actionDefinition, ActionState actionState)
    {
      WindowsUtils.UpdateWindowVisibility<HelpLayerScreen>(!WindowsUtils.GetWindow<HelpLayerScreen>().Shown, false);
    }

    /// <summary>
    /// Runs three stages over shared dictionaries: collect matches per target, prune lower-priority
    /// matches covered by higher ones, then attach highlights to what is left.
    /// </summary>
    private void RefreshHighlights()
    {
      Dictionary<HelpLayerPriorityLayer, List<UITarget>> allUITargets = new Dictionary<HelpLayerPriorityLayer, List<UITarget>>();
      Dictionary<UITarget, List<UIComponent>> allTargets = new Dictionary<UITarget, List<UIComponent>>();
      Dictionary<UITarget, HelpLayerElementDefinition> allDefinitions = new Dictionary<UITarget, HelpLayerElementDefinition>();
      this.FindAllHighlights(ref allUITargets, ref allTargets, ref allDefinitions);
      this.RemoveCoveredHighlights(ref allUITargets, ref allTargets);
      this.RefreshHighlights(ref allUITargets, ref allTargets, ref allDefinitions);
    }

    /// <summary>
    /// Walks the definitions in database order; a null ordered array or a null UITargets array
    /// counts as zero entries. Each target records its filtered component matches, its owning
    /// definition and its place in its priority layer's list.
    /// </summary>
    private void FindAllHighlights(ref Dictionary<HelpLayerPriorityLayer, List<UITarget>> allUITargets, ref Dictionary<UITarget, List<UIComponent>> allTargets, ref Dictionary<UITarget, HelpLayerElementDefinition> allDefinitions)
    {
      HelpLayerElementDefinition[] orderedValues = this.allElementDefinitions.GetOrderedValues<HelpLayerElementDefinition>();
      int definitionCount = orderedValues != null ? orderedValues.Length : 0;
      for (int definitionIndex = 0; definitionIndex < definitionCount; ++definitionIndex)
      {
        HelpLayerElementDefinition definition = orderedValues[definitionIndex];
        int targetCount = definition.UITargets?.Length ?? 0;
        for (int targetIndex = 0; targetIndex < targetCount; ++targetIndex)
        {
          ref UITarget uiTarget = ref definition.UITargets[targetIndex];
          List<UIComponent> stampResult = new List<UIComponent>();
          this.FillStampsResearchResult(ref uiTarget, ref stampResult);
          List<UITarget> uiTargetList;
          if (allUITargets.TryGetValue(uiTarget.PriorityLayer, out uiTargetList))
          {
            uiTargetList.Add(uiTarget);
          }
          else
          {
            uiTargetList = new List<UITarget>();
            uiTargetList.Add(uiTarget);
            allUITargets.Add(uiTarget.PriorityLayer, uiTargetList);
          }
          // Dictionary.Add throws ArgumentException if a UITarget equal to one already added
          // appears again, in the same or another definition.
          allTargets.Add(uiTarget, stampResult);
          allDefinitions.Add(uiTarget, definition);
        }
      }
    }

    /// <summary>
    /// Goes from layer 3 down to layer 1; layer 0 is never a covering layer because nothing lies
    /// below it. Because higher layers run first, a layer-2 component removed by a layer-3 target
    /// no longer covers anything in layer 1. Example: a layer-3 component at rect (0,0,100,100)
    /// removes a layer-1 component whose min corner (50,50) lies inside, even though its max corner
    /// (150,150) lies outside.
    /// </summary>
    private void RemoveCoveredHighlights(ref Dictionary<HelpLayerPriorityLayer, List<UITarget>> allUITargets, ref Dictionary<UITarget, List<UIComponent>> allTargets)
    {
      for (int topLayerIndex = 4 - 1; topLayerIndex > 0; --topLayerIndex)
      {
        List<UITarget> uiTargetList;
        if (allUITargets.TryGetValue((HelpLayerPriorityLayer) topLayerIndex, out uiTargetList))
        {
          int count = uiTargetList.Count;
          for (int targetIndex = 0; targetIndex < count; ++targetIndex)
          {
            UITarget target = uiTargetList[targetIndex];
            List<UIComponent> uiComponentList;
            if (allTargets.TryGetValue(target, out uiComponentList))
            {
              int componentCount = uiComponentList.Count;
              for (int componentIndex = 0; componentIndex < componentCount; ++componentIndex)
              {
                Rect globalRect = uiComponentList[componentIndex].UITransform.GlobalRect;
                // The offset is added to a copy of the rect, so it moves the covering area without
                // changing the component's transform.
                if (target.UseCustomOffset)
                {
                  globalRect.position += target.PositionOffset;
                  globalRect.size += target.SizeOffset;
                }
                this.RemoveCoveredHilightsInLowerLayers(ref allUITargets, ref allTargets, ref globalRect, topLayerIndex);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Checks every layer below topLayerIndex. The indexer lookup is valid because
    /// FindAllHighlights adds each target to allTargets and its layer list together. Components are
    /// visited backwards so RemoveAt does not skip the next one.
    /// </summary>
    private void RemoveCoveredHilightsInLowerLayers(ref Dictionary<HelpLayerPriorityLayer, List<UITarget>> allUITargets, ref Dictionary<UITarget, List<UIComponent>> allTargets, ref Rect targetRect, int topLayerIndex)
    {
      for (int layerIndex = topLayerIndex - 1; layerIndex >= 0; --layerIndex)
      {
        List<UITarget> uiTargetList;
        if (allUITargets.TryGetValue((HelpLayerPriorityLayer) layerIndex, out uiTargetList))
        {
          int count = uiTargetList.Count;
          for (int targetIndex = 0; targetIndex < count; ++targetIndex)
          {
            UITarget key = uiTargetList[targetIndex];
            List<UIComponent> uiComponentList = allTargets[key];
            for (int componentIndex = uiComponentList.Count - 1; componentIndex >= 0; --componentIndex)
            {
              UIComponent uiComponent = uiComponentList[componentIndex];
              Rect globalRect = uiComponent.UITransform.GlobalRect;
              if (key.UseCustomOffset)
              {
                globalRect.position += key.PositionOffset;
                globalRect.size += key.SizeOffset;
              }
              // Only the min and max corners of the lower component are tested against the
              // covering rect; a match on either removes it.
              if (targetRect.Contains(globalRect.min) || targetRect.Contains(globalRect.max))
                uiComponentList.RemoveAt(componentIndex);
            }
          }
        }
      }
    }

    /// <summary>
    /// Attaches in ascending layer order, 0 to 3, so lower-priority highlights are added to
    /// currentHighlights before higher ones.
    /// </summary>
    private void RefreshHighlights(ref Dictionary<HelpLayerPriorityLayer, List<UITarget>> allUITargets, ref Dictionary<UITarget, List<UIComponent>> allTargets, ref Dictionary<UITarget, HelpLayerElementDefinition> allDefinitions)
    {
      int layerCount = 4;
      for (int layerIndex = 0; layerIndex < layerCount; ++layerIndex)
      {
        List<UITarget> uiTargetList;
        if (allUITargets.TryGetValue((HelpLayerPriorityLayer) layerIndex, out uiTargetList))
        {
          int count = uiTargetList.Count;
          for (int targetIndex = 0; targetIndex < count; ++targetIndex)
          {
            UITarget key = uiTargetList[targetIndex];
            this.RefreshHighlights(allDefinitions[key], key, allTargets[key]);
          }
        }
      }
    }

    /// <summary>
    /// Takes one highlight from the pool for each remaining component and attaches it with the
    /// element's category, resolved by its element name; for a single-highlight target the loop
    /// stops after the first successful attach.
    /// </summary>
    private void RefreshHighlights(HelpLayerElementDefinition definition, UITarget uiTarget, List<UIComponent> stampResearchResult)
    {
      int count = stampResearchResult.Count;
      for (int index = 0; index < count; ++index)
      {
        UIComponent target = stampResearchResult[index];
        // GetOrCreateHighlightFor returns null when the highlight definition is missing or
        // invalid. That component is then skipped, and ReleaseHighlights still checks for null.
        HelpLayer_AbstractHighlight existingHighlight = this.GetOrCreateHighlightFor(definition, ref uiTarget);
        if ((UnityEngine.Object) existingHighlight == (UnityEngine.Object) null)
          continue;
        HelpLayerCategoryDefinition categoryDefinition = this.allCategoriesDefinitions.GetValue(definition.Category.ElementName);
        existingHighlight.AttachTo(this, ref uiTarget, target, definition, this.textBox, categoryDefinition);
        this.currentHighlights.Add(existingHighlight);
        if (uiTarget.IsSingleHighlight)
          break;
      }
    }

    /// <summary>
    /// Linear scan by distance from each component's global position; the strict comparison keeps
    /// the earlier component on ties, and an empty list returns null.
    /// </summary>
    private UIComponent GetClosestTargetToPosition(List<UIComponent> stampResearchResult, Vector2 position)
    {
      UIComponent closestComponent = (UIComponent) null;
      float closestDistance = float.PositiveInfinity;
      int count = stampResearchResult.Count;
      for (int index = 0; index < count; ++index)
      {
        UIComponent candidate = stampResearchResult[index];
        float distance = Vector2.Distance(candidate.UITransform.GlobalPosition, position);
        if ((double) distance < (double) closestDistance)
        {
          closestComponent = candidate;
          closestDistance = distance;
        }
      }
      return closestComponent;
    }

    /// <summary>
    /// FindStamps fills the list by stamp and tags, then invisible components and those carrying
    /// any blacklisted tag are removed, walking backwards for safe RemoveAt. A single-highlight
    /// target is then reduced to the one component closest to its reference anchor, or to an empty
    /// list if none remain.
    /// </summary>
    private void FillStampsResearchResult(ref UITarget uiTarget, ref List<UIComponent> stampResearchResult)
    {
      UIStampsManager.Instance.FindStamps(uiTarget.Stamp, uiTarget.GUITags, ref stampResearchResult);
      StaticString[] guiTagsBlacklist = uiTarget.GUITagsBlacklist;
      // 1 when the blacklist has at least one tag, 0 when it is null or empty, so the tag lookup
      // is skipped entirely without a blacklist.
      int hasBlacklist = guiTagsBlacklist != null ? (guiTagsBlacklist.Length != 0 ? 1 : 0) : 0;
      for (int index = stampResearchResult.Count - 1; index >= 0; --index)
      {
        UIComponent uiComponent = stampResearchResult[index];
        if (!uiComponent.UITransform.VisibleGlobally || hasBlacklist != 0 && UIStampsManager.Instance.ContainsAnyTags(uiComponent.Stamp.RegistrationId, uiTarget.GUITagsBlacklist))
          stampResearchResult.RemoveAt(index);
      }
      if (!uiTarget.IsSingleHighlight)
        return;
      Vector2 anchorForSelection = this.GetReferenceAnchorForSelection(UIHierarchyManager.Instance.MainFullscreenView.Viewport, uiTarget);
      UIComponent targetToPosition = this.GetClosestTargetToPosition(stampResearchResult, anchorForSelection);
      stampResearchResult.Clear();
      if (!((UnityEngine.Object) targetToPosition != (UnityEngine.Object) null))
        return;
      stampResearchResult.Add(targetToPosition);
    }

    /// <summary>
    /// Maps the anchor to a point on the viewport edges or center; top anchors use yMin and bottom
    /// anchors yMax. Example: for a viewport at (0,0) sized 1920 by 1080, LayoutTopRight gives
    /// (1920,0) and LayoutBottomCenter gives (960,1080). Any other anchor value throws
    /// NotSupportedException.
    /// </summary>
    private Vector2 GetReferenceAnchorForSelection(Rect mainViewport, UITarget uiTarget)
    {
      switch (uiTarget.SingleHighlightReferenceAnchorForSelection)
      {
        case HelpLayerAnchorSpecific.LayoutTopCenter:
          return new Vector2(mainViewport.center.x, mainViewport.yMin);
        case HelpLayerAnchorSpecific.LayoutTopLeft:
          return new Vector2(mainViewport.xMin, mainViewport.yMin);
        case HelpLayerAnchorSpecific.LayoutTopRight:
          return new Vector2(mainViewport.xMax, mainViewport.yMin);
        case HelpLayerAnchorSpecific.LayoutCenter:
          return mainViewport.center;
        case HelpLayerAnchorSpecific.LayoutLeft:
          return new Vector2(mainViewport.xMin, mainViewport.center.y);
        case HelpLayerAnchorSpecific.LayoutRight:
          return new Vector2(mainViewport.xMax, mainViewport.center.y);
        case HelpLayerAnchorSpecific.LayoutBottomCenter:
          return new Vector2(mainViewport.center.x, mainViewport.yMax);
        case HelpLayerAnchorSpecific.LayoutBottomLeft:
          return new Vector2(mainViewport.xMin, mainViewport.yMax);
        case HelpLayerAnchorSpecific.LayoutBottomRight:
          return new Vector2(mainViewport.xMax, mainViewport.yMax);
        default:
          throw new NotSupportedException("Could not find position for reference anchor");
      }
    }

    /// <summary>
    /// Each non-null highlight is detached before it goes back to the pool; the list is cleared
    /// afterwards, so a second call does nothing.
    /// </summary>
    private void ReleaseHighlights()
    {
      int count = this.currentHighlights.Count;
      for (int index = 0; index < count; ++index)
      {
        HelpLayer_AbstractHighlight currentHighlight = this.currentHighlights[index];
        if ((UnityEngine.Object) currentHighlight != (UnityEngine.Object) null)
        {
          currentHighlight.Detach();
          this.ReleaseHighlight(currentHighlight);
        }
      }
      this.currentHighlights.Clear();
    }

    /// <summary>
    /// Three checks, each logging an error and returning null: the target names no highlight
    /// definition, the name is not in the database, or the definition's prefab has no transform.
    /// Only after all pass is an item taken from the pool.
    /// </summary>
    private HelpLayer_AbstractHighlight GetOrCreateHighlightFor(HelpLayerElementDefinition definition, ref UITarget target)
    {
      if (StaticString.IsNullOrEmpty(target.HighlightDefinition.ElementName))
      {
        Cyrotor.UI.Diagnostics.LogError("TutorialElementDefinition '{0}' has no HighlightDefinition!", (object) definition.Name);
        return (HelpLayer_AbstractHighlight) null;
      }
      HelpLayerHighlightDefinition highlightDefinition = this.allHighlightDefinitions.GetValue(target.HighlightDefinition.ElementName);
      if ((UnityEngine.Object) highlightDefinition == (UnityEngine.Object) null)
      {
        Cyrotor.UI.Diagnostics.LogError("TutorialElementDefinition '{0}' / HighlightDefinition '{1}' does not exist", (object) definition.Name, (object) target.HighlightDefinition.ElementName);
        return (HelpLayer_AbstractHighlight) null;
      }
      if ((UnityEngine.Object) highlightDefinition.Prefab.Transform == (UnityEngine.Object) null)
      {
        Cyrotor.UI.Diagnostics.LogError("TutorialElementDefinition '{0}' / HighlightDefinition '{1}''s Prefab is Invalid!", (object) definition.Name, (object) target.HighlightDefinition.ElementName);
        return (HelpLayer_AbstractHighlight) null;
      }
      return this.helpHighlightPool.GetOrCreateItem(highlightDefinition, false);
    }

    private void ReleaseHighlight(HelpLayer_AbstractHighlight highlight)
    {
      this.helpHighlightPool.ReleaseItem(highlight);
    }

    /// <summary>
    /// The refresh waits until ResetAllInteractions finishes, then clears the current UI focus
    /// before searching, so highlights are built from the interface in its reset state.
    /// </summary>
    private IEnumerator ResetAllInteractionsThenRefresh()
    {
      yield return (object) this.resetInteractionService.ResetAllInteractions();
      UIInteractivityManager.Instance.SetFocus((UIControlResponder) null);
      this.RefreshHighlights();
    }

    /// <summary>
    /// Only logs the exception; no highlights are built for that show.
    /// </summary>
    private void ResetAllInteractionsThenRefreshExceptionHandler(object sender, CoroutineExceptionEventArgs e)
    {
      Cyrotor.UI.Diagnostics.LogError(string.Format("Failed to reset all interactions then refresh highlights: {0}", (object) e.Exception));
    }

    /// <summary>
    /// Only the vertical part of the 2D axis scrolls the text box; horizontal movement is ignored.
    /// </summary>
    private void InputControl_AxisUpdate2D(Cyrotor.UI.Interactables.IUIControl control, Vector2 movement)
    {
      this.textBox.Scroll(movement.y);
    }

    /// <summary>
    /// The raw wheel amount is passed unchanged, so wheel and axis input use the same Scroll call.
    /// </summary>
    private void InputControl_MouseScroll(Cyrotor.UI.Interactables.IUIControl control, float scrollAmount)
    {
      this.textBox.Scroll(scrollAmount);
    }
  }
}
