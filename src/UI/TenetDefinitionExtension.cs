/*
 * Builds one text for a tenet's effects, with the descriptor translations first and the cost
 * modifier translations after them. Both are appended into a shared builder that is cleared at
 * each call, and ToString returns a new string, so earlier results stay unchanged.
 */
using Cyrotor.Mercury.Data.Simulation;
using System.Text;

namespace Cyrotor.Mercury.UI
{
  public static class TenetDefinitionExtension
  {
    private static StringBuilder translation = new StringBuilder();

    public static string TranslateEffects(this TenetDefinition tenetDefinition)
    {
      translation.Clear();

      Utils.FormatUtils.TranslateDescriptorsFromCache(tenetDefinition.DescriptorReferences, ref translation);
      Utils.FormatUtils.TranslateCostModifiersFromCache(tenetDefinition.CostModifierReferences, ref translation);

      return translation.ToString();
    }
  }
}
