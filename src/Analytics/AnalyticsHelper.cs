using System;

namespace Cyrotor.Mercury.Analytics
{
	/// <summary>
	/// Shared tables of the analytics events.
	/// </summary>
	public static class AnalyticsHelper
	{
		/// <summary>
		/// For each session mode value, whether it is a multiplayer mode, as the text posted under
		/// "is_multiplayer". Filled by <see cref="Initialize"/>.
		/// </summary>
		public static string[] SessionMode = new string[0];

		/// <summary>
		/// Fills the tables. A session mode is multiplayer unless it names no session or a local,
		/// solo or single-player one.
		/// </summary>
		public static void Initialize()
		{
			Type sessionModeType = typeof(Cyrotor.Framework.Session.SessionMode);
			Array values = Enum.GetValues(sessionModeType);
			int length = 0;
			foreach (object value in values)
			{
				length = Math.Max(length, Convert.ToInt32(value) + 1);
			}

			string[] isMultiplayer = new string[length];
			for (int index = 0; index < length; index++)
			{
				isMultiplayer[index] = bool.FalseString;
			}

			foreach (object value in values)
			{
				int index = Convert.ToInt32(value);
				if (index < 0)
				{
					continue;
				}

				string name = Enum.GetName(sessionModeType, value).ToLowerInvariant();
				bool multiplayer = name != "none" && name != "local" && name != "solo" && !name.StartsWith("single");
				isMultiplayer[index] = multiplayer ? bool.TrueString : bool.FalseString;
			}

			AnalyticsHelper.SessionMode = isMultiplayer;
		}
	}
}
