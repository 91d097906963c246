/*
 * Runs one named runtime command from a component when Start is called, using the inspector values
 * or those set by Initialize, which therefore must be called before Start. Arguments are stored as
 * "key: value" strings and parsed back into a dictionary before the command is dispatched.
 * ExportWikiData is awaited as a task, while DoNothing, Exception and Crash run as coroutines that
 * report errors to OnException. When exitOnCompletion is set, the application quits with code 0 on
 * success and code 1 after an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cyrotor;
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury.Automation
{
	public class CommandExecutor : MonoBehaviour
	{
		[SerializeField]
		private bool exitOnCompletion;

		[SerializeField]
		private string command;

		[SerializeField]
		private List<string> commandArguments;

		private async void Start()
		{
			if (command != null)
			{
				await Run();
			}
		}

		public void Initialize(string command, Dictionary<string, string> commandArguments, bool exitOnCompletion)
		{
			this.command = command;
			// Each pair becomes "key: value", the same form the inspector list uses and RunCommand
			// splits back apart.
			this.commandArguments = new List<string>(from kvp in commandArguments
				select kvp.Key + ": " + kvp.Value);
			this.exitOnCompletion = exitOnCompletion;
		}

		private async Task Run()
		{
			Debug.LogFormat("[CommandExecutor] Executing runtime command '{0}'", command);
			try
			{
				await RunCommand();
			}
			catch (Exception exception)
			{
				Debug.LogError("[CommandExecutor] RunCommand threw an exception");
				Debug.LogException(exception);
				if (exitOnCompletion)
				{
					Debug.Log("[CommandExecutor] Exiting after command exception");
					ExitApplication(1);
				}
			}
		}

		private async Task RunCommand()
		{
			ArgumentParser argumentParser = new ArgumentParser();
			// Splits only at the first colon, so "target: C:/out" gives target = "C:/out". An
			// entry with no colon, or a repeated key, throws here, and Run catches it.
			Dictionary<string, string> arguments = commandArguments.Select((string arg) => arg.Split(new char[1] { ':' }, 2)).ToDictionary<string[], string, string>((string[] arg) => arg[0].Trim(), (string[] arg) => arg[1].Trim());
			if (!(command == "DoNothing"))
			{
				if (!(command == "Exception"))
				{
					if (!(command == "Crash"))
					{
						if (command == "ExportWikiData")
						{
							string dir = argumentParser.ParseArgument<string>(arguments, "target", false);
							await RunCommandAsTask(RuntimeCommand.ExportWikiData(dir));
							return;
						}
						throw new ArgumentException($"Unknown command: '{command}'");
					}
					string crashType = argumentParser.ParseArgument<string>(arguments, "crashType", true);
					Func<IEnumerator> crashCommand = () => RuntimeCommand.Crash(crashType);
					// The method returns as soon as the coroutine starts, so Run's catch sees only
					// setup errors; later errors go to OnException.
					UnityCoroutine.StartCoroutine(this, () => RunCommandAsCoroutine(crashCommand), OnException);
				}
				else
				{
					int delay = argumentParser.ParseArgument<int>(arguments, "delay", false);
					Func<IEnumerator> exceptionCommand = () => RuntimeCommand.Exception(delay);
					UnityCoroutine.StartCoroutine(this, () => RunCommandAsCoroutine(exceptionCommand), OnException);
				}
			}
			else
			{
				int exitDelay = argumentParser.ParseArgument<int>(arguments, "exitDelay", false);
				Func<IEnumerator> commandFunction = () => RuntimeCommand.DoNothing(exitDelay);
				UnityCoroutine.StartCoroutine(this, () => RunCommandAsCoroutine(commandFunction), OnException);
			}
		}

		/// <summary>
		/// Catches the task's exception itself so it can exit with code 1 instead of letting the
		/// exception reach Run.
		/// </summary>
		private async Task RunCommandAsTask(Task commandTask)
		{
			Exception exception = null;
			try
			{
				await commandTask;
			}
			catch (Exception ex)
			{
				exception = ex;
			}
			if (exception == null)
			{
				if (exitOnCompletion)
				{
					Debug.Log("[CommandExecutor] Exiting after command completion");
					ExitApplication(0);
				}
				return;
			}
			Debug.LogError("[CommandExecutor] Command threw an exception");
			Debug.LogException(exception);
			if (exitOnCompletion)
			{
				Debug.Log("[CommandExecutor] Exiting after command exception");
				ExitApplication(1);
			}
		}

		private IEnumerator RunCommandAsCoroutine(Func<IEnumerator> commandFunction)
		{
			yield return commandFunction();
			// Quits with code 0 once the command's enumerator has finished.
			if (exitOnCompletion)
			{
				Debug.Log("[CommandExecutor] Exiting after command completion");
				ExitApplication(0);
			}
		}

		private void OnException(object sender, CoroutineExceptionEventArgs eventArguments)
		{
			Debug.LogError("[CommandExecutor] Command threw an exception");
			Debug.LogException(eventArguments.Exception);
			if (exitOnCompletion)
			{
				Debug.Log("[CommandExecutor] Exiting after command exception");
				ExitApplication(1);
			}
		}

		private void ExitApplication(int exitCode)
		{
			Application.Quit(exitCode);
		}
	}
}
