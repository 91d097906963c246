/*
 * Base for UI rows that display one game option. Bind stores the option, its UI flags and the
 * client that receives changes, and fills the optional title and tooltip from the mapper. The
 * subclasses shown call the base Bind first and then wire their own control, and they call the
 * base Refresh before showing the current value. Refresh reads the option's visibility to show or
 * hide the row and to decide whether it can be edited.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Options;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
  public abstract class OptionItem : UIComponent
  {
    [UnityEngine.SerializeField]
    [UnityEngine.Tooltip("Optional")]
    protected UILabel title;

    [UnityEngine.SerializeField]
    [UnityEngine.Tooltip("Optional")]
    protected UITooltip titleTooltip;

    private OptionUIMapper.Flags optionFlags;
    protected IGameOption option;
    protected IGameOptionClient optionClient;

    public IGameOption GameOption => option;
    public OptionUIMapper.Flags OptionFlags => optionFlags;

    public virtual void Bind(IGameOption option, OptionUIMapper optionUIMapper, IGameOptionClient optionClient = null)
    {
      this.option = option;
      this.optionFlags = optionUIMapper.OptionFlags;
      this.optionClient = optionClient;

      if (this.title != null)
      {
        this.title.Text = optionUIMapper.Title;
      }
      if (this.titleTooltip != null)
      {
        this.titleTooltip.Message = optionUIMapper.Description;
      }
    }

    /// <summary>
    /// After Unbind the option is null, so Refresh must not run until the next Bind.
    /// </summary>
    public virtual void Unbind()
    {
      this.optionFlags = OptionUIMapper.Flags.None;
      this.option = null;
      this.optionClient = null;
    }

    public virtual void Refresh(bool isReadonly = false)
    {
      OptionVisibilityState visibleState = this.option.GetOptionVisibility();
      UITransform.VisibleSelf = VisibilityHelper.IsShown(visibleState);
      // Interactivity is updated only while the row is shown, so a hidden row keeps its previous
      // interactive state. A read-only refresh or a visibility that is not valid makes a shown row
      // non-interactive.
      if (UITransform.VisibleSelf)
      {
        UITransform.InteractiveSelf = !isReadonly && VisibilityHelper.IsValid(visibleState);
      }
    }
  }
}
