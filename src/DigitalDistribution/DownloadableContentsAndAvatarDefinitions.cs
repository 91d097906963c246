/*
 * Declares four downloadable-content entries and a family of avatar definitions that write their
 * assets into an avatar summary. Each content class passes a fixed index, name, identifier,
 * sharing mode, type and display flags to its base constructor, then sets a release date and picks
 * a store link for the running digital platform. The avatar definitions share one abstract base
 * whose non-ref Apply passes the depiction's Asked summary by reference to the subclass override,
 * which writes into it. Beard and costume overrides choose a reduced-resolution asset from the
 * summary's reduction level and fall back to the full-resolution one.
 */
namespace Cyrotor.Mercury.DigitalDistribution
{
	/// <summary>
	/// Content entry with index 1, flagged NoStore, unlike DownloadableContent2 which uses
	/// DisplayFlags.None with otherwise matching base arguments.
	/// </summary>
	public class DownloadableContent1 : Cyrotor.Mercury.DigitalDistribution.DownloadableContent
	{
		internal readonly static Cyrotor.StaticString ReadOnlyName = new Cyrotor.StaticString("Pre-purchase");

		internal readonly static Cyrotor.Framework.DigitalDistribution.DownloadableContentIdentifier DownloadableContentIdentifier = new Cyrotor.Framework.DigitalDistribution.DownloadableContentIdentifier(1633651ul);

		/// <summary>
		/// OfferId is the same string in DownloadableContent1 and DownloadableContent2, while
		/// ItemId and ProductId differ between them.
		/// </summary>
		internal readonly static string OfferId = "EPIC_OFFER_ID_PLACEHOLDER";

		internal readonly static string ItemId = "EPIC_ITEM_ID_PLACEHOLDER_1";

		internal readonly static string ProductId = "02_preorder_bonus_items";
		/// <summary>
		/// The first base argument is a small per-class index (1 to 4 in this file), separate from
		/// the numeric DownloadableContentIdentifier passed third.
		/// </summary>
		public DownloadableContent1() : base(1, ReadOnlyName, DownloadableContentIdentifier, true, Cyrotor.Mercury.DigitalDistribution.DownloadableContentSharing.SharedByServer, Cyrotor.Mercury.DigitalDistribution.DownloadableContentType.Addon, Cyrotor.Mercury.DigitalDistribution.DownloadableContentDisplayFlags.NoStore)
		{
			// The four ReleaseDate values in this file differ only in their seconds field, which
			// increases with the class index.
			ReleaseDate = new System.DateTime(2021, 8, 17, 18, 0, 1);
			// The platform is read once, at construction, so an instance built before the platform
			// is known keeps the default branch's empty link.
			switch (Cyrotor.Framework.Application.DigitalPlatform)
			{
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Steam:
					StoreUrl = "https://store.steampowered.com/app/1633651/HUMANKIND_PrePurchase/";
					break;
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Epic:
					StoreUrl = "https://www.epicgames.com/store/p/humankind--digital-deluxe";
					break;
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Stadia:
					StoreUrl = "https://stadia.google.com/games/humankind";
					break;
				default:
					// Unlisted platforms get an empty string rather than null, so StoreUrl always
					// holds a string after construction.
					StoreUrl = string.Empty;
					break;
			}
		}
	}
	/// <summary>
	/// Content entry with index 2, the only one here without a Hidden or NoStore display flag.
	/// </summary>
	public class DownloadableContent2 : Cyrotor.Mercury.DigitalDistribution.DownloadableContent
	{
		internal readonly static Cyrotor.StaticString ReadOnlyName = new Cyrotor.StaticString("Deluxe");

		internal readonly static Cyrotor.Framework.DigitalDistribution.DownloadableContentIdentifier DownloadableContentIdentifier = new Cyrotor.Framework.DigitalDistribution.DownloadableContentIdentifier(1633650ul);

		internal readonly static string OfferId = "EPIC_OFFER_ID_PLACEHOLDER";

		internal readonly static string ItemId = "EPIC_ITEM_ID_PLACEHOLDER_2";

