/*
 * Preloads the assets that presentation entities need, publishes itself as
 * Presentation.PresentationEntityMeshController once they are ready, and unloads them again on
 * shutdown. DoStart runs DoPreloadAsset, which first waits for the main render context's FX
 * manager. It then runs five stages in order: the asset reference repository, mecanim event data,
 * pawn projectiles, UI FX definitions, and the level-build particle adder. A serialized flag turns
 * each stage on or off. partLoaded counts the finished stages for loading progress, and most retry
 * loops raise RenderContextAccess.WarnAboutFailedDependencies once they have failed more than ten
 * times.
 */
using System;
using System.Collections;
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Terrain.Fx;
using Cyrotor.Mercury.UI.UIFx;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationEntityMeshController : PresentationController
	{
		[NonSerialized]
		private Transform myTransform;
		/// <summary>
		/// Each flag turns one preload stage on or off. A stage that is turned off is still counted
		/// in partLoaded, so the count reaches five either way.
		/// </summary>
		[SerializeField]
		private bool assetReferenceRepository = true;
		[SerializeField]
		private bool mecanimEventDatas = true;
		[SerializeField]
		private bool projectiles = true;
		[SerializeField]
		private bool uifx = true;
		[SerializeField]
		private bool levelBuild = true;
		/// <summary>
		/// Number of preload stages finished so far, from 0 to 5; DoShutdown sets it back to 0.
		/// </summary>
		[NonSerialized]
		private int partLoaded = 0;
		/// <summary>
		/// Must equal the number of partLoaded increments in DoPreloadAsset, which logs an error at
		/// its end if the two differ.
		/// </summary>
		public override int LoadingPartCount()
		{
			return 5;
		}
		public override int PartLoaded()
		{
			return this.partLoaded;
		}
		/// <summary>
		/// Animation variable ids are set up before any loading starts. The controller is published
		/// to Presentation only after the preload coroutine has completed.
		/// </summary>
		public override IEnumerator DoStart()
		{
			this.OnPresentationControllerStarting();
			AnimationVariableNames.SetupAnimationVariableIDs();
			// Cached for CreatePresentationLevelBuildComponent, which parents new objects under
			// this transform.
			this.myTransform = base.transform;
			yield return this.DoPreloadAsset();
			Presentation.PresentationEntityMeshController = this;
			this.OnPresentationControllerStarted();
			yield break;
		}
		/// <summary>
		/// Unpublishes the controller first, then unloads the mecanim event data, projectiles and
		/// asset reference repository. Resetting partLoaded lets a later DoStart count its stages
		/// from zero.
		/// </summary>
		public override IEnumerator DoShutdown()
		{
			Presentation.PresentationEntityMeshController = null;
			this.OnPresentationControllerShutdown();
			MecanimEventDataCollection mecanimEventDataCollection = MecanimEventDataCollection.Instance();
			if (mecanimEventDataCollection)
			{
				mecanimEventDataCollection.UnloadIFN();
			}
			this.UnloadProjectiles();
			((Cyrotor.Mercury.Fx.AssetReferenceRepository)Cyrotor.Mercury.Data.Presentation.AssetReferenceRepository.Instance()).UnloadIFN();
			this.partLoaded = 0;
			yield break;
		}
		/// <summary>
		/// Returns a component on a new GameObject under this controller. Both the GameObject and
		/// the component start inactive or disabled, so the caller has to turn them on.
		/// </summary>
		public PresentationLevelBuildComponent CreatePresentationLevelBuildComponent(string name)
		{
			GameObject gameObject = new GameObject(name);
			gameObject.SetActive(false);
			gameObject.transform.SetParent(this.myTransform);
			PresentationLevelBuildComponent result = gameObject.AddComponent<PresentationLevelBuildComponent>();
			result.enabled = false;
			return result;
		}
		private IEnumerator DoPreloadAsset()
		{
			// Polls once per frame, with no timeout, until the main render context has an FX
			// manager; this same manager is passed to the later stages.
			IFxManager instance = RenderContextAccess.GetInstance<IFxManager>(RenderContextId.Main);
			while (instance == null)
			{
				yield return null;
				instance = RenderContextAccess.GetInstance<IFxManager>(RenderContextId.Main);
			}
			if (this.assetReferenceRepository)
			{
				yield return Cyrotor.Mercury.Data.Presentation.AssetReferenceRepository.Instance().LoadAssets();
			}
			this.partLoaded++;
			Stopwatch stopwatch = default(Stopwatch);
			stopwatch.Start();
			if (this.mecanimEventDatas)
			{
				yield return this.DoPreloadMecanimEventDatas(instance);
			}
			this.partLoaded++;
			if (this.projectiles)
			{
				yield return this.DoPreloadProjectiles(instance);
			}
			this.partLoaded++;
			if (this.uifx)
			{
				yield return this.DoPreloadUIFxDefinitions(instance);
			}
			this.partLoaded++;
			yield return null;
			if (this.levelBuild)
			{
				yield return this.DoWaitFxComponentLevelBuildParticleAdderLoaded();
			}
			this.partLoaded++;
			yield return null;
			// With the five increments above this check passes; if a stage increment is added or
			// removed without changing LoadingPartCount, an error is logged here.
			if (this.partLoaded != this.LoadingPartCount())
			{
				Diagnostics.LogError(string.Format("PartLoaded({0}) != LoadingPartCount({1})", this.partLoaded, this.LoadingPartCount()));
			}
			stopwatch.Stop();
			yield break;
		}
		/// <summary>
		/// Calls LoadIFN until the collection reports Loaded, yielding one frame after each failed
		/// call; a null collection skips the stage entirely. After 11 failures failedCount is 11,
		/// so from the twelfth call on the warning counter is raised only for the duration of that
		/// call.
		/// </summary>
		private IEnumerator DoPreloadMecanimEventDatas(IFxManager fxManager)
		{
			Stopwatch stopwatch = default(Stopwatch);
			stopwatch.Start();
			MecanimEventDataCollection mecanimEventDataCollection = MecanimEventDataCollection.Instance();
			int failedCount = 0;
			while (mecanimEventDataCollection != null && !mecanimEventDataCollection.Loaded)
			{
				if (failedCount > 10)
				{
					RenderContextAccess.WarnAboutFailedDependencies++;
				}
				bool isLoaded = mecanimEventDataCollection.LoadIFN(false);
				if (failedCount > 10)
				{
					RenderContextAccess.WarnAboutFailedDependencies--;
				}
				if (!isLoaded)
				{
					int nextFailedCount = failedCount + 1;
					failedCount = nextFailedCount;
					yield return null;
				}
			}
			stopwatch.Stop();
			yield break;
		}
		/// <summary>
		/// Goes through the primary pawn database and then the secondary one, preloading each
		/// definition's projectiles one pawn at a time.
		/// </summary>
		private IEnumerator DoPreloadProjectiles(IFxManager fxManager)
		{
			Stopwatch stopwatch = default(Stopwatch);
			stopwatch.Start();
			IDatabase<PresentationPawnDefinition> database = Databases.GetDatabase<PresentationPawnDefinition>(false);
			foreach (PresentationPawnDefinition pawn in database)
			{
				yield return this.DoPreloadPawnProjectiles(fxManager, pawn);
			}
			IDatabase<PresentationSecondaryPawnDefinition> secondaryDatabase = Databases.GetDatabase<PresentationSecondaryPawnDefinition>(false);
			foreach (PresentationSecondaryPawnDefinition secondaryPawn in secondaryDatabase)
			{
				yield return this.DoPreloadPawnProjectiles(fxManager, secondaryPawn);
			}
			stopwatch.Stop();
			yield break;
		}
		/// <summary>
		/// Projectile and SecondProjectile are handled the same way. A reference that is null or
		/// has a null Guid is skipped; otherwise it is loaded, and if its asset exists but is not
		/// loaded yet, DependenciesResolved is retried once per frame until it succeeds, then
		/// LoadIFN is called.
		/// </summary>
		private IEnumerator DoPreloadPawnProjectiles(IFxManager fxManager, PresentationPawnAbstractDefinition pawn)
		{
			if (pawn.Projectile != null && !pawn.Projectile.Guid.IsNull)
			{
				pawn.Projectile.Load();
				ProjectileAsset projectileValue = pawn.Projectile.Value;
				if (projectileValue != null && !projectileValue.Loaded)
				{
					int failedCount = 0;
					bool success = false;
					while (!success)
					{
						// Every attempt takes a fresh doublon avoidance index, and the final
						// LoadIFN takes one more.
						uint index = FxEvolverMaterial.NextDoublonAvoidanceIndex();
						if (failedCount > 10)
						{
							RenderContextAccess.WarnAboutFailedDependencies++;
						}
						success = projectileValue.DependenciesResolved(fxManager, index);
						if (failedCount > 10)
						{
							RenderContextAccess.WarnAboutFailedDependencies--;
						}
						if (!success)
						{
							yield return null;
						}
						// failedCount counts every attempt, so from the twelfth attempt on it is
						// above 10 and the warning counter is raised around the call.
						int nextFailedCount = failedCount + 1;
						failedCount = nextFailedCount;
					}
					projectileValue.LoadIFN(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());
				}
			}
			if (pawn.SecondProjectile != null && !pawn.SecondProjectile.Guid.IsNull)
			{
				pawn.SecondProjectile.Load();
				ProjectileAsset secondProjectileValue = pawn.SecondProjectile.Value;
				if (secondProjectileValue != null && !secondProjectileValue.Loaded)
				{
					int failedCount = 0;
					bool secondSuccess = false;
					while (!secondSuccess)
					{
						uint secondIndex = FxEvolverMaterial.NextDoublonAvoidanceIndex();
						if (failedCount > 10)
						{
							RenderContextAccess.WarnAboutFailedDependencies++;
						}
						secondSuccess = secondProjectileValue.DependenciesResolved(fxManager, secondIndex);
						if (failedCount > 10)
						{
							RenderContextAccess.WarnAboutFailedDependencies--;
						}
						if (!secondSuccess)
						{
							yield return null;
						}
						int nextFailedCount = failedCount + 1;
						failedCount = nextFailedCount;
					}
					secondProjectileValue.LoadIFN(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());
				}
			}
			yield break;
		}
		/// <summary>
		/// Runs synchronously over the same two databases as DoPreloadProjectiles, in the same
		/// order.
		/// </summary>
		private void UnloadProjectiles()
		{
			foreach (PresentationPawnDefinition pawnDefinition in Databases.GetDatabase<PresentationPawnDefinition>(false))
			{
				this.UnloadPawnProjectiles(pawnDefinition);
			}
			foreach (PresentationSecondaryPawnDefinition secondaryPawnDefinition in Databases.GetDatabase<PresentationSecondaryPawnDefinition>(false))
			{
				this.UnloadPawnProjectiles(secondaryPawnDefinition);
			}
		}
		private void UnloadPawnProjectiles(PresentationPawnAbstractDefinition pawn)
		{
			// A reference is unloaded only if it is loaded and its asset still reports Loaded, so
			// a pawn whose projectile was never loaded is skipped.
			if (pawn.Projectile != null && !pawn.Projectile.Guid.IsNull && pawn.Projectile.IsLoaded)
			{
				ProjectileAsset projectileValue = pawn.Projectile.Value;
				if (projectileValue != null && projectileValue.Loaded)
				{
					projectileValue.UnloadIFN();
				}
			}
			if (pawn.SecondProjectile != null && !pawn.SecondProjectile.Guid.IsNull && pawn.SecondProjectile.IsLoaded)
			{
				ProjectileAsset secondProjectileValue = pawn.SecondProjectile.Value;
				if (secondProjectileValue != null && secondProjectileValue.Loaded)
				{
					secondProjectileValue.UnloadIFN();
				}
			}
		}
		/// <summary>
		/// Makes one pass over all UI FX definitions. If any definition is still not loaded, the
		/// whole pass is repeated once per frame until every definition is loaded.
		/// </summary>
		private IEnumerator DoPreloadUIFxDefinitions(IFxManager fxManager)
		{
			Stopwatch stopwatch = default(Stopwatch);
			stopwatch.Start();
			FxEvolverMaterial.NextDoublonAvoidanceIndex();
			IDatabase<UIFxDefinition> database = Databases.GetDatabase<UIFxDefinition>(false);
			bool success = this.PreloadUIFxDefinitions(fxManager, database);
			if (!success)
			{
				int failedCount = 0;
				while (!success)
				{
					FxEvolverMaterial.NextDoublonAvoidanceIndex();
					if (failedCount > 10)
					{
						RenderContextAccess.WarnAboutFailedDependencies++;
					}
					success = this.PreloadUIFxDefinitions(fxManager, database);
					if (failedCount > 10)
					{
						RenderContextAccess.WarnAboutFailedDependencies--;
					}
					if (!success)
					{
						yield return null;
					}
					int nextFailedCount = failedCount + 1;
					failedCount = nextFailedCount;
				}
			}
			stopwatch.Stop();
			yield break;
		}
		/// <summary>
		/// Calls LoadIFN on every definition with one shared index and ANDs their Loaded flags, so
		/// an empty database returns true. The loop does not stop at a failure, so definitions that
		/// are already loaded are passed to LoadIFN again on each pass.
		/// </summary>
		private bool PreloadUIFxDefinitions(IFxManager fxManager, IDatabase<UIFxDefinition> database)
		{
			uint index = FxEvolverMaterial.NextDoublonAvoidanceIndex();
			bool allLoaded = true;
			foreach (UIFxDefinition uiFxDefinition in database)
			{
				uiFxDefinition.LoadIFN(fxManager, index);
				allLoaded &= uiFxDefinition.Loaded;
			}
			return allLoaded;
		}
		/// <summary>
		/// Waits with no timeout in three phases: for the FX manager, then for its
		/// FxComponentLevelBuildParticleAdder, then for that component's Loaded flag. A progress
		/// log is written at most once per 1000 stopwatch milliseconds, and lastMessage is shared
		/// across all three phases; for example, after a log at 1200 the next one comes only once
		/// elapsed passes 2200.
		/// </summary>
		private IEnumerator DoWaitFxComponentLevelBuildParticleAdderLoaded()
		{
			Stopwatch stopwatch = default(Stopwatch);
			stopwatch.Start();
			double lastMessage = 0.0;
			IFxManager fxManager = null;
			while (fxManager == null)
			{
				fxManager = RenderContextAccess.GetInstance<IFxManager>(RenderContextId.Main);
				if (fxManager == null)
				{
					if (stopwatch.ElapsedMilliseconds > lastMessage + 1000.0)
					{
						Diagnostics.Log("Still waiting fxManager to be loaded");
						lastMessage = stopwatch.ElapsedMilliseconds;
					}
					yield return null;
				}
			}
			FxComponentLevelBuildParticleAdder particuleAdder = null;
			while (particuleAdder == null)
			{
				particuleAdder = fxManager.GetFxComponent<FxComponentLevelBuildParticleAdder>();
				if (particuleAdder == null)
				{
					if (stopwatch.ElapsedMilliseconds > lastMessage + 1000.0)
					{
						Diagnostics.Log(string.Format("Still waiting {0} to be loaded", typeof(FxComponentLevelBuildParticleAdder)));
						lastMessage = stopwatch.ElapsedMilliseconds;
					}
					yield return null;
				}
			}
			while (!particuleAdder.Loaded)
			{
				if (stopwatch.ElapsedMilliseconds > lastMessage + 1000.0)
				{
					Diagnostics.Log(string.Format("Still waiting {0} to be loaded", typeof(FxComponentLevelBuildParticleAdder)));
					lastMessage = stopwatch.ElapsedMilliseconds;
				}
				yield return null;
			}
			yield break;
		}
	}
}
