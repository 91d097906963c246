/*
 * Automation commands run at runtime: three coroutines wait, throw or force a crash, and an async
 * task waits for the runtime to load, then exports data, media and per-language localisation to
 * the chosen wiki endpoints.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Runtime;
using UnityEngine;
using UnityEngine.Diagnostics;
using Cyrotor.Mercury.Wiki;
 
namespace Cyrotor.Mercury.Automation
{
    internal static class RuntimeCommand
    {
        /// <summary>
        /// Waits exitDelay seconds of real time, unaffected by time scale, then finishes.
        /// </summary>
        internal static IEnumerator DoNothing(int exitDelay)
        {
            yield return new WaitForSecondsRealtime(exitDelay);
        }

        internal static IEnumerator Exception(int delay)
        {
            // A delay of zero or less skips the wait, so the exception is thrown on the first
            // step.
            if (delay > 0)
            {
                yield return new WaitForSecondsRealtime(delay);
            }

            throw new System.ApplicationException();
        }

        internal static IEnumerator Crash(string crashType)
        {
            // Yields one frame before crashing.
            yield return null;
            // crashType must match a ForcedCrashCategory member name, or Enum.Parse throws.
            Utils.ForceCrash((ForcedCrashCategory)Enum.Parse(typeof(ForcedCrashCategory), crashType));
        }

        internal static async Task ExportWikiData(string target)
        {
            bool loaded = false;
            // Polls once a second and never ends if the runtime does not load.
            while (!loaded)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
                loaded = Services.GetService<IRuntimeService>()?.Runtime?.HasBeenLoaded == true;
            }

            // A null target leaves the endpoints at None.
            WikiExtractor.EndPoints endPoints = WikiExtractor.EndPoints.None;
            if (target != null)
            {
                endPoints = (WikiExtractor.EndPoints) Enum.Parse(typeof(WikiExtractor.EndPoints), target);
            }

            var allLanguages = Databases.GetDatabase<LanguageDefinition>(false);
            WikiExtractor.InitializeExtractor();
            await WikiExtractor.ExtractAndSendAllContract(WikiExtractor.ExtractionTypes.Data, endPoints);
            await WikiExtractor.ExtractAndSendAllContract(WikiExtractor.ExtractionTypes.Medias, endPoints);
            foreach (var item in allLanguages)
            {
                // Sets each language before re-initialising the mappers and extracting, so
                // localisation is sent once per language definition.
                Wiki.Helpers.UIMappersHelper.SelectedLanguageCode = item.LanguageCode;
                Wiki.Helpers.UIMappersHelper.Initialize();
                await WikiExtractor.ExtractAndSendAllContract(WikiExtractor.ExtractionTypes.Localisation, endPoints);
            }
        }
    }
}
