// Stand-in for the framework's named accessibility thresholds that builds compare their version's accessibility with.
namespace Cyrotor.Framework
{
	public static class ApplicationAccessibility
	{
		public const Accessibility Debug = Accessibility.Debug;

		public const Accessibility Preview = Accessibility.Preview;
	}

	public static class AppVersionAccessibility
	{
		public const Accessibility PublicRelease = Accessibility.Release;
	}

	public static class ApplicationVersionAccessibility
	{
		public const Accessibility Devopenbeta = Accessibility.Beta;
	}

	public static class VersionAccessibility
	{
		public const Accessibility Experimental = Accessibility.Experimental;

		public const Accessibility Explorer = Accessibility.EnabledForPlayer;
	}

	public static class AccessibilityLevel
	{
		public const Accessibility MonoExperience = Accessibility.Public;
	}

	public static class ApplicationVersion
	{
		public static class AccessibilityStatus
		{
			public const Accessibility Reduced = Accessibility.Public;
		}
	}

	public static class AccessibilityRequirements
	{
		public const Accessibility Controller = Accessibility.Console;
	}
}
