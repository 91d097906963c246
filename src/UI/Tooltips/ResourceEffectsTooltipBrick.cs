/*
 * A tooltip brick that asks for a resource's effects through a pooled request. It shows the
 * resource's normal effects, its wondrous effects and a hint about the wondrous ones.
 * TryBindRequest fills the request with the target's resource definition, and BindRequestedData
 * turns the returned effect sets into text through the shared GameUtils.StringBuilder.
 */
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
  using Cyrotor;
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.UI;
  using Cyrotor.UI.Renderers;
  using System.Runtime.CompilerServices;
  using UnityEngine;

  public class ResourceEffectsTooltipBrick : RequestAsyncTooltipBrick<RequestResourceEffectEvaluation>
  {
    [SerializeField]
    private UILabel effects;
    [SerializeField]
    private UITransform wondrousGroup;
    [SerializeField]
    private UILabel wondrousEffects;
    [SerializeField]
    private UILabel wondrousHint;

    protected override bool TryBindRequest(
      string message,
      object target,
      object context,
      RequestResourceEffectEvaluation request)
    {
      ResourceDefinition resourceDefinition = (ResourceDefinition) null;
      if (target is IResourceDefinitionProvider definitionProvider)
        resourceDefinition = definitionProvider.ResourceDefinition;
      // A target without a definition, or whose definition is a destroyed Unity object (which
      // compares equal to null), rejects the request; the base class then returns the request to
      // the pool.
      if ((UnityEngine.Object) resourceDefinition == (UnityEngine.Object) null)
        return false;
      // The request is cleared first because it may come from the pool still holding data from an
      // earlier bind.
      request.Clear();
      request.ResourceDefinition = resourceDefinition;
      return true;
    }

    protected override bool BindRequestedData(RequestResourceEffectEvaluation request)
    {
      GameUtils.StringBuilder.Clear();
      request.Effects.BuildEffectsString(GameUtils.StringBuilder);
      this.effects.Text = GameUtils.StringBuilder.ToString();
      bool hasEffects = GameUtils.StringBuilder.Length > 0;
      // Each effect section shows only when it produced text.
      this.effects.UITransform.VisibleSelf = hasEffects;
      GameUtils.StringBuilder.Clear();
      request.WondrousEffects.BuildEffectsString(GameUtils.StringBuilder);
      this.wondrousEffects.Text = GameUtils.StringBuilder.ToString();
      bool hasWondrousEffects = GameUtils.StringBuilder.Length > 0;
      this.wondrousGroup.VisibleSelf = hasWondrousEffects;
      GameUtils.StringBuilder.Clear();
      if (hasWondrousEffects)
      {
        GameUtils.StringBuilder.Clear();
        int ownerEmpireIndex = request.WondrousOwnerEmpireIndex;
        // With an owner empire, the hint names that empire. Otherwise it lists four requirement
        // values in order: deposits exploited for supremacy, total deposits, deposits exploited
        // now, and the technology title.
        if (ownerEmpireIndex >= 0)
        {
          string str = GameUtils.GetEmpireName(ownerEmpireIndex, EmpireColor.Primary, false, false);
          TextUtils.StartLocalize("%ResourceEffectsTooltipBrickWondrousOwnedDescription", 1).AddParam(str, false).Translate(GameUtils.StringBuilder, str + " benefit from the Wondrous Effects of this Luxury Resource.");
        }
        else
          TextUtils.StartLocalize("%ResourceEffectsTooltipBrickWondrousHintDescription", 4).AddParam(FormatUtils.FormatAmount(request.NumberOfExploitedDepositForSupremacy, false, Rounding.Round0, false, 0, false), false).AddParam(FormatUtils.FormatAmount(request.TotalNumberOfDeposit, false, Rounding.Round0, false, 0, false), false).AddParam(FormatUtils.FormatAmount(request.NumberOfExploitedDeposit, false, Rounding.Round0, false, 0, false), false).AddParam(DataUtils.GetLocalizedTitle(request.WondrousTechnologyName), false).FormatAllParamsAsVariables().Translate(GameUtils.StringBuilder, "You must exploit at least {0}/{1} deposits of this type (current: {2}) and research the {3} technology to upgrade this resource's effects.");
        // The hint text is set only when wondrous effects exist.
        this.wondrousHint.Text = GameUtils.StringBuilder.ToString();
        GameUtils.StringBuilder.Clear();
      }
      // The tooltip shows when either effect section has text.
      return hasEffects | hasWondrousEffects;
    }
  }
}
