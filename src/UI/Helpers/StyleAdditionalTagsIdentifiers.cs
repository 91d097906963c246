/*
 * Holds named tag constants as static readonly StaticString fields. Each field is built once
 * during type initialization from a literal equal to its field name, so all callers share one
 * instance per name.
 */
namespace Cyrotor.Mercury.UI.Helpers
{
	public static class StyleAdditionalTagsIdentifiers
	{
		/// <summary>
		/// In this class each literal matches its field name exactly. Renaming a field leaves the
		/// tag text unchanged unless the literal is edited too.
		/// </summary>
		public static readonly StaticString Active = new StaticString("Active");

		public static readonly StaticString Better = new StaticString("Better");

		public static readonly StaticString Bought = new StaticString("Bought");

		/// <summary>
		/// The text is kept exactly as written, so matching on this tag needs the same letters and
		/// case.
		/// </summary>
		public static readonly StaticString Dead = new StaticString("Dead");

		public static readonly StaticString Demand = new StaticString("Demand");

		public static readonly StaticString Draw = new StaticString("Draw");

		public static readonly StaticString Extension = new StaticString("Extension");

		public static readonly StaticString Fame = new StaticString("Fame");

		/// <summary>
		/// First and Last are separate literals; neither is derived from the other.
		/// </summary>
		public static readonly StaticString First = new StaticString("First");

		public static readonly StaticString Future = new StaticString("Future");

		public static readonly StaticString Highlighted = new StaticString("Highlighted");

		public static readonly StaticString HasPlayed = new StaticString("HasPlayed");

		public static readonly StaticString Inactive = new StaticString("Inactive");

		public static readonly StaticString Invalid = new StaticString("Invalid");

		public static readonly StaticString Last = new StaticString("Last");

		/// <summary>
		/// Left and Right are independent values. Reversed further down is its own tag and not a
		/// combination of these two.
		/// </summary>
		public static readonly StaticString Left = new StaticString("Left");

		public static readonly StaticString Local = new StaticString("Local");

		/// <summary>
		/// LockedByYou and LockedByThem are distinct strings, not built from Locked. Code that
		/// wants more than one of them must use each separately.
		/// </summary>
		public static readonly StaticString Locked = new StaticString("Locked");

		public static readonly StaticString LockedByYou = new StaticString("LockedByYou");

		public static readonly StaticString LockedByThem = new StaticString("LockedByThem");

		/// <summary>
		/// The field and its literal share this exact spelling, so code referring to it must use
		/// "Loosing".
		/// </summary>
		public static readonly StaticString Loosing = new StaticString("Loosing");

		public static readonly StaticString Negative = new StaticString("Negative");

		public static readonly StaticString Obsolete = new StaticString("Obsolete");

		/// <summary>
		/// The three Over entries are separate constants, one per name listed.
		/// </summary>
		public static readonly StaticString OverDiplomacyScreen = new StaticString("OverDiplomacyScreen");

		public static readonly StaticString OverCivilizationPanel = new StaticString("OverCivilizationPanel");

		public static readonly StaticString OverFullscreen = new StaticString("OverFullscreen");

		public static readonly StaticString Overlapping = new StaticString("Overlapping");

		public static readonly StaticString Past = new StaticString("Past");

		public static readonly StaticString Read = new StaticString("Read");

		public static readonly StaticString Ready = new StaticString("Ready");

		public static readonly StaticString Refused = new StaticString("Refused");

		public static readonly StaticString Reversed = new StaticString("Reversed");

		public static readonly StaticString Right = new StaticString("Right");

		public static readonly StaticString Selected = new StaticString("Selected");

		public static readonly StaticString Trait = new StaticString("Trait");

        /// <summary>
        /// Army, District, Squadron and Unit are plain literals like the rest, despite their
        /// different indentation.
        /// </summary>
        public static readonly StaticString Army = new StaticString("Army");

        public static readonly StaticString District = new StaticString("District");

        public static readonly StaticString Squadron = new StaticString("Squadron");

        public static readonly StaticString Unit = new StaticString("Unit");

		public static readonly StaticString Valid = new StaticString("Valid");

		public static readonly StaticString Winning = new StaticString("Winning");

		public static readonly StaticString Worse = new StaticString("Worse");

		public static readonly StaticString Open = new StaticString("Open");

		public static readonly StaticString Warning = new StaticString("Warning");

		/// <summary>
		/// The numbered levels run from Level0 to Level3 only, so no constant exists here for a
		/// level above 3.
		/// </summary>
		public static readonly StaticString Level0 = new StaticString("Level0");

		public static readonly StaticString Level1 = new StaticString("Level1");

		public static readonly StaticString Level2 = new StaticString("Level2");

		public static readonly StaticString Level3 = new StaticString("Level3");

		public static readonly StaticString Unavailable = new StaticString("Unavailable");
		
		public static readonly StaticString Extended = new StaticString("Extended");

		public static readonly StaticString Dragging = new StaticString("Dragging");

		public static readonly StaticString NotEnoughResources = new StaticString("NotEnoughResources");

		/// <summary>
		/// Strategic and Luxury are two independent tags.
		/// </summary>
		public static readonly StaticString Strategic = new StaticString("Strategic");

		public static readonly StaticString Luxury = new StaticString("Luxury");

		/// <summary>
		/// NotReligiousLeader is its own string rather than the absence of ReligiousLeader.
		/// </summary>
		public static readonly StaticString ReligiousLeader = new StaticString("ReligiousLeader");

		public static readonly StaticString NotReligiousLeader = new StaticString("NotReligiousLeader");

		public static readonly StaticString ReligiousInfluencer = new StaticString("ReligiousInfluencer");

		/// <summary>
		/// Empty and Filled are two distinct tags.
		/// </summary>
		public static readonly StaticString Empty = new StaticString("Empty");

		public static readonly StaticString Filled = new StaticString("Filled");
		
		public static readonly StaticString Preview = new StaticString("Preview");

		public static readonly StaticString War = new StaticString("War");
		
		public static readonly StaticString Revolution = new StaticString("Revolution");

		/// <summary>
		/// RevolutionIncoming is a separate literal from Revolution.
		/// </summary>
		public static readonly StaticString RevolutionIncoming = new StaticString("RevolutionIncoming");

		/// <summary>
		/// Archetype, Bias and Strength close the list.
		/// </summary>
		public static readonly StaticString Archetype = new StaticString("Archetype");

		public static readonly StaticString Bias = new StaticString("Bias");

		public static readonly StaticString Strength = new StaticString("Strength");
    }
}
