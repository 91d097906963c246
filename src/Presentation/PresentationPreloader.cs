/*
 * Loads effect assets ahead of use as coroutines that first wait, one frame at a time, for an
 * effect manager to exist. DoPreloadGuid loads one asset. An evolver material is loaded directly,
 * and a name-to-guid table is handed to DoPreloadNameToGuidPairTable. That routine makes passes
 * over every pair until one pass loads all materials. It yields a frame after each failed pass,
 * and also whenever work has run over 100 ms since the last yield. Nested tables recurse through
 * the same routine.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Framework.Extensions;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Graphics.Mesh;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Tools;
using Cyrotor.Mercury.Data.Presentation;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public static class PresentationPreloader
    {
        static public IEnumerator DoPreloadGuid(Cyrotor.Graphics.Fx.IFxManager fxManager, Cyrotor.Framework.Guid guid, string labelToReportLoadingTime = null)
        {
            Cyrotor.Stopwatch stopwatch = new Cyrotor.Stopwatch();
            stopwatch.Start();

            // A null manager is replaced by polling the render context once per frame until one is
            // available.
            while (fxManager == null)
            {
                yield return null;
                fxManager = RenderContextAccess.GetInstance<IFxManager>();
            }

            if (!guid.IsNull)
            {
                var unityObject = AssetDatabase.LoadAsset<UnityEngine.Object>(guid);

                // A missing asset is only logged; both casts below then give null, so nothing else
                // happens for it.
                if (unityObject == null)
                {
                    Diagnostics.LogWarning("Unable to load Asset (guid: {0})", guid);
                }

                FxEvolverMaterial material = unityObject as FxEvolverMaterial;
                if (material != null)
                {
                    // On failure the warning counter is raised for a second attempt, so that
                    // attempt logs its failed dependencies; it is lowered right after to restore
                    // the previous level.
                    if (!material.LoadIFN(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex()))
                    {
                        RenderContextAccess.WarnAboutFailedDependencies++;
                        material.LoadIFN(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex()); // relaunch just to have the log.
                        RenderContextAccess.WarnAboutFailedDependencies--;
                    }
                }

                Cyrotor.Graphics.Tools.NameToGuidPairTable subNameToGuidPairTable = unityObject as Cyrotor.Graphics.Tools.NameToGuidPairTable;
                if (subNameToGuidPairTable != null)
                {
                    // Yielding the nested enumerator hands it to whatever drives this coroutine.
                    yield return DoPreloadNameToGuidPairTable(fxManager, subNameToGuidPairTable);
                }
            }

            stopwatch.Stop();
        }

        static public IEnumerator DoPreloadNameToGuidPairTable(Cyrotor.Graphics.Fx.IFxManager fxManager, NameToGuidPairTable nameToGuidPairTable, string labelToReportLoadingTime = null)
        {
            Cyrotor.Stopwatch stopwatch = new Cyrotor.Stopwatch();
            stopwatch.Start();
            double currentStopwatchTime = stopwatch.ElapsedMilliseconds;
            int failCount = 0;
            bool warningUp = false;

            while (fxManager == null)
            {
                yield return null;
                fxManager = RenderContextAccess.GetInstance<IFxManager>();
            }

            // A table without pairs loads nothing and finishes at once.
            if (nameToGuidPairTable.Pairs != null)
            {
                bool ok = false;
                int pairLength = nameToGuidPairTable.Pairs.Length;

                // Each pass assumes success; any material that fails to load marks the pass as
                // failed, and the whole table is scanned again.
                while (!ok)
                {
                    ok = true;

                    int index = 0;
                    while (index < pairLength)
                    {
                        var guid = nameToGuidPairTable.Pairs[index].Value;
                        if (!guid.IsNull)
                        {
                            var unityObject = AssetDatabase.LoadAsset<UnityEngine.Object>(guid);

                            if (unityObject == null)
                            {
                                Diagnostics.LogWarning("Unable to load Asset (guid: {0})", guid);
                            }

                            FxEvolverMaterial material = unityObject as FxEvolverMaterial;
                            if (material != null)
                            {
                                if (!material.LoadIFN(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex()))
                                {
                                    ok = false;
                                }
                            }

                            NameToGuidPairTable subNameToGuidPairTable = unityObject as NameToGuidPairTable;
                            if (subNameToGuidPairTable != null)
                            {
                                yield return DoPreloadNameToGuidPairTable(fxManager, subNameToGuidPairTable, subNameToGuidPairTable.name);
                            }

                            // Time slicing: after more than 100 ms since the last frame break,
                            // yield one frame. The stopwatch is paused across the yield, so time
                            // spent waiting does not count toward the next slice.
                            if (stopwatch.ElapsedMilliseconds > currentStopwatchTime + 100)
                            {
                                stopwatch.Stop();
                                yield return null;
                                stopwatch.Start();
                                currentStopwatchTime = stopwatch.ElapsedMilliseconds;
                            }
                        }

                        ++index;
                    }

                    // A warning level raised after a failed pass covers only the pass that
                    // followed, and is lowered once that pass ends.
                    if (warningUp)
                    {
                        RenderContextAccess.WarnAboutFailedDependencies--;
                        warningUp = false;
                    }

                    if (ok == false)
                    {
                        // Every 100th failed pass (100, 200, ...) raises the warning counter so
                        // the next pass logs its failing dependencies.
                        if (++failCount % 100 == 0)
                        {
                            warningUp = true;
                            RenderContextAccess.WarnAboutFailedDependencies++;
                        }

                        // A failed pass waits one frame before retrying.
                        yield return null;
                    }
                }
            }

            stopwatch.Stop();

            if (warningUp)
            {
                RenderContextAccess.WarnAboutFailedDependencies--;
                warningUp = false;
            }
        }
    }
}
