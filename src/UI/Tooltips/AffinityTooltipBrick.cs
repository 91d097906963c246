/*
 * Fills the affinity tooltip from a target that provides a gameplay orientation, using the
 * AffinityUIMapper found for that orientation value to set the active ability description and the
 * active and passive ability names.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
  public class AffinityTooltipBrick : TooltipBrick
  {
    [SerializeField]
    private UILabel activeLabel;
    [SerializeField]
    private HorizontalTextSeparator activeTextSeparator;
    [SerializeField]
    private HorizontalTextSeparator passiveTextSeparator;

    protected override bool Bind(string message, object target, object context)
    {
      // Any other target type returns false before any label is touched.
      if (!(target is IGameplayOrientationProvider orientationProvider))
        return false;
      GameplayOrientation gameplayOrientation = orientationProvider.GameplayOrientation;
      if (gameplayOrientation == GameplayOrientation.None || gameplayOrientation == GameplayOrientation.None)
        return false;
      // A missing mapper also returns false and leaves the labels with the text they already held.
      AffinityUIMapper enumUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<AffinityUIMapper>((System.Enum) gameplayOrientation);
      if ((UnityEngine.Object) enumUiMapper == (UnityEngine.Object) null)
        return false;
      this.activeLabel.Text = enumUiMapper.ActiveAbilityDescription;
      this.activeTextSeparator.Text = enumUiMapper.ActiveAbilityName;
      this.passiveTextSeparator.Text = enumUiMapper.PassiveAbilityName;
      return true;
    }
  }
}
