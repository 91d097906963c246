/*
 * Rebuilds a UIStamp's tag set through four overloads. Each overload does nothing unless the stamp
 * is loaded; otherwise it first clears every tag and then adds a default tag, a conditional tag,
 * or whatever the custom tagger adds. The stamp is passed by ref so that changes land in the
 * caller's variable.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class StampUtils
	{
		/// <summary>
		/// Returning false adds no tag, which leaves the stamp with no tags or only its default
		/// tag.
		/// </summary>
		public delegate bool ConditionnalSingleTagger(out StaticString tag);
		public delegate void CustomTagger(ref UIStamp stamp);

        public static void RefreshTagsIfLoaded(ref UIStamp stamp, ConditionnalSingleTagger singleTagger)
		{
			if (stamp.IsLoaded)
			{
				stamp.ClearTags();

				if (singleTagger.Invoke(out StaticString tag))
				{
					stamp.AddTag(tag);
				}
			}
		}

        public static void RefreshTagsIfLoaded(ref UIStamp stamp, CustomTagger customTagger)
		{
			if (stamp.IsLoaded)
			{
				stamp.ClearTags();

                customTagger.Invoke(ref stamp);
			}
		}

		/// <summary>
		/// The default tag is added first, so when the tagger supplies a tag, the stamp ends with
		/// both.
		/// </summary>
		public static void RefreshTagsIfLoaded(ref UIStamp stamp, StaticString defaultTag, ConditionnalSingleTagger singleTagger)
		{
			if (stamp.IsLoaded)
			{
				stamp.ClearTags();
				stamp.AddTag(defaultTag);

				if (singleTagger.Invoke(out StaticString tag))
				{
					stamp.AddTag(tag);
				}
			}
		}

		public static void RefreshTagsIfLoaded(ref UIStamp stamp, StaticString defaultTag)
		{
			if (stamp.IsLoaded)
			{
				stamp.ClearTags();
				stamp.AddTag(defaultTag);
			}
		}
	}
}
