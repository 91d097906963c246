/*
 * Loads every asset that a pawn presentation definition refers to, either blocking or as a Unity
 * coroutine. Both paths load the description and then its template, the animator override
 * controller, each attachment fragment and then the mesh or skinned-mesh prefab that fragment
 * points at, the two projectile slots, and, for a main definition, each sub-definition
 * recursively. The definition's HaveAssetsBeenLoaded flag is the shared state: it is checked first
 * and set only at the end, so repeated calls return at once. Each reference is loaded twice in a
 * row, first with no argument and then with 512u.
 */
using System.Collections;
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public static class PresentationPawnDefinitionLoader
    {
        /// <summary>
        /// Blocking path: each reference with a non-null Guid that is not already loaded is loaded
        /// in place, so this returns only after the whole tree has been handled.
        /// </summary>
        public static void LoadPresentationPawnDefinition(PresentationPawnAbstractDefinition definition)
        {
            // The flag is set only on the last line, so an exception partway leaves it false; a
            // later call then walks the tree again, and the IsLoaded checks skip what already
            // finished.
            if (definition.HaveAssetsBeenLoaded)
            {
                return; 
            }

            // A null Guid means no description is assigned, and in that case the template is
            // skipped as well.
            if (!definition.Description.Guid.IsNull)
            {
                if (!definition.Description.IsLoaded)
                {
                    definition.Description.Load();
                    definition.Description.Load(512u);
                }

                // The template is reached through the loaded Value, so the description must be
                // loaded before this line.
                PresentationPawnDescription pawnDescription = definition.Description.Value;
                if (!pawnDescription.Template.IsLoaded)
                {
                    pawnDescription.Template.Load();
                    pawnDescription.Template.Load(512u);
                }
            }

            // A failed controller load is only logged, and the rest of the definition still loads.
            if (!definition.AnimatorOverrideController.Guid.IsNull && !definition.AnimatorOverrideController.IsLoaded)
            {
                definition.AnimatorOverrideController.Load();
                definition.AnimatorOverrideController.Load(512u);

                if (definition.AnimatorOverrideController.Value == null)
                {
                    Diagnostics.LogError($"In {((Object)definition).name} ({((object)definition).GetType()}) unable to load AnimatorOverrideController");
                }
            }

            // A null Attachements array counts as zero attachments, so both attachment loops are
            // skipped.
            int numberOfAttachments = definition.Attachements == null ? 0 : definition.Attachements.Length;
            for (int i = 0; i < numberOfAttachments; ++i)
            {
                if (!definition.Attachements[i].Fragment.Guid.IsNull && !definition.Attachements[i].Fragment.IsLoaded)
                {
                    definition.Attachements[i].Fragment.Load();
                    definition.Attachements[i].Fragment.Load(512u);
                }
            }

            // Load The Projectiles
            LoadProjectiles(definition);

            // Load The Fragments
            GameObjectReference[] fragments = new GameObjectReference[numberOfAttachments];
            // This second pass reads fragment Values only after the first pass has loaded them,
            // because the prefab reference lives inside the fragment asset.
            for (int i = 0; i < numberOfAttachments; ++i)
            {
                PresentationPawnFragment presentationPawnFragment = definition.Attachements[i].Fragment.Value;
                // Unassigned or unloaded fragments have a null Value and are skipped, which leaves
                // their fragments slot null.
                if (presentationPawnFragment == null)
                {
                    continue;
                }

                // Any fragment that is not a mesh fragment goes down the skinned-mesh branch,
                // which reads Prefab instead of ModelPrefab.
                PresentationPawnFragmentMesh presentationPawnFragmentMesh = presentationPawnFragment as PresentationPawnFragmentMesh;
                if (presentationPawnFragmentMesh != null)
                {
                    if (!presentationPawnFragmentMesh.ModelPrefab.IsLoaded)
                    {
                        fragments[i] = presentationPawnFragmentMesh.ModelPrefab;
                        fragments[i].Load();
                        fragments[i].Load(512u);
                    }
                }
                else
                {
                    PresentationPawnFragmentSkinnedMesh presentationPawnFragmentSkinnedMesh = presentationPawnFragment as PresentationPawnFragmentSkinnedMesh;
                    if (!presentationPawnFragmentSkinnedMesh.Prefab.IsLoaded)
                    {
                        fragments[i] = presentationPawnFragmentSkinnedMesh.Prefab;
                        fragments[i].Load();
                        fragments[i].Load(512u);
                    }
                }
            }

            // Only a main PresentationPawnDefinition has sub-definitions; the recursive call's own
            // flag check makes already loaded sub-definitions return at once.
            PresentationPawnDefinition mainDefinition = definition as PresentationPawnDefinition;
            if (mainDefinition != null)
            {
                int subDefinitionsCount = mainDefinition.SubPawnDefinitions.Length;
                for (int i = 0; i < subDefinitionsCount; ++i)
                {
                    LoadPresentationPawnDefinition(mainDefinition.SubPawnDefinitions[i].Definition);
                }
            }

            // This is set after the sub-definitions, so a true flag means the whole tree has been
            // handled.
            definition.HaveAssetsBeenLoaded = true;
        }

        /// <summary>
        /// Loads the projectiles of both load paths.
        /// </summary>
        private static void LoadProjectiles(PresentationPawnAbstractDefinition definition)
        {
            // The Projectile and SecondProjectile slots follow the same steps: load the reference
            // if needed, then run the ProjectileAsset's FX-side loading if it is not yet Loaded.
            if (definition.Projectile != null)
            {
                if (!definition.Projectile.Guid.IsNull)
                {
                    if (!definition.Projectile.IsLoaded)
                    {
                        definition.Projectile.Load();
                        definition.Projectile.Load(512u);
                    }

                    ProjectileAsset projectileAsset = definition.Projectile.Value;
                    if (projectileAsset != null && !projectileAsset.Loaded)
                    {
                        IFxManager fxManager = RenderContextAccess.GetInstance<IFxManager>(0);
                        // If no IFxManager is registered in the render context, or the
                        // dependencies do not resolve, the asset is left not Loaded, and no error
                        // is raised.
                        if (fxManager != null && projectileAsset.DependenciesResolved(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex()))
                        {
                            projectileAsset.LoadIFN(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());
                        }
                    }
                }
            }
            if (definition.SecondProjectile != null)
            {
                if (!definition.SecondProjectile.Guid.IsNull)
                {
                    if (!definition.SecondProjectile.IsLoaded)
                    {
                        definition.SecondProjectile.Load();
                        definition.SecondProjectile.Load(512u);
                    }

                    ProjectileAsset projectileAsset = definition.SecondProjectile.Value;
                    if (projectileAsset != null && !projectileAsset.Loaded)
                    {
                        IFxManager fxManager = RenderContextAccess.GetInstance<IFxManager>(0);
                        if (fxManager != null && projectileAsset.DependenciesResolved(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex()))
                        {
                            projectileAsset.LoadIFN(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Coroutine path: the description, template and controller are awaited one after another,
        /// while fragments and their prefabs are requested together and then polled once per frame.
        /// Requests here are made without an IsLoaded check.
        /// </summary>
        public static IEnumerator AsyncLoadPresentationPawnDefinition(PresentationPawnAbstractDefinition definition)
        {
            if (definition.HaveAssetsBeenLoaded)
            {
                yield break;
            }

            if (!definition.Description.Guid.IsNull)
            {
                yield return definition.Description.DoLoadAsync();
                yield return definition.Description.DoLoadAsync(512u);

                // Value is read only after both awaited loads of the description have finished.
                PresentationPawnDescription pawnDescription = definition.Description.Value;
                
                yield return pawnDescription.Template.DoLoadAsync();
                yield return pawnDescription.Template.DoLoadAsync(512u);
            }

            if (!definition.AnimatorOverrideController.Guid.IsNull)
            {
                yield return definition.AnimatorOverrideController.DoLoadAsync();
                yield return definition.AnimatorOverrideController.DoLoadAsync(512u);
            }

            int numberOfAttachments = definition.Attachements == null ? 0 : definition.Attachements.Length;
            for (int i = 0; i < numberOfAttachments; ++i)
            {
                if (!definition.Attachements[i].Fragment.Guid.IsNull)
                {
                    // All fragment requests are started before any waiting, so fragments load side
                    // by side rather than one after another.
                    definition.Attachements[i].Fragment.RequestAsyncLoading();
                    definition.Attachements[i].Fragment.RequestAsyncLoading(512u);
                }
            }

            // With zero attachments this loop is skipped. Otherwise each pass rescans from the
            // first fragment and yields even when everything is loaded, so the wait takes at least
            // one frame. For example, with two fragments where the second finishes during frame 3,
            // the loop ends after the pass in frame 4.
            bool allAttachmentsLoaded = numberOfAttachments == 0;
            while (!allAttachmentsLoaded)
            {
                allAttachmentsLoaded = true;
                for (int i = 0; i < numberOfAttachments; ++i)
                {
                    // Fragments with a null Guid were never requested, so they are not waited on.
                    if (!definition.Attachements[i].Fragment.Guid.IsNull && !definition.Attachements[i].Fragment.IsLoaded)
                    {
                        allAttachmentsLoaded = false;
                        break;
                    }
                }
                yield return null;
            }

            // The array records which prefab references were requested, so the second poll knows
            // what to wait for; slots for null fragments stay null and are ignored.
            GameObjectReference[] fragments = new GameObjectReference[numberOfAttachments];
            for (int i = 0; i < numberOfAttachments; ++i)
            {
                PresentationPawnFragment presentationPawnFragment = definition.Attachements[i].Fragment.Value;
                if (presentationPawnFragment == null)
                {
                    continue;
                }

                PresentationPawnFragmentMesh presentationPawnFragmentMesh = presentationPawnFragment as PresentationPawnFragmentMesh;
                if (presentationPawnFragmentMesh != null)
                {
                    fragments[i] = presentationPawnFragmentMesh.ModelPrefab;
                    fragments[i].RequestAsyncLoading();
                    fragments[i].RequestAsyncLoading(512u);
                }
                else
                {
                    PresentationPawnFragmentSkinnedMesh presentationPawnFragmentSkinnedMesh = presentationPawnFragment as PresentationPawnFragmentSkinnedMesh;
                    fragments[i] = presentationPawnFragmentSkinnedMesh.Prefab;
                    fragments[i].RequestAsyncLoading();
                    fragments[i].RequestAsyncLoading(512u);
                }
            }

            // Same polling as above, but this time over the requested prefabs instead of the
            // fragment assets.
            allAttachmentsLoaded = numberOfAttachments == 0;
            while (!allAttachmentsLoaded)
            {
                allAttachmentsLoaded = true;
                for (int i = 0; i < numberOfAttachments; ++i)
                {
                    if (fragments[i] != null && !fragments[i].IsLoaded)
                    {
                        allAttachmentsLoaded = false;
                        break;
                    }
                }
                yield return null;
            }

            PresentationPawnDefinition mainDefinition = definition as PresentationPawnDefinition;
            if (mainDefinition != null)
            {
                int subDefinitionsCount = mainDefinition.SubPawnDefinitions.Length;
                for (int i = 0; i < subDefinitionsCount; ++i)
                {
                    PresentationSecondaryPawnDefinition subDefinition = mainDefinition.SubPawnDefinitions[i].Definition;
                    // Here the flag is checked before recursing. Yielding the nested IEnumerator
                    // makes Unity run that sub-definition's load to completion before this loop
                    // goes on.
                    if (!subDefinition.HaveAssetsBeenLoaded)
                    {
                        yield return AsyncLoadPresentationPawnDefinition(subDefinition);
                    }
                }
            }

            // Load The Projectiles
            LoadProjectiles(definition);

            // The projectiles are loaded synchronously just before this line, after the
            // sub-definitions, whereas the blocking path loads them before the fragment prefabs;
            // in both paths the flag comes last.
            definition.HaveAssetsBeenLoaded = true;

            yield break;
        }
    }
}
