/*
 * Finds UI mappers in game databases and collects localized texts for the wiki export. The lookups
 * cache each database in a static field on first use. The SaveTranslationValue overloads translate
 * a text or accept one from the caller, format it and record it in a static key-to-text
 * dictionary, then return the key so exported data can refer to the text by key. DumpLocalisation
 * later turns that dictionary into contracts tagged with the current language and empties it. The
 * translating methods call Initialize when no localization service is held, and Initialize loads
 * SelectedLanguageCode and clears the dictionary, so the code must be set before the first
 * translation.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Graphics.Font;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;
using Cyrotor.UI.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using TechnologyDefinition = Cyrotor.Mercury.Data.Simulation.TechnologyDefinition;

namespace Cyrotor.Mercury.Wiki.Helpers
{
    public static class UIMappersHelper
    {
        /// <summary>
        /// Maps each key to its formatted text and is filled by both SaveTranslationValue
        /// overloads. A key saved twice keeps the last value, and the store is cleared by
        /// Initialize and by DumpLocalisation.
        /// </summary>
        private static Dictionary<string, string> localisationDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Read only by Initialize, so changing it after the service is loaded has no effect until
        /// Initialize runs again.
        /// </summary>
        public static string SelectedLanguageCode;

        static ILocalizationService localizationService;

        static IDatabase<UIMapper> uiMapperDatabase;
        static IDatabase<BreakdownSourceMapper> breakdownSourceMapperDatabase;
        static IDatabase<CostModifierTargetMapper> costModifierTargetMappersDatabase;

        /// <summary>
        /// Fetches and caches the UI mapper database on the first call. It returns false with a
        /// null mapper when GetValue yields null for the key.
        /// </summary>
        public static bool TryGetValue(StaticString key, out UIMapper uiMapper)
        {
            if (uiMapperDatabase == null)
            {
                uiMapperDatabase = Databases.GetDatabase<UIMapper>();
            }
            uiMapper = uiMapperDatabase.GetValue(key, null);
            return uiMapper != null;
        }

        public static bool TryGetValue(StaticString key, out BreakdownSourceMapper breakdownSourceMapper)
        {
            if (breakdownSourceMapperDatabase == null)
            {
                breakdownSourceMapperDatabase = Databases.GetDatabase<BreakdownSourceMapper>();
            }
            breakdownSourceMapper = breakdownSourceMapperDatabase.GetValue(key, null);
            return breakdownSourceMapper != null;
        }

        /// <summary>
        /// Same lazy lookup in the cost-modifier target mappers; a missing key gives false with a
        /// null mapper.
        /// </summary>
        public static bool TryGetValue(StaticString key, out CostModifierTargetMapper costModifierTargetMapper)
        {
            if (costModifierTargetMappersDatabase == null)
            {
                costModifierTargetMappersDatabase = Databases.GetDatabase<CostModifierTargetMapper>();
            }
            costModifierTargetMapper = costModifierTargetMappersDatabase.GetValue(key, null);
            return costModifierTargetMapper != null;
        }

        /// <summary>
        /// The outputs hold the loc keys under which the texts were saved, not the translated text.
        /// With a mapper, both texts are translated and stored through SaveTranslationValue, and
        /// their keys come back with true. Without a mapper, the outputs fall back to "Title" or
        /// "Description" plus the element name, such as TitleArcher, and nothing is stored.
        /// </summary>
        public static bool TryGetDescriptionAndTitle(
            StaticString elementName,
            out string title,
            out string description)
        {
            UIMapper uiMapper;
            // The return value is ignored, and the null check on uiMapper below picks the branch,
            // using UnityEngine.Object equality.
            UIMappersHelper.TryGetValue((StaticString)elementName, out uiMapper);
            title = "Title" + elementName.ToString();
            description = "Description" + elementName.ToString();
            if ((UnityEngine.Object)uiMapper != (UnityEngine.Object)null)
            {
                title = UIMappersHelper.SaveTranslationValue(uiMapper.Title, (List<string>)null);
                description = UIMappersHelper.SaveTranslationValue(uiMapper.Description, (List<string>)null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the formatted translation itself rather than a key and stores nothing. An empty
        /// result from Localize gives the literal NOTRANSLATION.
        /// </summary>
        public static string GetTranslationValue(string locKey)
        {
            if (localizationService == null)
            {
                Initialize();
            }
            string localizedString = localizationService.Localize(locKey, locKey, null, true);
            if (!string.IsNullOrEmpty(localizedString))
            {
                return LocalizationStringHelper.FormatString(localizedString);
            }
            return "NOTRANSLATION";
        }

        /// <summary>
        /// An empty era name falls back to Era0. When a mapper exists for the name, its EraFullName
        /// key is translated and saved, and that key is returned. Otherwise the input name comes
        /// back unchanged.
        /// </summary>
        public static string GetEraReferenceName(string era)
        {
            if (string.IsNullOrEmpty(era))
            {
                era = "Era0";
            }
            UIMapper uiMapper;
            if (UIMappersHelper.TryGetValue(new StaticString(era), out uiMapper))
            {
                EraUIMapper eraUiMapper = uiMapper as EraUIMapper;
                UIMappersHelper.SaveTranslationValue(eraUiMapper.EraFullName);
                return eraUiMapper.EraFullName;
            }
            return era;
        }

        /// <summary>
        /// Translates locKey with the given parameters, formats the text and stores it under
        /// alternativeLocKey when one is given, otherwise under locKey, and returns that storage
        /// key. For example, locKey K with alternativeLocKey K_2 stores the text of K under K_2 and
        /// returns K_2.
        /// </summary>
        public static string SaveTranslationValue(string locKey, List<string> parameters = null, string alternativeLocKey = null)
        {
            // This runs before the empty-key check, so a call that returns NOKEY still loads the
            // language when no service is held.
            if (localizationService == null)
            {
                Initialize();
            }
            string localisation = "NOTRANSLATION";
            if (string.IsNullOrEmpty(locKey))
            {
                return "NOKEY";
            }

            // Each parameter is passed as a string value. A null list passes null parameters to
            // Localize.
            LocalizedStringParameter[] localizedStringParameters = null;
            if (parameters != null)
            {
                localizedStringParameters = new LocalizedStringParameter[parameters.Count];
                for (int i = 0; i < parameters.Count; i++)
                {
                    localizedStringParameters[i] = new LocalizedStringParameter() { StringValue = parameters[i] };
                }
            }

            string localizedString = localizationService.Localize(locKey, locKey, localizedStringParameters);
            if (!string.IsNullOrEmpty(localizedString))
            {
                localisation = LocalizationStringHelper.FormatString(localizedString);
            }
            string keyToSave = string.IsNullOrEmpty(alternativeLocKey) ? locKey : alternativeLocKey;
            // An existing key is overwritten either way, and the warning is logged only when the
            // new text differs.
            if (localisationDictionary.ContainsKey(keyToSave) && localisation != localisationDictionary[keyToSave])
            {
                Diagnostics.LogWarning("[WIKI] Localization dictionary already contain lockey {0}; old value: {1} ; new value: {2}", keyToSave, localisationDictionary[keyToSave], localisation);
            }
            localisationDictionary[keyToSave] = localisation;
            return keyToSave;
        }

        /// <summary>
        /// Stores a text the caller already has, without calling the localization service or
        /// Initialize. An empty text is stored as NOTRANSLATION. A differing earlier value is
        /// logged as an error here, where the other overload logs a warning.
        /// </summary>
        public static void SaveTranslationValue(string locKey, string localisation)
        {
            if (localisation == string.Empty)
            {
                localisation = "NOTRANSLATION";
            }
            else
            {
                localisation = LocalizationStringHelper.FormatString(localisation);
            }
            if (localisationDictionary.ContainsKey(locKey) && localisation != localisationDictionary[locKey])
            {
                Diagnostics.LogError("[WIKI] Collision on localization dictionary : {0}; old value: {1} ; new value: {2}", locKey, localisationDictionary[locKey], localisation);
            }
            localisationDictionary[locKey] = localisation;
        }

        /// <summary>
        /// The language code is the service's current language, not SelectedLanguageCode. The
        /// contracts are materialized into a list before the dictionary is cleared, so each saved
        /// text is dumped once.
        /// </summary>
        public static List<LocalisationContract> DumpLocalisation()
        {
            ILocalizationService localizationService = Services.GetService<ILocalizationService>();
            string code = localizationService.CurrentLanguage;
            List <LocalisationContract> contracts = localisationDictionary.Select(kv => new LocalisationContract(kv.Key, kv.Value, code)).ToList();
            localisationDictionary.Clear();
            return contracts;
        }

        /// <summary>
        /// Runs the language-load coroutine through RunUntilIsFinished with a limit of 60000.0
        /// before returning. Clearing the dictionary here discards texts saved before the reload.
        /// </summary>
        public static void Initialize()
        {
            localizationService = Services.GetService<ILocalizationService>();
            localisationDictionary.Clear();
            Coroutine coroutine = Coroutine.StartCoroutine(localizationService.DoLoadLanguage(UIMappersHelper.SelectedLanguageCode), null);
            coroutine.RunUntilIsFinished(60000.0);
        }

        /// <summary>
        /// Reads only the mapper's Picto image, and key is used only in the output name. The path
        /// is Unity's data path with Assets removed, followed by the texture's AssetPath. The name
        /// is title, underscore, key and the asset's extension, so title Unit_Archer, key Picto and
        /// a .png asset give Unit_Archer_Picto.png. It returns false with empty outputs when there
        /// is no Picto texture.
        /// </summary>
        public static bool TryGetpathAndNameForImageKey(UIMapper uimapper, StaticString key, string title, out string path, out string name)
        {
            path = string.Empty;
            name = string.Empty;
            UITexture picto = uimapper.GetImage(new StaticString("Picto"));
            if (picto != UITexture.None)
            {
                // Replace removes every occurrence of Assets in the data path, not just the final
                // folder name.
                path = UnityEngine.Application.dataPath.Replace("Assets", string.Empty) + picto.AssetPath;
                name = string.Format("{0}_{1}{2}", title, key, Path.GetExtension(path));
                return true;
            }
            return false;
        }
    }
}
