/*
 * Describes repeatables for the wiki on top of ConstructibleWrapper. It collects the "Small" and
 * "Tooltip" images and adds the RPN-derived additional cost.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki
{
  public class RepeatableWrapper : ConstructibleWrapper<RepeatableDefinition>
  {
    public override string[] MediaKeys => mediaKeys;

    static string[] mediaKeys = new string[] { "Small", "Tooltip" };

    public override void SetContract(RepeatableDefinition repeatable)
    {
      this.ParentTitle = "Repeatables";
      this.IsValid = true;
      this.Ignore = false;

      base.SetContract(repeatable);
      // Added after the base call, because that call installs a new Characteristics dictionary.
      this.Characteristics.Add(
        "AdditionalCost",
        RpnHelper.GetRpnFromKey(repeatable.AdditionalCostRpnReference.ElementName)
        );
    }
  }
}
