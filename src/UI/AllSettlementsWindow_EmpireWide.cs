/*
 * Shows one empire-wide construction in the settlements window. Bind fills the portrait, title and
 * tooltip target from the info and stores its tile index. Refresh moves the progress gauge. The
 * focus button sends the camera to the stored tile. Load loads the tooltip and button, then
 * attaches the tooltip target and click handler; Unload detaches both.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.WorldGenerator;
using Cyrotor.UI;
using Cyrotor.UI.Extensions;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class AllSettlementsWindow_EmpireWide : UIComponent
  {
    private ConstructibleItemTooltipTarget constructiblePortraitTooltipTarget = new ConstructibleItemTooltipTarget();
    /// <summary>
    /// -1 means no entry is bound. Bind replaces it with the info's tile, and Unbind sets it back.
    /// </summary>
    private int tileIndex = -1;
    [SerializeField]
    private UITransform content;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private ConstructibleItemPortrait constructiblePortrait;
    [SerializeField]
    private UITooltip constructiblePortraitTooltip;
    [SerializeField]
    private LinearGauge progressGauge;
    [SerializeField]
    private UILabel instructions;
    [SerializeField]
    private UIButton focusButton;

    public void Bind(ref EmpireWideConstructionInfo info)
    {
      UIMapper uiMapper = info.Definition.Name.GetUIMapper();
      this.constructiblePortrait.Refresh(info.Definition);
      this.constructiblePortrait.ConstructibleTexture = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Small) ?? UITexture.None;
      // When there is no UI mapper the texture falls back to UITexture.None, which is undefined,
      // so the image slot is hidden rather than drawn empty.
      this.constructiblePortrait.HideConstructibleImage = !this.constructiblePortrait.ConstructibleTexture.IsDefined;
      UILabel titleLabel = this.title;
      string title = uiMapper != null ? uiMapper.Title : (string) null;
      if (title == null)
        title = info.Definition.Name.ToString().ErrorText();
      titleLabel.Text = title;
      this.constructiblePortraitTooltipTarget.Refresh(ref info);
      this.tileIndex = (int) info.TileIndex;
      float textHeight = this.instructions.TextHeightWithMargins;
      float portraitHeight = this.constructiblePortrait.UITransform.Height + this.instructions.Margins.Top + this.instructions.Margins.Bottom;
      // The row is as tall as the larger of the instructions text and the portrait padded by the
      // instructions' margins. For example, text 30 against portrait 32 plus margins 4 and 4 gives
      // 40.
      this.content.Height = UnityEngine.Mathf.Max(textHeight, portraitHeight);
    }

    public void Unbind()
    {
      this.constructiblePortraitTooltipTarget.Clear();
      this.tileIndex = -1;
    }

    public void Refresh(ref EmpireWideConstructionInfo info)
    {
      this.progressGauge.MainValue = (float) info.ProductionInvestedInPercent;
      // The gauge shows the invested share now and that share plus the gain. For example, 40
      // invested and 15 gain gives a next value of 55.
      FixedPoint nextProgressPercent = info.ProductionInvestedInPercent + info.ProductionGainInPercent;
      this.progressGauge.NextValue = (float) nextProgressPercent;
    }

    protected override void Load()
    {
      // Child components are loaded before base.Load and before the tooltip is bound and the click
      // handler attached.
      this.constructiblePortraitTooltip.LoadIfNecessary();
      this.focusButton.LoadIfNecessary();
      base.Load();
      this.constructiblePortraitTooltip.Bind(TooltipUtils.Constructible, (object) this.constructiblePortraitTooltipTarget, (object) null);
      this.focusButton.LeftClick += new Action<IUIButton>(this.FocusButton_LeftClick);
    }

    protected override void Unload()
    {
      // This removes the same handler Load added, so repeated Load and Unload cycles do not stack
      // click handlers.
      this.focusButton.LeftClick -= new Action<IUIButton>(this.FocusButton_LeftClick);
      this.constructiblePortraitTooltip.Unbind(true);
      base.Unload();
    }

    private void FocusButton_LeftClick(IUIButton source)
    {
      Presentation.Presentation.PresentationCameraController.FocusCameraAt(new WorldPosition(this.tileIndex));
    }
  }
}
