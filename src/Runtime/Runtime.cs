/*
 * Registers the game's runtime states on the framework state machine, with the bootstrapper as the
 * initial state. It also checks module names of the form [affix:/]modulename. The check validates
 * any affix against the known module folders and then hands the remaining name to the framework's
 * own check.
 */
using Cyrotor.Framework.Runtime;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cyrotor.Mercury.Runtime
{
	public class Runtime : Cyrotor.Framework.Runtime.Runtime
	{
		public Runtime() : base()
		{
			this.FiniteStateMachine.RegisterInitialState<RuntimeState_Bootstrapper>();
			this.FiniteStateMachine.RegisterState<RuntimeState_Configuration>();
			this.FiniteStateMachine.RegisterState<RuntimeState_InEditor>();
			this.FiniteStateMachine.RegisterState<RuntimeState_InGame>();
			this.FiniteStateMachine.RegisterState<RuntimeState_OutGame>();
			this.FiniteStateMachine.RegisterState<RuntimeState_Staging>();
			this.FiniteStateMachine.RegisterState<RuntimeState_MapEditor>();
		}

		/// <summary>
		/// check given runtime name is conform to the expected naming convention: [affix:/]modulename
		/// </summary>
		public static bool CheckRuntimeModuleName(string name, out string message, out string replacement)
		{
			// The pattern is unanchored and the name group needs only one character, so only an
			// empty name fails to match. For "mods:/Core", \w+ backtracks to "mod" and '.' takes
			// 's', giving affix "mods:/" (with ":/") and name "Core". For "a:/X" the affix needs
			// at least two characters before ":/", so the whole "a:/X" becomes the module name.
			Match match = new Regex("(?<affix>(\\w+.):\\/)?(?<runtimemodulename>.+)").Match(name);

			if (!match.Success)
			{
				message = "Invalid runtime module declaration: '" + name + "' which doesn't follow the naming convention '[affix:/]modulename'.";
				replacement = null;
				return false;
			}

			if (match.Groups["affix"].Success)
			{
				string affix = match.Groups["affix"].Value;

				// The compared affix value still ends in ":/", so a folder matches only if its
				// Affix holds that same text.
				if (!RuntimeManager.RuntimeModuleFolders.EnumerateRuntimeModuleFolders().Any(folder => folder.Affix == affix))
				{
					message = "Invalid affix: '" + affix + "' in runtime module declaration '" + name + "'.";
					replacement = null;
					return false;
				}
			}

			if (match.Groups["runtimemodulename"].Success)
			{
				name = match.Groups["runtimemodulename"].Value;
				return Cyrotor.Framework.Runtime.Runtime.CheckRuntimeModuleName(name, out message, out replacement);
			}
			else
			{
				message = "Invalid runtime module declaration: '" + name + "' which doesn't follow the naming convention '[affix:/]modulename'.";
				replacement = null;
				return false;
			}
		}
	}
}
