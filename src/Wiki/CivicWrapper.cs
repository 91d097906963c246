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

		/// <summary>
		/// Obsolete civics keep the base contract but get no characteristics.
		/// </summary>
		public override void SetContract(CivicDefinition civic)
		{
			base.SetContract(civic);
			if (civic.IsObsolete)
			{
				return;
			}
			ParentTitle = "Civics";
			List<string> list = new List<string>();
			List<string> list2 = new List<string>();
			List<string[]> list3 = new List<string[]>();
			List<string> list4 = new List<string>();
			List<string> list5 = new List<string>();
			foreach (CivicChoice choice in civic.Choices)
			{
				// Choices without a title or description are skipped in the names lists only, so
				// those lists can be shorter than the effect list.
				if (UIMappersHelper.TryGetDescriptionAndTitle(choice.Name, out var _description, out var title))
				{
					list.Add(_description);
					list2.Add(title);
				}
				string[] item = SimulationEventEffectHelper.Translate(choice.SimulationEventEffects);
				// Only the first ideological-axis effect of each choice is used; a negative delta
				// selects the left side of the axis, otherwise the right.
				SimulationEventEffect_ModifyIdeologicalAxis simulationEventEffect_ModifyIdeologicalAxis = choice.SimulationEventEffects.Where((SimulationEventEffect s) => s is SimulationEventEffect_ModifyIdeologicalAxis).FirstOrDefault() as SimulationEventEffect_ModifyIdeologicalAxis;
				if (simulationEventEffect_ModifyIdeologicalAxis != null)
				{
					IdeologicalAxisUIMapper ideologicalAxisUIMapper = Databases.GetDatabase<UIMapper>().GetValue(new StaticString(simulationEventEffect_ModifyIdeologicalAxis.IdeologicalAxisReference.ElementName)) as IdeologicalAxisUIMapper;
					string text;
					string text2;
					if (simulationEventEffect_ModifyIdeologicalAxis.Delta < 0)
					{
						text = ideologicalAxisUIMapper.LeftTitle;
						text2 = ideologicalAxisUIMapper.LeftDescription;
					}
					else
					{
						text = ideologicalAxisUIMapper.RightTitle;
						text2 = ideologicalAxisUIMapper.RightDescription;
					}
					UIMappersHelper.SaveTranslationValue(text);
					UIMappersHelper.SaveTranslationValue(text2);
					list4.Add(text);
					list5.Add(text2);
				}
				list3.Add(item);
			}
			// The return value is ignored, so the category may be added unresolved.
			UIMappersHelper.TryGetDescriptionAndTitle(civic.Category.ElementName, out var _description2, out var title2);
			base.Characteristics.Add("Category", _description2);
			base.Characteristics.Add("Choices_Name", ListToString(list));
			base.Characteristics.Add("Choices_Description", ListToString(list2));
			// Effects are serialised as JSON, one string array per choice, keeping per-choice
			// grouping.
			base.Characteristics.Add("Choices_Effects", JsonConvert.SerializeObject(list3));
			base.Characteristics.Add("Choices_Ideology_Title", ListToString(list4));
			base.Characteristics.Add("Choices_Ideology_Description", ListToString(list5));
			base.Characteristics.Add("Prerequisite_ValidNecessaryChoice", ListToString(civic.CivicPrerequisite.ValidNecessaryChoiceNames));
			base.Characteristics.Add("Prerequisite_NecessaryCivic", civic.CivicPrerequisite.NecessaryCivicReference.ElementName.ToString());
			base.Characteristics.Add("Prerequisite_ValidForbiddenChoice", ListToString(civic.CivicPrerequisite.ValidForbiddenChoiceNames));
			base.Characteristics.Add("Prerequisite_ForbiddenCivic", civic.CivicPrerequisite.ForbiddenCivicReference.ElementName.ToString());
			base.Characteristics.Add("DLCPrerequisite", civic.DlcPrerequisite.DownloadableContent.ToString());
		}
	}
}
