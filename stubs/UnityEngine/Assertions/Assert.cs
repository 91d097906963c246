// Stand-in for the engine's Assertions.Assert.
namespace UnityEngine.Assertions
{
	/// <summary>
	/// These always run; Unity's are Conditional on UNITY_ASSERTIONS and vanish from release
	/// builds.
	/// </summary>
	public static class Assert
	{
		public static bool raiseExceptions { get; set; }

		private static void Fail(string message)
		{
			if (raiseExceptions)
			{
				throw new AssertionException(message);
			}
			Debug.LogAssertion(message);
		}

		public static void IsTrue(bool condition)
		{
			IsTrue(condition, null);
		}

		public static void IsTrue(bool condition, string message)
		{
			if (!condition)
			{
				Fail("Assertion failure. Value was False. " + message);
			}
		}

		public static void IsFalse(bool condition)
		{
			IsFalse(condition, null);
		}

		public static void IsFalse(bool condition, string message)
		{
			if (condition)
			{
				Fail("Assertion failure. Value was True. " + message);
			}
		}

		public static void IsNotNull(object value)
		{
			IsNotNull(value, null);
		}

		public static void IsNotNull(object value, string message)
		{
			if (value == null || (value is Object unityObject && unityObject == null))
			{
				Fail("Assertion failure. Value was Null. " + message);
			}
		}
	}

	public class AssertionException : System.Exception
	{
		public AssertionException(string message)
			: base(message)
		{
		}
	}
}
