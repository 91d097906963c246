  /*
   * Fills a label and its tooltip with the left or right title of an ideological axis, taken from
   * that axis's UI mapper. When the mapper or a field is missing, error text is used instead. The
   * tooltip is bound once in Load to a single data object that Bind later rewrites, so a rebind
   * updates the tooltip without binding it again.
   */
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.UI;
  using Cyrotor.UI.Interactables;
  using Cyrotor.UI.Renderers;
  using UnityEngine;
  using Cyrotor.Mercury.UI.Tooltips;

  namespace Cyrotor.Mercury.UI
  {
    public class MinorFactionIdeologiesPanel_OrientationItem : UIComponent
    {
      [SerializeField]
      private FramedText label;
      [SerializeField]
      private UITooltip tooltip;

      /// <summary>
      /// Created by the initializer and left out of Unity serialization; it is the object the
      /// tooltip reads from.
      /// </summary>
      [System.NonSerialized]
      private TitleAndDescription tooltipTarget = new TitleAndDescription();

      public void Bind(ref IdeologicalAxisInfo axisInfo, bool isLeft)
      {
        // The ?? fallbacks below also apply when the mapper exists but the chosen title or
        // description is null.
        IdeologicalAxisUIMapper UIMapper = Utils.DataUtils.GetUIMapper<IdeologicalAxisUIMapper>(axisInfo.AxisName);
        if (isLeft)
        {
          ((FramedText) label).Text = (UIMapper?.LeftTitle ?? Utils.TextUtils.ErrorText($"{axisInfo.AxisName} Left"));
          this.tooltipTarget.Title = UIMapper?.LeftTitle ?? Utils.TextUtils.ErrorText("Missing UIMapper");
          this.tooltipTarget.Description = UIMapper?.LeftDescription ?? Utils.TextUtils.ErrorText($"Missing IdeologicalAxisUIMapper: '{axisInfo.AxisName}'");
          this.tooltipTarget.DebugInfo = $"{axisInfo.AxisName} : Left";
        }
        else
        {
          ((FramedText) label).Text = (UIMapper?.RightTitle ?? Utils.TextUtils.ErrorText($"{axisInfo.AxisName} Right"));
          this.tooltipTarget.Title = UIMapper?.RightTitle ?? Utils.TextUtils.ErrorText("Missing UIMapper");
          this.tooltipTarget.Description = UIMapper?.RightDescription ?? Utils.TextUtils.ErrorText($"Missing IdeologicalAxisUIMapper: '{axisInfo.AxisName}'");
          this.tooltipTarget.DebugInfo = $"{axisInfo.AxisName} : Right";
        }
        ((UIComponent) label).UITransform.VisibleSelf = true;
      }

      /// <summary>
      /// Only hides the label; the tooltip data keeps its last values until Unload clears it.
      /// </summary>
      public void Unbind() => ((UIComponent) label).UITransform.VisibleSelf = false;

      protected override void Load()
      {
        base.Load();
        tooltip.Bind(Mercury.UI.Helpers.TooltipUtils.TitleAndDescription, this.tooltipTarget);
      }

      protected override void Unload()
      {
        // The shared data is cleared before the tooltip is unbound.
        this.tooltipTarget.Clear();
        tooltip.Unbind();
        base.Unload();
      }
    }
  }
