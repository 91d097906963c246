/*
 * Converts a narrative event definition into wiki characteristics, or marks it invalid when its
 * category is blacklisted or it is obsolete. For valid events it uses the title and description as
 * name and description and records the image path and the eras. For each choice it records the
 * title, description and translated effects, plus the titles of events that choice can trigger.
 * Trigger variable names are mapped through the property-mapper database, which is cached in a
 * static field on first use, and are passed along with the choice texts. FindParent then scans
 * every narrative event for a choice that triggers this one, to fill the Parent characteristic.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Wiki.Helpers;
using Cyrotor.UI;
using Sirenix.Utilities;

namespace Cyrotor.Mercury.Wiki;

public class NarrativeEventWrapper : ContractWrapper<NarrativeEventDefinition>
{
	/// <summary>
	/// Events in either category are never exported; the check compares the category reference's
	/// element name against these values.
	/// </summary>
	private static StaticString[] categoryBlacklist = new StaticString[2]
	{
		new StaticString("NarrativeEventCategory_Narrator"),
		new StaticString("NarrativeEventCategory_StateShare")
	};

	/// <summary>
	/// Loaded from Databases on the first valid event and reused by every later instance.
	/// </summary>
	private static IDatabase<PropertyMapper> propertyMapperDatabase;

	public override void SetContract(NarrativeEventDefinition narrativeEvent)
	{
		base.SetContract(narrativeEvent);
		// Returns before any media or characteristics are set here, leaving only what the base
		// SetContract added.
		if (System.Linq.Enumerable.Contains(categoryBlacklist, narrativeEvent.Category.ElementName) || narrativeEvent.IsObsolete)
		{
			base.IsValid = false;
			return;
		}
		// Title and description keys are registered as translation values and then used directly
		// as the wrapper's Name and Description.
		UIMappersHelper.SaveTranslationValue(narrativeEvent.Title);
		UIMappersHelper.SaveTranslationValue(narrativeEvent.Description);
		base.Name = narrativeEvent.Title;
		Description = narrativeEvent.Description;
		// Media lists are rebuilt for each event, so MediaPaths and MediasName stay parallel: one
		// entry each when the image is defined, none otherwise.
		MediaPaths = new System.Collections.Generic.List<string>();
		MediasName = new System.Collections.Generic.List<string>();
		UITexture image = narrativeEvent.Image;
		if (image.IsDefined)
		{
			// Removes every "Assets" in the data path and appends the asset path. For example,
			// data path /Game/Assets and asset path Assets/Img/E.png give /Game/Assets/Img/E.png.
			string imagePath = UnityEngine.Application.dataPath.Replace("Assets", string.Empty) + image.AssetPath;
			MediaPaths.Add(imagePath);
			// The name is the title, an underscore and the extension with its dot, e.g.
			// "Event_.png" for title "Event".
			MediasName.Add(Title + "_" + Path.GetExtension(imagePath));
		}
		if (propertyMapperDatabase == null)
		{
			propertyMapperDatabase = Databases.GetDatabase<PropertyMapper>();
		}
		ParentTitle = "NarrativeEvents";
		base.Characteristics.Add("Category", narrativeEvent.Category.ElementName.ToString());
		// Era holds the raw element names. EraReference and EraIndex below come from resolving
		// each reference to its EraDefinition, in the same order.
		base.Characteristics.Add("Era", ListToString(System.Linq.Enumerable.Select(narrativeEvent.EraDefinitions, (DatatableElementReference e) => e.ElementName.ToString())));
		List<string> eraReferences = new List<string>();
		List<int> eraIndexes = new List<int>();
		narrativeEvent.EraDefinitions.ForEach(delegate(DatatableElementReference definition)
		{
			EraDefinition datatableElement = definition.GetDatatableElement<EraDefinition>();
			eraReferences.Add(UIMappersHelper.GetEraReferenceName(datatableElement.name));
			eraIndexes.Add(datatableElement.EraIndex);
		});
		base.Characteristics.Add("EraReference", ListToString(eraReferences));
		base.Characteristics.Add("EraIndex", ListToString(eraIndexes));
		System.Collections.Generic.List<string> choicesTitles = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<string> choicesDescriptions = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<string[]> choicesEffects = new System.Collections.Generic.List<string[]>();
		System.Collections.Generic.List<string> childs = new System.Collections.Generic.List<string>();
		// Names come from the trigger's variables, followed by its signature's declarations. A
		// null anywhere in either chain contributes an empty list instead of throwing.
		System.Collections.Generic.List<string> variableNames = narrativeEvent.Trigger?.SimulationEventTrigger?.Variables?.Select((SimulationEventVariable v) => v.Name).ToList() ?? new System.Collections.Generic.List<string>();
		variableNames.AddRange(narrativeEvent.Trigger?.SimulationEventTrigger?.Signature?.Select((NarrativeEventConsequenceVariableDeclaration s) => s.VariableName) ?? new System.Collections.Generic.List<string>());
		for (int i = 0; i < variableNames.Count; i++)
		{
			string value = variableNames[i];
			// Each name is replaced in place: with the mapper's localization when a property
			// mapper exists under that name, otherwise wrapped in pipes, e.g. Target becomes
			// |Target|.
			PropertyMapper propertyMapper = propertyMapperDatabase.GetValue(new StaticString(value));
			if (propertyMapper != null)
			{
				variableNames[i] = propertyMapper.Localization;
			}
			else
			{
				variableNames[i] = "|" + variableNames[i] + "|";
			}
		}
		foreach (NarrativeEventChoice choice in narrativeEvent.Choices)
		{
			// Title and description are stored as whatever SaveTranslationValue returns when given
			// the choice text together with the mapped variable names.
			choicesTitles.Add(UIMappersHelper.SaveTranslationValue(choice.Title, variableNames));
			choicesDescriptions.Add(UIMappersHelper.SaveTranslationValue(choice.Description, variableNames));
			// One string array is added per choice, so Choices_Effects stays index-aligned with
			// Choices_Title and Choices_Description.
			choicesEffects.Add(SimulationEventEffectHelper.Translate(choice.NarrativeEventEffects.Select((NarrativeEventEffect n) => n.SimulationEventEffect).ToArray(), null));
			// Only the first trigger-narrative-event effect of a choice is followed, and choices
			// without one add no children.
			NarrativeEventEffect narrativeEventEffect = choice.NarrativeEventEffects.FirstOrDefault((NarrativeEventEffect t) => t.SimulationEventEffect is SimulationEventEffect_TriggerNarrativeEvent);
			if (narrativeEventEffect == null)
			{
				continue;
			}
			foreach (SimulationEventEffect_TriggerNarrativeEvent.PossibleConsequence possibleConsequence in (narrativeEventEffect.SimulationEventEffect as SimulationEventEffect_TriggerNarrativeEvent).PossibleConsequences)
			{
				DatatableElementReference narrativeEventDefinition = possibleConsequence.NarrativeEventDefinition;
				// Each possible consequence is looked up by its serialized element name. A choice
				// with three consequences therefore adds three child titles, and duplicates across
				// choices are kept.
				string title = TitleHelper.GetTitle<NarrativeEventDefinition>(new StaticString(narrativeEventDefinition.XmlSerializableElementName));
				childs.Add(title);
			}
		}
		base.Characteristics.Add("Choices_Title", ListToString(choicesTitles));
		base.Characteristics.Add("Choices_Description", ListToString(choicesDescriptions));
		// Serialized as JSON rather than with ListToString because each entry is itself an array
		// of strings.
		base.Characteristics.Add("Choices_Effects", Newtonsoft.Json.JsonConvert.SerializeObject(choicesEffects));
		base.Characteristics.Add("Childs", ListToString(childs));
		// Computing Parent costs a pass over every narrative event and each of its choices.
		base.Characteristics.Add("Parent", FindParent(narrativeEvent));
		base.Characteristics.Add("DLCPrerequisite", narrativeEvent.DlcPrerequisite.DownloadableContent.ToString());
	}

	/// <summary>
	/// Returns the title of the first event, in database order, that has a choice whose first
	/// trigger effect lists this event as a possible consequence. Returns an empty string when no
	/// event does.
	/// </summary>
	private string FindParent(NarrativeEventDefinition narrativeEvent)
	{
		string result = string.Empty;
		foreach (NarrativeEventDefinition item in Databases.GetDatabase<NarrativeEventDefinition>())
		{
			foreach (NarrativeEventChoice choice in item.Choices)
			{
				NarrativeEventEffect narrativeEventEffect = choice.NarrativeEventEffects.FirstOrDefault((NarrativeEventEffect t) => t.SimulationEventEffect is SimulationEventEffect_TriggerNarrativeEvent);
				// Compares each consequence's serialized element name with this event's Name as a
				// string, checking only the first trigger effect per choice, as SetContract does.
				if (narrativeEventEffect != null && (narrativeEventEffect.SimulationEventEffect as SimulationEventEffect_TriggerNarrativeEvent).PossibleConsequences.FindIndex((SimulationEventEffect_TriggerNarrativeEvent.PossibleConsequence c) => c.NarrativeEventDefinition.XmlSerializableElementName == narrativeEvent.Name.ToString()) != -1)
				{
					result = TitleHelper.GetTitle<NarrativeEventDefinition>(item.Name);
				}
			}
			// Stops after the first event that yielded a title; later choices of that same event
			// still run but can only reassign the same title.
			if (!string.IsNullOrEmpty(result))
			{
				break;
			}
		}
		return result;
	}
}
