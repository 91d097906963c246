/*
 * Fills one slot of a settlement's resource list with an access count, a picture styled as
 * strategic or luxury, and a tooltip. Load binds the tooltip once to a private target object.
 * Refresh then rewrites that target in place, so the tooltip picks up each refresh without being
 * bound again. Clear hides the slot and drops the definition until the next Refresh shows it
 * again.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  using System;
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.Mercury.UI.Tooltips;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Renderers;
  using UnityEngine;

  public class SettlementResourceItem : UIComponent
  {
    /// <summary>
    /// Not serialized, so each instance keeps its own target from the field initializer; from Load
    /// on, the tooltip reads this object.
    /// </summary>
    [NonSerialized]
    private TooltipTarget tooltipTarget = new TooltipTarget();

    [SerializeField]
    private UILabel count;

    [SerializeField]
    private UIImage picto;

    [SerializeField]
    private UITooltip tooltip;

    [SerializeField]
    private string strategicPictoStyleName = string.Empty;

    [SerializeField]
    private string luxuryPictoStyleName = string.Empty;

    /// <summary>
    /// One-element buffer reused to pass the chosen style name to the picto.
    /// </summary>
    private string[] workingStyleNames = new string[1];

    //--

    public void Refresh(ResourceType resourceType, FixedPoint numberOfAccesses)
    {
      this.count.Text = numberOfAccesses.Format();

      ResourceDefinition resourceDefinition = GameUtils.Resources.GetDefinition(resourceType);
      if (resourceDefinition != null)
      {
        ref EmpireInfo empireInfo = ref GameUtils.GetCurrentEmpireInfo();
        UIMapper uiMapper = GameUtils.Resources.GetUIMapper(resourceType, ref empireInfo);
        this.picto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
        this.tooltipTarget.Title = uiMapper?.Title ?? resourceDefinition.Name.ToString();
        this.tooltipTarget.Description = uiMapper?.Description ?? TextUtils.ErrorText("Missing UIMapper");
        this.tooltipTarget.DebugInfo = resourceDefinition.Name.ToString();
        // Any definition that is not strategic gets the luxury picto style.
        this.workingStyleNames[0] = resourceDefinition is StrategicResourceDefinition ? this.strategicPictoStyleName : this.luxuryPictoStyleName;
        this.picto.StyleController.SetStyleNames(this.workingStyleNames);
      }
      else
      {
        // Without a definition, the enum name and an error message fill the tooltip and no picture
        // is shown.
        this.picto.Texture = UITexture.None;
        this.tooltipTarget.Title = resourceType.ToString();
        this.tooltipTarget.Description = TextUtils.ErrorText($"Missing ResourceDefinition {resourceType}");
        this.tooltipTarget.DebugInfo = string.Empty;
      }

      this.tooltipTarget.ResourceDefinition = resourceDefinition;
      // Refresh always shows the slot, undoing an earlier Clear.
      this.UITransform.VisibleSelf = true;
    }

    public void Clear()
    {
      this.tooltipTarget.ResourceDefinition = null;
      this.UITransform.VisibleSelf = false;
    }

    protected override void Load()
    {
      base.Load();
      this.tooltip.Bind(this.tooltipTarget);
    }

    protected override void Unload()
    {
      this.tooltip.Unbind();
      base.Unload();
    }

    private class TooltipTarget : TitleAndDescription, IResourceDefinitionProvider
    {
      public ResourceDefinition ResourceDefinition;

      /// <summary>
      /// Exposes the public field through the provider interface that the tooltip reads.
      /// </summary>
      ResourceDefinition IResourceDefinitionProvider.ResourceDefinition => this.ResourceDefinition;
    }
  }
}
