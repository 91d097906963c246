/*
 * Serializable struct that keeps style tags in a UIReactivityState and pushes them to the listed
 * components that implement IUIStyleTarget. Reload loads the listeners and rebuilds styleTargets.
 * Unload drops the targets, after which ApplyTags does nothing. Tag edits can be batched with
 * apply false and then applied once. As a struct, it keeps tag changes only when it is called
 * through the field itself, not through a copy.
 */
namespace Cyrotor.Mercury.UI
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Styles.Scene;
  using UnityEngine;

  [Serializable]
  public struct StyleAdditionalTagListeners
  {
    [SerializeField]
    [SuppressMessage("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly")]
    private UIComponent[] listeners;
    [NonSerialized]
    private IUIStyleTarget[] styleTargets;
    private UIReactivityState currentReactivityState;

    public void Reload()
    {
      int listenerCount = this.listeners != null ? this.listeners.Length : 0;
      for (int index = 0; index < listenerCount; ++index)
        this.listeners[index]?.LoadIfNecessary();
      this.RefreshList();
    }

    public void Unload() => this.styleTargets = (IUIStyleTarget[]) null;

    public void SetTags(StaticString[] tags, bool instant = false)
    {
      // Replaces the whole tag set, unlike AddTag and AddTags, which add to it.
      this.currentReactivityState.Clear();
      this.currentReactivityState.Add(tags);
      this.ApplyTags(instant);
    }

    public void AddTag(StaticString tag, bool apply = true, bool instant = false)
    {
      this.currentReactivityState.Add(tag);
      if (!apply)
        return;
      this.ApplyTags(instant);
    }

    public void AddTags(StaticString[] tags, bool apply = true, bool instant = false)
    {
      this.currentReactivityState.Add(tags);
      if (!apply)
        return;
      this.ApplyTags(instant);
    }

    public void ClearTags(bool apply = true, bool instant = false)
    {
      this.currentReactivityState.Clear();
      if (!apply)
        return;
      this.ApplyTags(instant);
    }

    public void ApplyTags(bool instant = false)
    {
      int targetCount = this.styleTargets != null ? this.styleTargets.Length : 0;
      for (int index = 0; index < targetCount; ++index)
      {
        // The target at an index is updated only when the listener at the same index is set and
        // Loaded.
        UIComponent listener = this.listeners[index];
        if (!((UnityEngine.Object) listener == (UnityEngine.Object) null) && ((UIBehaviour) listener).Loaded)
          this.styleTargets[index]?.StyleController.SetAdditionalTags(ref this.currentReactivityState, instant);
      }
    }

    private void RefreshList()
    {
      int styleTargetCount = 0;
      int length = this.listeners != null ? this.listeners.Length : 0;
      // The array is allocated at the full listener count and filled in order with listeners that
      // are style targets (null entries fail the type test), then shrunk. Example: three listeners
      // where only the first and third are targets give a count of 2, so the array is resized from
      // 3 to 2.
      this.styleTargets = new IUIStyleTarget[length];
      for (int index = 0; index < length; ++index)
      {
        if (this.listeners[index] is IUIStyleTarget listener)
          this.styleTargets[styleTargetCount++] = listener;
      }
      if (styleTargetCount == length)
        return;
      Array.Resize<IUIStyleTarget>(ref this.styleTargets, styleTargetCount);
    }
  }
}
