/*
 * Builds wiki characteristics for a tenet, or marks it invalid when it is obsolete. It records the
 * tier's follower threshold formula and index when the tier reference resolves, and the DLC
 * prerequisite. Its Effects list merges descriptor translations with one generated translation key
 * per cached cost-modifier translation.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki;

public class TenetWrapper : ContractWrapper<TenetDefinition>
{
	private static string[] mediaKeys = new string[3] { "ReligionPicto", "TenetScreenItemBackground", "Picto" };

	public override string[] MediaKeys => mediaKeys;

	public override void SetContract(TenetDefinition tenet)
	{
		base.SetContract(tenet);
		ParentTitle = "Tenets";
		// Obsolete tenets stop here with only the base data and the parent title set, since
		// ParentTitle is assigned before this check.
		if (tenet.IsObsolete)
		{
			base.IsValid = false;
			return;
		}
		TenetTierDefinition datatableElement = tenet.TierReference.GetDatatableElement<TenetTierDefinition>();
		// An unresolved tier reference simply omits both Tier characteristics.
		if (datatableElement != null)
		{
			base.Characteristics.Add("Tier_FollowerThreshold", RpnHelper.GetRpnFromKey(datatableElement.FollowersThresholdRpnReference.ElementName));
			base.Characteristics.Add("Tier_Index", datatableElement.Tier.ToString());
		}
		List<string> descriptorEvaluationTranslation = DescriptorHelper.GetDescriptorEvaluationTranslation(tenet.DescriptorReferences, tenet.Name);
		foreach (DatatableElementReference costModifierReference in tenet.CostModifierReferences)
		{
			CostModifierEvaluation costModifierEvaluation = costModifierReference.GetDatatableElement<CostModifierEvaluation>();
			// A missing cost-modifier evaluation counts as zero translations.
			int translationCount = costModifierEvaluation?.TranslationCache.Length ?? 0;
			for (int i = 0; i < translationCount; i++)
			{
				// Keys combine tenet name, modifier name and index, e.g. TenetA_ModX_0 and
				// TenetA_ModX_1 for two cached translations.
				string translationKey = $"{tenet.Name}_{costModifierReference.ElementName}_{i}";
				UIMappersHelper.SaveTranslationValue(translationKey, costModifierEvaluation.TranslationCache[i]);
				descriptorEvaluationTranslation.Add(translationKey);
			}
			if (translationCount == 0)
			{
				// Modifiers with nothing to translate still appear in Effects, as a placeholder
				// prefixed with NOTRANSLATION_.
				descriptorEvaluationTranslation.Add("NOTRANSLATION_" + costModifierReference.ElementName);
			}
		}
		base.Characteristics.Add("Effects", ListToString(descriptorEvaluationTranslation));
		base.Characteristics.Add("DLCPrerequisite", tenet.DlcPrerequisite.DownloadableContent.ToString());
	}
}
