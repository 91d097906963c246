// Stand-in for the framework's automation assertions.
using System;

namespace Cyrotor.Framework.Automation
{
	public static class Assert
	{
		public static void IsTrue(bool condition, string format = null, params object[] args)
		{
			if (!condition)
			{
				Assert.Fail(format ?? "Assertion failed: expected true.", args);
			}
		}

		public static void IsFalse(bool condition, string format = null, params object[] args)
		{
			if (condition)
			{
				Assert.Fail(format ?? "Assertion failed: expected false.", args);
			}
		}

		public static void IsNotNull(object value, string format = null, params object[] args)
		{
			if (value == null)
			{
				Assert.Fail(format ?? "Assertion failed: expected a value.", args);
			}
		}

		public static void IsNull(object value, string format = null, params object[] args)
		{
			if (value != null)
			{
				Assert.Fail(format ?? "Assertion failed: expected no value.", args);
			}
		}

		public static void Fail(string format, params object[] args)
		{
			string message = args != null && args.Length > 0 ? string.Format(format, args) : format;
			throw new AssertionException(message);
		}
	}

	public class AssertionException : Exception
	{
		public AssertionException(string message) : base(message)
		{
		}
	}
}
