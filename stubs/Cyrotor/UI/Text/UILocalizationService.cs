// Stand-in for the framework's UI localization service: the modifiers applied to a translation.
using System;

namespace Cyrotor.UI
{
	public class UILocalizationService
	{
		[Flags]
		public enum Modifiers
		{
			None = 0,
			Upper = 1
		}
	}
}
