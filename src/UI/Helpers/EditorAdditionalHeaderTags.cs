/*
 * Holds one shared constant, the group label "Optional", for editor header tags.
 */
namespace Cyrotor.Mercury.UI.Helpers
{
	public static class EditorAdditionalHeaderTags
	{
		public const string OptionalGroup = "Optional";
	}
}
