/*
 * Turns a civic definition into string characteristics for the wiki. These cover its category,
 * per-choice names, descriptions, translated effects and ideology titles and descriptions, plus
 * its prerequisites. Obsolete civics keep only what the base contract sets. For each choice, the
 * first ideological-axis effect selects the left or right side of that axis from the UI mapper.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.Wiki.Helpers;
using Cyrotor.UI;
using Newtonsoft.Json;

namespace Cyrotor.Mercury.Wiki
{
	public class CivicWrapper : ContractWrapper<CivicDefinition>
	{
		private static string[] mediaKeys = new string[2] { "CivicsArtwork", "Tooltip" };

		public override string[] MediaKeys => mediaKeys;

		public override void SetContract(CivicDefinition civic)
		{
			base.SetContract(civic);
			if (civic.IsObsolete)
			{
				return;
			}
			ParentTitle = "Civics";
			List<string> choiceNames = new List<string>();
			List<string> choiceDescriptions = new List<string>();
			List<string[]> choiceEffects = new List<string[]>();
			List<string> ideologyTitles = new List<string>();
			List<string> ideologyDescriptions = new List<string>();
			foreach (CivicChoice choice in civic.Choices)
			{
				// Only choices with UI mapper text add a name and description, but effects are
				// added for every choice. Choices_Effects can therefore be longer than the name
				// lists, so their indexes may not line up.
				if (UIMappersHelper.TryGetDescriptionAndTitle(choice.Name, out var _description, out var title))
				{
					choiceNames.Add(_description);
					choiceDescriptions.Add(title);
				}
				string[] effects = SimulationEventEffectHelper.Translate(choice.SimulationEventEffects);
				SimulationEventEffect_ModifyIdeologicalAxis simulationEventEffect_ModifyIdeologicalAxis = choice.SimulationEventEffects.Where((SimulationEventEffect s) => s is SimulationEventEffect_ModifyIdeologicalAxis).FirstOrDefault() as SimulationEventEffect_ModifyIdeologicalAxis;
				if (simulationEventEffect_ModifyIdeologicalAxis != null)
				{
					IdeologicalAxisUIMapper ideologicalAxisUIMapper = Databases.GetDatabase<UIMapper>().GetValue(new StaticString(simulationEventEffect_ModifyIdeologicalAxis.IdeologicalAxisReference.ElementName)) as IdeologicalAxisUIMapper;
					string ideologyTitle;
					string ideologyDescription;
					// A negative delta picks the axis's left side. Zero or positive picks the
					// right.
					if (simulationEventEffect_ModifyIdeologicalAxis.Delta < 0)
					{
						ideologyTitle = ideologicalAxisUIMapper.LeftTitle;
						ideologyDescription = ideologicalAxisUIMapper.LeftDescription;
					}
					else
					{
						ideologyTitle = ideologicalAxisUIMapper.RightTitle;
						ideologyDescription = ideologicalAxisUIMapper.RightDescription;
					}
					UIMappersHelper.SaveTranslationValue(ideologyTitle);
					UIMappersHelper.SaveTranslationValue(ideologyDescription);
					// Ideology lists only grow for choices that carry an axis effect, so they need
					// not align with the choice lists.
					ideologyTitles.Add(ideologyTitle);
					ideologyDescriptions.Add(ideologyDescription);
				}
				choiceEffects.Add(effects);
			}
			// The return value is ignored, and Category receives whatever the out parameter holds.
			UIMappersHelper.TryGetDescriptionAndTitle(civic.Category.ElementName, out var _description2, out var title2);
			base.Characteristics.Add("Category", _description2);
			base.Characteristics.Add("Choices_Name", ListToString(choiceNames));
			base.Characteristics.Add("Choices_Description", ListToString(choiceDescriptions));
			// Serialized as JSON to keep each choice's effects as its own array, e.g.
			// [["a","b"],["c"]].
			base.Characteristics.Add("Choices_Effects", JsonConvert.SerializeObject(choiceEffects));
			base.Characteristics.Add("Choices_Ideology_Title", ListToString(ideologyTitles));
			base.Characteristics.Add("Choices_Ideology_Description", ListToString(ideologyDescriptions));
			base.Characteristics.Add("Prerequisite_ValidNecessaryChoice", ListToString(civic.CivicPrerequisite.ValidNecessaryChoiceNames));
			base.Characteristics.Add("Prerequisite_NecessaryCivic", civic.CivicPrerequisite.NecessaryCivicReference.ElementName.ToString());
			base.Characteristics.Add("Prerequisite_ValidForbiddenChoice", ListToString(civic.CivicPrerequisite.ValidForbiddenChoiceNames));
			base.Characteristics.Add("Prerequisite_ForbiddenCivic", civic.CivicPrerequisite.ForbiddenCivicReference.ElementName.ToString());
			base.Characteristics.Add("DLCPrerequisite", civic.DlcPrerequisite.DownloadableContent.ToString());
		}
	}
}
