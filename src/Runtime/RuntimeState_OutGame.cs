/*
 * Handles the out-of-game runtime state. On entry it shuts down the running game and, unless
 * rehosting, the session. The first RuntimeStateParameter then picks the path. A configuration
 * parameter reloads the runtime. Any other parameter resets the loading screen, switches the view
 * and hands the same parameters to RuntimeState_Staging two frames later. With no such parameter,
 * the OutGame view is posted and the runtime loading lock is released.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Presentation;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.WorldGenerator;
using UnityEngine;

namespace Cyrotor.Mercury.Runtime
{
	internal class RuntimeState_OutGame : RuntimeState
	{
		private RuntimeStateParameter[] runtimeStateParameters;

		public override void Begin(params object[] parameters)
		{
			// Reset so a later entry with null parameters does not keep the earlier cache.
			runtimeStateParameters = null;

			if (parameters != null)
			{
				// Only RuntimeStateParameter items are cached. Other objects, such as popups,
				// still reach base.Begin and DoRun.
				runtimeStateParameters = parameters.Where(parameter => parameter is RuntimeStateParameter).Cast<RuntimeStateParameter>().ToArray();
			}

			base.Begin(parameters);
		}

		/// <summary>
		/// Returns false, with isFtuxDone left true, as soon as any cached parameter is a rehost,
		/// configuration, save-descriptor or startup-share parameter. Otherwise the result and
		/// isFtuxDone both come from FTUXScreen.IsFtuxDone.
		/// </summary>
		public bool ShouldShowMainMenu(out bool isFtuxDone)
		{
			isFtuxDone = true;
			int stateParametersCount = this.runtimeStateParameters != null ? this.runtimeStateParameters.Length : 0;

			for (int i = 0; i < stateParametersCount; i++)
			{
				if (this.runtimeStateParameters[i] is RuntimeStateRehostParameter)
				{
					return false;
				}
				if (this.runtimeStateParameters[i] is RuntimeStateConfigurationParameter)
				{
					return false;
				}
				if (this.runtimeStateParameters[i] is RuntimeStateGameSaveDescriptorParameter)
				{
					return false;
				}
				if (this.runtimeStateParameters[i] is RuntimeStateStartupStateShareParameter)
				{
					return false;
				}
			}

			isFtuxDone = FTUXScreen.IsFtuxDone();
			return isFtuxDone;
		}

		protected override System.Collections.IEnumerator DoRun(params object[] parameters)
		{
			IGameService gameService = Services.GetService<IGameService>();

			if (gameService != null)
			{
				gameService.ShutdownGame();
			}

			ISessionService sessionService = Services.GetService<ISessionService>();

			if (sessionService != null)
			{
				object[] stateParameters = parameters;
				object rehostParameter;
				if (stateParameters == null)
				{
					rehostParameter = null;
				}
				else
				{
					rehostParameter = stateParameters.FirstOrDefault((parameter) => parameter is RuntimeStateRehostParameter);
				}
				// A rehost keeps the live session so RuntimeState_Staging can replay its start.
				// Every other case shuts the session down.
				if (rehostParameter is RuntimeStateRehostParameter)
				{
					Diagnostics.Log("Preventing the session from shutting down because we are rehosting.");
				}
				else
				{
					sessionService.ShutdownSession();
				}
			}

			IViewService viewService = Services.GetService<IViewService>();

			if (parameters != null && parameters.Length > 0)
			{
				// Built from DoRun's own parameters, not the cached field. Only element 0 selects
				// the path below.
				RuntimeStateParameter[] runtimeStateParameters = parameters.Where((parameter) => parameter is RuntimeStateParameter).Cast<RuntimeStateParameter>().ToArray();

				if (runtimeStateParameters.Length > 0)
				{
					// Check for reload
					RuntimeStateConfigurationParameter runtimeStateConfigurationParameter = runtimeStateParameters[0] as RuntimeStateConfigurationParameter;
					// Reloading ends the state at once, so the runtime unlock at the end of DoRun
					// is never reached on this path.
					if (runtimeStateConfigurationParameter != null)
					{
						IRuntimeConfigurationService runtimeConfigurationService = Services.GetService<IRuntimeConfigurationService>();
						runtimeConfigurationService.ReloadRuntime(runtimeStateConfigurationParameter);
						yield break;
					}
					else
					{
						LoadingScreen.ClearTags();
						LoadingScreen.ClearProgress();
						LoadingScreen.ClearRanges();
						LoadingScreen.Lock(string.Empty);
						LoadingScreen.SetTitle("Loading");

						if (viewService != null)
						{
							RuntimeStateGameSaveDescriptorParameter startGameSaveDescriptorParameter = runtimeStateParameters[0] as RuntimeStateGameSaveDescriptorParameter;
							// A single-player save posts the Empty view. Every other parameter
							// posts the OutGame view with the full parameter array.
							if (startGameSaveDescriptorParameter != null && startGameSaveDescriptorParameter.GameSaveDescriptor != null && startGameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor != null && startGameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor.SessionMode == Cyrotor.Framework.Session.SessionMode.SinglePlayer)
							{
								viewService.PostViewChange("Empty", new object[] { });
							}
							else
							{
								// Flags the live session with GSD metadata when element 0 is a
								// save descriptor with session data that is not single player.
								if (sessionService.Session != null && startGameSaveDescriptorParameter != null && startGameSaveDescriptorParameter.GameSaveDescriptor != null && startGameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor != null)
								{
									sessionService.Session.Metadata.SetMetadata("GSD", true);
								}

								bool changed = viewService.PostViewChange("OutGame", parameters);
								if (changed)
								{
									LoadingScreen.Lock("outgameview");
								}
							}
						}

						IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
						// Staging starts two frames after the view change was posted. It receives
						// the original array, including any non-parameter objects.
						yield return Coroutine.DoWaitForNumberOfFrames(2);

						runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), parameters);

						yield break;
					}
				}
			}

			if (parameters != null && parameters.Length > 0)
			{
				// An ExceptionPopup among the parameters resets the loading screen before the
				// OutGame view is posted.
				if (parameters.Any(parameter => parameter is ExceptionPopup))
				{
					LoadingScreen.ClearTags();
					LoadingScreen.ClearProgress();
					LoadingScreen.ClearRanges();
					LoadingScreen.Lock(string.Empty);
					LoadingScreen.SetTitle("Loading");
				}
			}

			if (viewService != null)
			{
				bool changed = viewService.PostViewChange("OutGame", parameters);
				if (changed)
				{
					LoadingScreen.Lock("outgameview");
				}
			}

			// Runs only on this fallthrough path; the reload and staging paths return before it.
			LoadingScreen.Unlock("runtime");
		}
	}
}
