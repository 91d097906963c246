/*
 * Base for an end-game entry whose show animation and tooltip go together. ShowItem binds the
 * tooltip to tooltipTarget and then either jumps the animation to its end or plays it from the
 * start. HideItem pauses a running show, rewinds it and unbinds the tooltip, and Load and Unload
 * both call it, so the item starts and ends hidden. RegisterEventTrigger exposes the show
 * animator's events to the owner.
 */
using System;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Bindings;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
  public class EndGameAvatarPresentationPanel_AnimatedItem : UIComponent
  {
    [UnityEngine.SerializeField]
    private UITooltip tooltip;
    [UnityEngine.SerializeField]
    private UIAnimatorComponent animationShow;
    /// <summary>
    /// Subclasses fill this before ShowItem, which binds it as the tooltip's data.
    /// </summary>
    protected TitleAndDescription tooltipTarget = new TitleAndDescription();

    public void RegisterEventTrigger(
      Action<UIAnimatorComponent, StaticString> action)
    {
      this.animationShow.EventTrigger += action;
    }

    public void UnregisterEventTrigger(
      Action<UIAnimatorComponent, StaticString> action)
    {
      this.animationShow.EventTrigger -= action;
    }

    public void ShowItem(bool instant = false)
    {
      this.tooltip.Bind(TooltipUtils.TitleAndDescription, (object) this.tooltipTarget);
      if (instant)
      {
        this.animationShow.ResetToEnd(true);
      }
      else
      {
        this.animationShow.ResetToBeginning(false);
        this.animationShow.Play();
      }
    }

    public void HideItem()
    {
      if (this.animationShow.InProgress)
        this.animationShow.Pause();
      this.animationShow.ResetToBeginning(true);
      this.tooltip.Unbind(true);
    }

    protected override void Load()
    {
      this.animationShow.LoadIfNecessary();
      base.Load();
      this.HideItem();
    }

    protected override void Unload()
    {
      this.HideItem();
      base.Unload();
    }
  }
}
