using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Data helpers of the UI: finds the UI mappers (by name, by enum value, by notification data
	/// type) and the titles, descriptions and images they hold. One instance is kept in
	/// <see cref="Utils.DataUtils"/>; it reads the UI mapper database when it is created.
	/// </summary>
	public class DataUtils
	{
		/// <summary>
		/// The names of the sizes of the images that a UI mapper holds (images are kept by the name
		/// of their size).
		/// </summary>
		public static class ImageSize
		{
			public static readonly StaticString Picto = new StaticString("Picto");

			public static readonly StaticString Small = new StaticString("Small");

			public static readonly StaticString Medium = new StaticString("Medium");

			public static readonly StaticString Large = new StaticString("Large");

			public static readonly StaticString Tooltip = new StaticString("Tooltip");

			public static readonly StaticString ScenarioFullscreen = new StaticString("ScenarioFullscreen");

			public static readonly StaticString ScenarioCard = new StaticString("ScenarioCard");

			public static readonly StaticString FactionCard = new StaticString("FactionCard");

			public static readonly StaticString NotificationIntrusive = new StaticString("NotificationIntrusive");

			public static readonly StaticString NotificationBackground = new StaticString("NotificationBackground");

			public static readonly StaticString NotificationIcon = new StaticString("NotificationIcon");

			public static readonly StaticString AvatarBackground = new StaticString("AvatarBackground");

			public static readonly StaticString AvatarShadow = new StaticString("AvatarShadow");

			public static readonly StaticString TechnologyScreenItemBackground = new StaticString("TechnologyScreenItemBackground");

			public static readonly StaticString TechnologyScreenHeaderBackground = new StaticString("TechnologyScreenHeaderBackground");

			public static readonly StaticString TechnologyPopupBackground = new StaticString("TechnologyPopupBackground");

			public static readonly StaticString TenetScreenItemBackground = new StaticString("TenetScreenItemBackground");

			public static readonly StaticString CivicsArtwork = new StaticString("CivicsArtwork");

			public static readonly StaticString DiplomaticPortraitFrame = new StaticString("DiplomaticPortraitFrame");

			public static readonly StaticString TutorialProfile = new StaticString("TutorialProfile");

			public static readonly StaticString TutorialProfileGlow = new StaticString("TutorialProfileGlow");

			public static readonly StaticString TutorialVideoThumbnail = new StaticString("TutorialVideoThumbnail");

			public static readonly StaticString ArtificialWonderCard = new StaticString("ArtificialWonderCard");

			public static readonly StaticString ChestMask = new StaticString("ChestMask");

			public static readonly StaticString QRCode = new StaticString("QRCode");
		}

		/// <summary>
		/// A shared list of additional style tags: clear it, add the tags, then hand it over.
		/// </summary>
		public PerformanceList<StaticString> AdditionalTagAcc = new PerformanceList<StaticString>(8);

		/// <summary>
		/// The UI mappers of enum values.
		/// </summary>
		public readonly EnumUIMapperCollection EnumUIMappers;

		/// <summary>
		/// The UI mappers that the UI names directly.
		/// </summary>
		public readonly NamedUIMappers UIMappers;

		/// <summary>
		/// The UI mappers of the animal armies.
		/// </summary>
		public readonly AnimalUIMapperCollection AnimalUIMappers;

		private readonly IDatabase<UIMapper> uiMapperDatabase;

		private readonly Dictionary<Type, StaticString> notificationUIMapperNameByDataType = new Dictionary<Type, StaticString>();

		/// <summary>
		/// Reads the UI mapper database (none when the databases are not loaded yet).
		/// </summary>
		public DataUtils()
		{
			this.uiMapperDatabase = Databases.GetDatabase<UIMapper>(false);
			this.EnumUIMappers = new EnumUIMapperCollection(this);
			this.UIMappers = new NamedUIMappers(this);
			this.AnimalUIMappers = new AnimalUIMapperCollection(this);
		}

		/// <summary>
		/// Every UI mapper of the database, or null without a database.
		/// </summary>
		public UIMapper[] AllUIMappers
		{
			get
			{
				return (this.uiMapperDatabase != null) ? this.uiMapperDatabase.GetValues() : null;
			}
		}

		/// <summary>
		/// The UI mapper of that name, or null.
		/// </summary>
		public UIMapper GetUIMapper(StaticString name)
		{
			UIMapper uiMapper;
			this.TryGetUIMapper(name, out uiMapper);
			return uiMapper;
		}

		/// <summary>
		/// The UI mapper of that name and type, or null.
		/// </summary>
		public T GetUIMapper<T>(StaticString name) where T : UIMapper
		{
			return this.GetUIMapper(name) as T;
		}

		/// <summary>
		/// Finds the UI mapper of that name.
		/// </summary>
		public bool TryGetUIMapper(StaticString name, out UIMapper uiMapper)
		{
			uiMapper = null;
			if (this.uiMapperDatabase == null || StaticString.IsNullOrEmpty(name))
			{
				return false;
			}
			return this.uiMapperDatabase.TryGetValue(name, out uiMapper) && uiMapper != null;
		}

		/// <summary>
		/// Finds the UI mapper of that name and type.
		/// </summary>
		public bool TryGetUIMapper<T>(StaticString name, out T uiMapper) where T : UIMapper
		{
			UIMapper found;
			this.TryGetUIMapper(name, out found);
			uiMapper = found as T;
			return uiMapper != null;
		}

		/// <summary>
		/// The UI mapper of a notification data type: it is named after the type.
		/// </summary>
		public NotificationUIMapper GetNotificationUIMapper<TData>()
		{
			return this.GetNotificationUIMapper(typeof(TData));
		}

		/// <summary>
		/// The UI mapper of a notification data type: it is named after the type; null without a
		/// type.
		/// </summary>
		public NotificationUIMapper GetNotificationUIMapper(Type notificationDataType)
		{
			if (notificationDataType == null)
			{
				return null;
			}
			StaticString name;
			if (!this.notificationUIMapperNameByDataType.TryGetValue(notificationDataType, out name))
			{
				name = new StaticString(notificationDataType.Name);
				this.notificationUIMapperNameByDataType.Add(notificationDataType, name);
			}
			return this.GetUIMapper<NotificationUIMapper>(name);
		}

		/// <summary>
		/// The title (a localization key) of the UI mapper of that name, or an error text.
		/// </summary>
		public string GetTitle(StaticString name)
		{
			UIMapper uiMapper = this.GetUIMapper(name);
			return (uiMapper != null) ? uiMapper.Title : Utils.TextUtils.ErrorText("Missing UIMapper '" + name + "'");
		}

		/// <summary>
		/// The description (a localization key) of the UI mapper of that name, or an error text.
		/// </summary>
		public string GetDescription(StaticString name)
		{
			UIMapper uiMapper = this.GetUIMapper(name);
			return (uiMapper != null) ? uiMapper.Description : Utils.TextUtils.ErrorText("Missing UIMapper '" + name + "'");
		}

		/// <summary>
		/// The localized title of the UI mapper of that name, or an error text.
		/// </summary>
		public string GetLocalizedTitle(StaticString name)
		{
			UIMapper uiMapper = this.GetUIMapper(name);
			return (uiMapper != null) ? Utils.TextUtils.Localize(uiMapper.Title, true) : Utils.TextUtils.ErrorText("Missing UIMapper '" + name + "'");
		}

		/// <summary>
		/// The localized description of the UI mapper of that name, or an error text.
		/// </summary>
		public string GetLocalizedDescription(StaticString name)
		{
			UIMapper uiMapper = this.GetUIMapper(name);
			return (uiMapper != null) ? Utils.TextUtils.Localize(uiMapper.Description, true) : Utils.TextUtils.ErrorText("Missing UIMapper '" + name + "'");
		}

		/// <summary>
		/// Finds the localized title of the UI mapper of that name.
		/// </summary>
		public bool TryGetLocalizedTitle(StaticString name, out string localizedTitle)
		{
			UIMapper uiMapper = this.GetUIMapper(name);
			localizedTitle = (uiMapper != null) ? Utils.TextUtils.Localize(uiMapper.Title, false) : null;
			return uiMapper != null;
		}

		/// <summary>
		/// The image of that size of the UI mapper of that name.
		/// </summary>
		public UITexture GetImage(StaticString name, StaticString imageSize)
		{
			UIMapper uiMapper = this.GetUIMapper(name);
			return (uiMapper != null) ? uiMapper.GetImage(imageSize) : UITexture.None;
		}

		/// <summary>
		/// The UI mappers of enum values, named after the enum type and the value
		/// (EnumType_Value).
		/// </summary>
		public class EnumUIMapperCollection
		{
			private readonly DataUtils dataUtils;

			private readonly Dictionary<Enum, StaticString> nameByValue = new Dictionary<Enum, StaticString>();

			/// <summary>
			/// Reads the mappers through the data helper.
			/// </summary>
			public EnumUIMapperCollection(DataUtils dataUtils)
			{
				this.dataUtils = dataUtils;
			}

			/// <summary>
			/// The enum UI mapper of the enum value, or null; a mapper of another kind found under
			/// that name counts as none (the typed form finds those).
			/// </summary>
			public Cyrotor.Mercury.Data.Tutorial.EnumUIMapper GetEnumUIMapper(Enum value)
			{
				UIMapper uiMapper;
				this.TryGetEnumUIMapper(value, out uiMapper);
				return uiMapper as Cyrotor.Mercury.Data.Tutorial.EnumUIMapper;
			}

			/// <summary>
			/// The UI mapper of that type of the enum value, or null.
			/// </summary>
			public T GetEnumUIMapper<T>(Enum value) where T : UIMapper
			{
				UIMapper uiMapper;
				this.TryGetEnumUIMapper(value, out uiMapper);
				return uiMapper as T;
			}

			/// <summary>
			/// Finds the UI mapper of the enum value.
			/// </summary>
			public bool TryGetEnumUIMapper(Enum value, out UIMapper uiMapper)
			{
				uiMapper = null;
				if (value == null)
				{
					return false;
				}
				StaticString name;
				if (!this.nameByValue.TryGetValue(value, out name))
				{
					name = new StaticString(value.GetType().Name + "_" + value.ToString());
					this.nameByValue.Add(value, name);
				}
				return this.dataUtils.TryGetUIMapper(name, out uiMapper);
			}

			/// <summary>
			/// Finds the UI mapper of that type of the enum value.
			/// </summary>
			public bool TryGetEnumUIMapper<T>(Enum value, out T uiMapper) where T : UIMapper
			{
				UIMapper found;
				this.TryGetEnumUIMapper(value, out found);
				uiMapper = found as T;
				return uiMapper != null;
			}
		}

		/// <summary>
		/// The UI mappers of the animal armies, by their behaviour flag.
		/// </summary>
		public class AnimalUIMapperCollection
		{
			private readonly DataUtils dataUtils;

			/// <summary>
			/// Reads the mappers through the data helper.
			/// </summary>
			public AnimalUIMapperCollection(DataUtils dataUtils)
			{
				this.dataUtils = dataUtils;
			}

			/// <summary>
			/// The UI mapper of the animal behaviour (peaceful or violent), or null.
			/// </summary>
			public UIMapper GetAnimalUIMapper(ArmyFlags armyFlags)
			{
				return this.dataUtils.GetUIMapper(new StaticString("Animal_" + armyFlags.ToString()));
			}
		}

		/// <summary>
		/// The UI mappers that the UI names directly, found by their name.
		/// </summary>
		public class NamedUIMappers
		{
			private readonly DataUtils dataUtils;

			/// <summary>
			/// Reads the mappers through the data helper.
			/// </summary>
			public NamedUIMappers(DataUtils dataUtils)
			{
				this.dataUtils = dataUtils;
			}

			/// <summary>
			/// The mapper of the control banner.
			/// </summary>
			public ControlBannerUIMapper ControlBanner
			{
				get
				{
					return this.dataUtils.GetUIMapper<ControlBannerUIMapper>(new StaticString("ControlBanner"));
				}
			}

			/// <summary>
			/// The mapper of health, which colours the health gauges.
			/// </summary>
			public HealthUIMapper Health
			{
				get
				{
					return this.dataUtils.GetUIMapper<HealthUIMapper>(new StaticString("Health"));
				}
			}

			/// <summary>
			/// The mapper of rivers, with the battle rule they bring.
			/// </summary>
			public BattleSpecialRuleUIMapper River
			{
				get
				{
					return this.dataUtils.GetUIMapper<BattleSpecialRuleUIMapper>(new StaticString("River"));
				}
			}

			/// <summary>
			/// The mapper of the button that confirms a rename.
			/// </summary>
			public UIMapper ValidateRenameButton
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("ValidateRenameButton"));
				}
			}

			/// <summary>
			/// The mapper of the button that cancels a rename.
			/// </summary>
			public UIMapper CancelRenameButton
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("CancelRenameButton"));
				}
			}

			/// <summary>
			/// The mapper of the international civics scope.
			/// </summary>
			public UIMapper CivicsScopeInternational
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("CivicsScopeInternational"));
				}
			}

			/// <summary>
			/// The mapper of the local civics scope.
			/// </summary>
			public UIMapper CivicsScopeLocal
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("CivicsScopeLocal"));
				}
			}

			/// <summary>
			/// The mapper of the civics point gains.
			/// </summary>
			public UIMapper CivicsPointGains
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("CivicsPointGains"));
				}
			}

			/// <summary>
			/// The mapper of the fame gains.
			/// </summary>
			public UIMapper FameGains
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("FameGains"));
				}
			}

			/// <summary>
			/// The mapper of the civics screen button of the control banner.
			/// </summary>
			public UIMapper ControlBannerCivicsScreenButton
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("ControlBannerCivicsScreenButton"));
				}
			}

			/// <summary>
			/// The mapper of the roundhouse.
			/// </summary>
			public UIMapper Roundhouse
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("Roundhouse"));
				}
			}

			/// <summary>
			/// The mapper of the fortified terrain type.
			/// </summary>
			public Cyrotor.Mercury.Data.Simulation.TerrainTypeUIMapper TerrainType_Fortified
			{
				get
				{
					return this.dataUtils.GetUIMapper<Cyrotor.Mercury.Data.Simulation.TerrainTypeUIMapper>(new StaticString("TerrainType_Fortified"));
				}
			}

			/// <summary>
			/// The mapper of the ransack pin of an administrative center.
			/// </summary>
			public UIMapper RansackPinAdministrativeCenter
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("RansackPinAdministrativeCenter"));
				}
			}

			/// <summary>
			/// The mapper of the states of the battle preview pin.
			/// </summary>
			public UIMapper BattlePreviewPinState
			{
				get
				{
					return this.dataUtils.GetUIMapper(new StaticString("BattlePreviewPinState"));
				}
			}
		}
	}
}