		internal readonly static string ProductId = "04_digitaldeluxe_items";
		public DownloadableContent2() : base(2, ReadOnlyName, DownloadableContentIdentifier, true, Cyrotor.Mercury.DigitalDistribution.DownloadableContentSharing.SharedByServer, Cyrotor.Mercury.DigitalDistribution.DownloadableContentType.Addon, Cyrotor.Mercury.DigitalDistribution.DownloadableContentDisplayFlags.None)
		{
			ReleaseDate = new System.DateTime(2021, 8, 17, 18, 0, 2);
			switch (Cyrotor.Framework.Application.DigitalPlatform)
			{
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Steam:
					StoreUrl = "https://store.steampowered.com/app/1633650/HUMANKIND_Deluxe/";
					break;
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Epic:
					// The Epic and Stadia links here are the same strings that
					// DownloadableContent1 uses.
					StoreUrl = "https://www.epicgames.com/store/p/humankind--digital-deluxe";
					break;
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Stadia:
					StoreUrl = "https://stadia.google.com/games/humankind";
					break;
				default:
					StoreUrl = string.Empty;
					break;
			}
		}
	}
	/// <summary>
	/// Content entry with index 3, Hidden and declaring no OfferId, ItemId or ProductId fields; its
	/// three store links match DownloadableContent4's.
	/// </summary>
	public class DownloadableContent3 : Cyrotor.Mercury.DigitalDistribution.DownloadableContent
	{
		internal readonly static Cyrotor.StaticString ReadOnlyName = new Cyrotor.StaticString("GlobalDefault1");

		internal readonly static Cyrotor.Framework.DigitalDistribution.DownloadableContentIdentifier DownloadableContentIdentifier = new Cyrotor.Framework.DigitalDistribution.DownloadableContentIdentifier(1704220ul);
		public DownloadableContent3() : base(3, ReadOnlyName, DownloadableContentIdentifier, true, Cyrotor.Mercury.DigitalDistribution.DownloadableContentSharing.SharedByServer, Cyrotor.Mercury.DigitalDistribution.DownloadableContentType.Addon, Cyrotor.Mercury.DigitalDistribution.DownloadableContentDisplayFlags.Hidden)
		{
			ReleaseDate = new System.DateTime(2021, 8, 17, 18, 0, 3);
			switch (Cyrotor.Framework.Application.DigitalPlatform)
			{
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Steam:
					StoreUrl = "https://store.steampowered.com/app/1124300/HUMANKIND/";
					break;
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Epic:
					StoreUrl = "https://www.epicgames.com/store/p/humankind";
					break;
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Stadia:
					StoreUrl = "https://stadia.google.com/games/humankind";
					break;
				default:
					StoreUrl = string.Empty;
					break;
			}
		}
	}
	public class DownloadableContent4 : Cyrotor.Mercury.DigitalDistribution.DownloadableContent
	{
		internal readonly static Cyrotor.StaticString ReadOnlyName = new Cyrotor.StaticString("DevTeam");

