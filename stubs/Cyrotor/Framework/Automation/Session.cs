// Stand-in for the framework's automation session: configured from the command line (--automation [test names]), it runs the [Test] coroutines one after another and reports each passed or failed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Cyrotor.Framework.Automation
{
	public static class Session
	{
		public const string Option = "--automation";

		private static readonly List<TestResult> results = new List<TestResult>();

		public static SessionConfiguration SessionConfiguration { get; set; }

		public static string LastMessage { get; private set; }

		public static IReadOnlyList<TestResult> Results
		{
			get
			{
				return Session.results;
			}
		}

		public static bool IsOver { get; private set; }

		public static void SetLastMessage(string message)
		{
			Session.LastMessage = message;
		}

		public static bool Configure(string[] commandLine)
		{
			Session.SessionConfiguration = null;
			Session.results.Clear();
			Session.IsOver = false;
			int index = Array.FindIndex(commandLine, argument => string.Equals(argument, Session.Option, StringComparison.OrdinalIgnoreCase));
			if (index < 0)
			{
				return false;
			}
			var configuration = new SessionConfiguration
			{
				Name = "Automation",
				MultiplayerSessionName = "Automation",
				OutputFolder = System.IO.Path.Combine(Application.TempDirectory, "Automation")
			};
			for (index++; index < commandLine.Length && !commandLine[index].StartsWith("-") && !commandLine[index].StartsWith("+"); index++)
			{
				configuration.TestNames.Add(commandLine[index]);
			}
			Directory.CreateDirectory(configuration.OutputFolder);
			Session.SessionConfiguration = configuration;
			return true;
		}

		public static UnityCoroutine Start(MonoBehaviour owner)
		{
			return UnityCoroutine.StartCoroutine(owner, Session.DoRun(owner));
		}

		public static IEnumerable<MethodInfo> FindTests()
		{
			string framework = typeof(TestAttribute).Assembly.GetName().Name;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(assembly => assembly.GetReferencedAssemblies().Any(name => name.Name == framework)))
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException exception)
				{
					types = exception.Types.Where(type => type != null).ToArray();
				}
				foreach (Type type in types)
				{
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).OrderBy(method => method.MetadataToken))
					{
						if (method.IsDefined(typeof(TestAttribute), false) && typeof(IEnumerator).IsAssignableFrom(method.ReturnType) && method.GetParameters().Length == 0)
						{
							yield return method;
						}
					}
				}
			}
		}

		private static IEnumerator DoRun(MonoBehaviour owner)
		{
			List<MethodInfo> tests = Session.FindTests().ToList();
			List<string> names = Session.SessionConfiguration.TestNames;
			Diagnostics.Log("[Automation] Session '{0}' runs {1}.", Session.SessionConfiguration.Name, names.Count == 0 ? "all tests" : string.Join(", ", names));
			foreach (string name in names.Where(name => !tests.Any(test => test.Name == name)))
			{
				Session.Report(new TestResult(name, "no test has that name"));
			}
			foreach (MethodInfo test in tests.Where(test => names.Count == 0 || names.Contains(test.Name)))
			{
				yield return Session.DoRunTest(owner, test);
			}
			int failed = Session.results.Count(result => !result.Passed);
			Diagnostics.Log("[Automation] Session over: {0} passed, {1} failed.", Session.results.Count - failed, failed);
			Session.IsOver = true;
			Application.Quit(failed == 0 ? 0 : 1);
		}

		private static IEnumerator DoRunTest(MonoBehaviour owner, MethodInfo test)
		{
			string failure = null;
			Action<LogMessage> onMessage = message =>
			{
				if (failure == null && message.LogLevel >= LogLevel.Error)
				{
					failure = "error logged: " + message.Message;
				}
			};
			UnityEngine.Application.LogCallback onLog = (condition, stackTrace, type) =>
			{
				if (failure == null && (type == LogType.Error || type == LogType.Exception || type == LogType.Assert))
				{
					failure = "error logged: " + condition;
				}
			};
			Diagnostics.Log("[Automation] Test '{0}' starts: {1}", test.Name, test.GetCustomAttribute<TestAttribute>().Description);
			Diagnostics.MessageLogged += onMessage;
			UnityEngine.Application.logMessageReceived += onLog;
			UnityCoroutine coroutine = null;
			try
			{
				coroutine = UnityCoroutine.StartCoroutine(owner, () => (IEnumerator)test.Invoke(null, null), (sender, e) =>
				{
					Exception exception = e.Exception is TargetInvocationException ? e.Exception.InnerException : e.Exception;
					failure = (exception is AssertionException ? "assertion failed: " + exception.Message : "exception: " + exception) + (failure != null ? " (first " + failure + ")" : string.Empty);
				});
				while (!coroutine.IsFinished)
				{
					yield return null;
				}
			}
			finally
			{
				Diagnostics.MessageLogged -= onMessage;
				UnityEngine.Application.logMessageReceived -= onLog;
			}
			Session.Report(new TestResult(test.Name, failure));
		}

		private static void Report(TestResult result)
		{
			Session.results.Add(result);
			if (result.Passed)
			{
				Diagnostics.Log("[Automation] Test '{0}' passed.", result.Name);
			}
			else
			{
				Diagnostics.LogError("[Automation] Test '{0}' failed: {1}", result.Name, result.Failure);
			}
		}
	}

	public class SessionConfiguration
	{
		public string OutputFolder { get; set; }

		public string Name { get; set; }

		public string MultiplayerSessionName { get; set; }

		public List<string> TestNames { get; } = new List<string>();
	}

	public class TestResult
	{
		public TestResult(string name, string failure)
		{
			this.Name = name;
			this.Failure = failure;
		}

		public string Name { get; }

		public string Failure { get; }

		public bool Passed
		{
			get
			{
				return this.Failure == null;
			}
		}
	}
}