		internal readonly static Cyrotor.Framework.DigitalDistribution.DownloadableContentIdentifier DownloadableContentIdentifier = new Cyrotor.Framework.DigitalDistribution.DownloadableContentIdentifier(719860ul);
		/// <summary>
		/// Unlike the three other entries, this one passes DownloadableContentType.Update instead
		/// of Addon; it is also Hidden.
		/// </summary>
		public DownloadableContent4() : base(4, ReadOnlyName, DownloadableContentIdentifier, true, Cyrotor.Mercury.DigitalDistribution.DownloadableContentSharing.SharedByServer, Cyrotor.Mercury.DigitalDistribution.DownloadableContentType.Update, Cyrotor.Mercury.DigitalDistribution.DownloadableContentDisplayFlags.Hidden)
		{
			ReleaseDate = new System.DateTime(2021, 8, 17, 18, 0, 4);
			switch (Cyrotor.Framework.Application.DigitalPlatform)
			{
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Steam:
					StoreUrl = "https://store.steampowered.com/app/1124300/HUMANKIND/";
					break;
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Epic:
					StoreUrl = "https://www.epicgames.com/store/p/humankind";
					break;
				case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Stadia:
					StoreUrl = "https://stadia.google.com/games/humankind";
					break;
				default:
					StoreUrl = string.Empty;
					break;
			}
		}
	}
}
namespace Cyrotor.Mercury.Avatar
{
	/// <summary>
	/// Base for datatable-keyed avatar parts; each subclass implements the ref Apply and overwrites
	/// only the summary fields it owns.
	/// </summary>
	public abstract class AvatarAbstractDefinition : Cyrotor.Mercury.Data.DatatableElementWithByteKey
	{
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DlcPrerequisite;
		public abstract void Apply(ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary depiction);
		/// <summary>
		/// Entry point that takes a depiction object; it hands depiction.Asked by reference, so the
		/// override's writes land in that field rather than in a copy.
		/// </summary>
		public void Apply(Cyrotor.Mercury.Terrain.Avatar.AvatarDepictionDirector director, Cyrotor.Mercury.Terrain.Avatar.AvatarDepiction depiction)
		{
			Apply(ref depiction.Asked);
		}
		protected AvatarAbstractDefinition() { }
	}
	public class AvatarBeardMorphDefinition : Cyrotor.Mercury.Avatar.AvatarAbstractDefinition
	{
		/// <summary>
		/// Static, non-readonly string holding "None", reachable as
		/// AvatarBeardMorphDefinition.None.
		/// </summary>
		public static string None = "None";
		[UnityEngine.SerializeField]
		[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(UnityEngine.Material))]
		public Cyrotor.Framework.Guid MidResMaterial = Cyrotor.Framework.Guid.Null;
		[UnityEngine.SerializeField]
		[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(UnityEngine.Material))]
		public Cyrotor.Framework.Guid QuarterResMaterial = Cyrotor.Framework.Guid.Null;
		[UnityEngine.SerializeField]
		[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(UnityEngine.Material))]
		public Cyrotor.Framework.Guid Material = Cyrotor.Framework.Guid.Null;
		public string MorphAssetName;
		[UnityEngine.SerializeField]
		[Cyrotor.Framework.DatatableElementReference(typeof(Cyrotor.Mercury.Avatar.AvatarBodyDefinition))]
		public Cyrotor.Framework.DatatableElementReference BodyPrerequisite;
		/// <summary>
		/// BeardDecal starts as Material and is replaced only when the matching reduced material is
		/// set; for example, at QuarterRes with QuarterResMaterial null and Material set, the decal
		/// stays Material and an error is logged only if LogMissingReducedAssets is on.
		/// </summary>
		public override void Apply(ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary depiction)
		{
			depiction.BeardDecal = Material;
			switch (depiction.ReductionLevel)
			{
				case Cyrotor.Graphics.TextureReduction.ReductionLevel.MidRes:
					if (!MidResMaterial.IsNull)
					{
						depiction.BeardDecal = MidResMaterial;
					}
					else if (!Material.IsNull && Cyrotor.Mercury.Terrain.Avatar.ReductionSettings.LogMissingReducedAssets)
					{
						Cyrotor.Diagnostics.LogError("Missing mid res material for " + base.name + ", please generate it by displaying it in Avatar Editor and using the \"Generate reduced materials\" button");
					}
					break;
				case Cyrotor.Graphics.TextureReduction.ReductionLevel.QuarterRes:
					if (!QuarterResMaterial.IsNull)
					{
						depiction.BeardDecal = QuarterResMaterial;
					}
					else if (!Material.IsNull && Cyrotor.Mercury.Terrain.Avatar.ReductionSettings.LogMissingReducedAssets)
					{
						Cyrotor.Diagnostics.LogError("Missing quarter res material for " + base.name + ", please generate it by displaying it in Avatar Editor and using the \"Generate reduced materials\" button");
					}
					break;
				case Cyrotor.Graphics.TextureReduction.ReductionLevel.FullRes:
					break;
				default:
					// Unsupported levels still keep the full-res Material already written above,
					// so the summary gets a decal either way.
					Cyrotor.Diagnostics.LogError(string.Format("Reduction level {0} is not supported by {1}. Full res material will be used.", depiction.ReductionLevel, typeof(Cyrotor.Mercury.Avatar.AvatarBeardMorphDefinition).Name));
					break;
			}
			// The morph name is written for every reduction level, including the unsupported one.
			depiction.BeardMorph = MorphAssetName;
		}
		public override void Initialize()
		{
			// Base initialization runs first, then the body reference's static strings are set up.
			base.Initialize();
			BodyPrerequisite.InitializeStaticStrings();
		}
	}
	/// <summary>
	/// Body definition whose Apply writes only the prefab; Gender and AllowedFragmentSlots are kept
	/// as serialized data and not read in this class.
	/// </summary>
	public class AvatarBodyDefinition : Cyrotor.Mercury.Avatar.AvatarAbstractDefinition
	{
		[UnityEngine.SerializeField]
		[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(UnityEngine.GameObject))]
		public Cyrotor.Framework.Guid Prefab = Cyrotor.Framework.Guid.Null;
		[UnityEngine.SerializeField]
		public Cyrotor.Mercury.Avatar.Gender Gender;
		[UnityEngine.SerializeField]
		public Cyrotor.Mercury.Avatar.AvatarFragmentSlots[] AllowedFragmentSlots;
		public override void Apply(ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary depiction)
		{
			depiction.Body = Prefab;
		}
	}
	public class AvatarColorDefinition : Cyrotor.Mercury.Avatar.AvatarAbstractDefinition
	{
		[UnityEngine.SerializeField]
		public UnityEngine.Color Color;
		[UnityEngine.SerializeField]
		public Cyrotor.Mercury.Avatar.AvatarColorSlots AvatarColorSlot;
		/// <summary>
		/// Not serialized, so it starts false on every instance and limits the wrong-type warning
		/// to once per instance.
		/// </summary>
		[System.NonSerializedAttribute]
		private bool warningDisplayed;
		/// <summary>
		/// Eye is the only slot applied without complaint; Costume, Haircut, Hairiness and Skin are
		/// still applied after a one-time warning, and any other value logs an error on every call
		/// and changes nothing.
		/// </summary>
		public override void Apply(ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary depiction)
		{
			switch (AvatarColorSlot)
			{
				case Cyrotor.Mercury.Avatar.AvatarColorSlots.Costume:
					LogWarningWrongType(AvatarColorSlot);
					depiction.ChangeCostumeColor(Color, UnityEngine.Color.white);
					break;
				case Cyrotor.Mercury.Avatar.AvatarColorSlots.Eye:
					depiction.ChangeEyeColor(Color);
					break;
				case Cyrotor.Mercury.Avatar.AvatarColorSlots.Haircut:
					LogWarningWrongType(AvatarColorSlot);
					// The single Color fills the first two arguments, and the remaining two are
					// white.
					depiction.ChangeHairColor(Color, Color, UnityEngine.Color.white, UnityEngine.Color.white);
					break;
				case Cyrotor.Mercury.Avatar.AvatarColorSlots.Hairiness:
					LogWarningWrongType(AvatarColorSlot);
					// Same argument pattern as the haircut case: Color twice, then white twice.
					depiction.ChangeHairinessColor(Color, Color, UnityEngine.Color.white, UnityEngine.Color.white);
					break;
				case Cyrotor.Mercury.Avatar.AvatarColorSlots.Skin:
					LogWarningWrongType(AvatarColorSlot);
					depiction.ChangeSkinColor(Color, UnityEngine.Color.white);
					break;
				default:
					LogErrorWrongType(AvatarColorSlot);
					break;
			}
		}
		/// <summary>
		/// Warns once per instance, naming this type, the slot and AvatarMultipleColorDefinition as
		/// the type to use instead.
		/// </summary>
		private void LogWarningWrongType(Cyrotor.Mercury.Avatar.AvatarColorSlots slot)
		{
			if (!warningDisplayed)
			{
				Cyrotor.Diagnostics.LogWarning("This depiction of type {0} should not be used for {1}, use {2}", new object[] { typeof(Cyrotor.Mercury.Avatar.AvatarColorDefinition), slot.ToString(), typeof(Cyrotor.Mercury.Avatar.AvatarMultipleColorDefinition) });
				warningDisplayed = true;
			}
		}
		/// <summary>
		/// Unlike the warning, this error is not throttled and repeats on each Apply.
		/// </summary>
		private void LogErrorWrongType(Cyrotor.Mercury.Avatar.AvatarColorSlots slot)
		{
			Cyrotor.Diagnostics.LogError("This depiction of type {0} should not be used for {1}", new object[] { typeof(Cyrotor.Mercury.Avatar.AvatarColorDefinition), slot.ToString() });
		}
	}
	/// <summary>
	/// Costume definition; Apply writes the prefab, the Large flag and a body mask chosen by
	/// reduction level.
	/// </summary>
	public class AvatarCostumDefinition : Cyrotor.Mercury.Avatar.AvatarAbstractDefinition
	{
		[UnityEngine.SerializeField]
		[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(UnityEngine.GameObject))]
		public Cyrotor.Framework.Guid Prefab = Cyrotor.Framework.Guid.Null;
		[UnityEngine.SerializeField]
		[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(UnityEngine.Texture2D))]
		public Cyrotor.Framework.Guid BodyMask = Cyrotor.Framework.Guid.Null;
		[UnityEngine.SerializeField]
		[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(UnityEngine.Texture2D))]
		public Cyrotor.Framework.Guid BodyMaskMidRes = Cyrotor.Framework.Guid.Null;
		[UnityEngine.SerializeField]
		[Cyrotor.Graphics.Fx.FakeAssetReference(typeof(UnityEngine.Texture2D))]
		public Cyrotor.Framework.Guid BodyMaskQuarterRes = Cyrotor.Framework.Guid.Null;
		[UnityEngine.SerializeField]
		[Cyrotor.Framework.DatatableElementReference(typeof(Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition))]
		public Cyrotor.Framework.DatatableElementReference AffinityPrerequisiteReference;
		[UnityEngine.SerializeField]
		public Cyrotor.Mercury.Avatar.Gender GenderPrerequisite;
		[UnityEngine.SerializeField]
		public bool Large;
		public override void Apply(ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary depiction)
		{
			// The mask is chosen into a local and written only after the switch, so the summary
			// gets exactly one mask value per call.
			Cyrotor.Framework.Guid bodyMask = BodyMask;
			switch (depiction.ReductionLevel)
			{
				case Cyrotor.Graphics.TextureReduction.ReductionLevel.MidRes:
					// The fallback works as in the beard definition: the reduced mask wins when
					// set, otherwise BodyMask stays and an error is logged if BodyMask is set and
					// LogMissingReducedAssets is on.
					if (!BodyMaskMidRes.IsNull)
					{
						bodyMask = BodyMaskMidRes;
					}
					else if (!BodyMask.IsNull && Cyrotor.Mercury.Terrain.Avatar.ReductionSettings.LogMissingReducedAssets)
					{
						Cyrotor.Diagnostics.LogError("Missing mid res body mask for " + base.name + ", please generate it by displaying it in Avatar Editor and using the \"Generate reduced materials\" button");
					}
					break;
				case Cyrotor.Graphics.TextureReduction.ReductionLevel.QuarterRes:
					if (!BodyMaskQuarterRes.IsNull)
					{
						bodyMask = BodyMaskQuarterRes;
					}
					else if (!BodyMask.IsNull && Cyrotor.Mercury.Terrain.Avatar.ReductionSettings.LogMissingReducedAssets)
					{
						Cyrotor.Diagnostics.LogError("Missing quarter res body mask for " + base.name + ", please generate it by displaying it in Avatar Editor and using the \"Generate reduced materials\" button");
					}
					break;
				case Cyrotor.Graphics.TextureReduction.ReductionLevel.FullRes:
					break;
				default:
					// An unsupported level keeps BodyMask, and Prefab and Large are still applied
					// below.
					Cyrotor.Diagnostics.LogError(string.Format("Reduction level {0} is not supported by {1}. Full res body mask will be used.", depiction.ReductionLevel, typeof(Cyrotor.Mercury.Avatar.AvatarCostumDefinition).Name));
					break;
			}
			// These three writes run for every reduction level, so they always replace the
			// summary's previous costume data.
			depiction.Costume = Prefab;
			depiction.CostumeIsLarge = Large;
			depiction.CostumeBodyMask = bodyMask;
		}
		/// <summary>
		/// GenderPrerequisite and AffinityPrerequisiteReference are not read by Apply; only the
		/// reference's static strings are prepared here.
		/// </summary>
		public override void Initialize()
		{
			// Base initialization must run before the reference's static strings are initialized,
			// as in the beard definition.
			base.Initialize();
			AffinityPrerequisiteReference.InitializeStaticStrings();
		}
	}
}
