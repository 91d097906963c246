using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Helpers of the out-game screens: the lobby's map choice, the player's profile and persona,
	/// and the palette colours of the lobby slots.
	/// </summary>
	public static class OutgameUtils
	{
		/// <summary>
		/// The kinds of attributes of a persona.
		/// </summary>
		public enum PersonaAttributeType
		{
			Archetype,
			Bias,
			Strength
		}

		/// <summary>
		/// Fills the gradient of an image with a palette colour: from its primary colour at 0 to
		/// its secondary colour at 1.
		/// </summary>
		public static void FillGradientFromPalette(UIAbstractImage image, ref PaletteColor paletteColor)
		{
			if (image == null || image.Gradient == null)
			{
				return;
			}
			image.Gradient.ColorKeys = new GradientColorKey[]
			{
				new GradientColorKey
				{
					color = paletteColor.PrimaryColor,
					time = 0f
				},
				new GradientColorKey
				{
					color = paletteColor.SecondaryColor,
					time = 1f
				}
			};
		}

		/// <summary>
		/// The map choice of the lobby: none (a generated world) or a saved map with its number of
		/// empires.
		/// </summary>
		public static class LobbyScreen
		{
			private static string selectedMapName;

			private static int selectedMapEmpireCount;

			/// <summary>
			/// The name of the chosen map, or null when the world is generated.
			/// </summary>
			public static string SelectedMapName
			{
				get
				{
					return LobbyScreen.selectedMapName;
				}
			}

			/// <summary>
			/// The number of empires of the chosen map, or 0 when the world is generated.
			/// </summary>
			public static int SelectedMapEmpireCount
			{
				get
				{
					return LobbyScreen.selectedMapEmpireCount;
				}
			}

			/// <summary>
			/// Uses a saved map; no map (null) goes back to a generated world.
			/// </summary>
			public static void UseMap(TerrainSaveDescriptor? terrainSaveDescriptor)
			{
				if (terrainSaveDescriptor.HasValue)
				{
					LobbyScreen.UseMap(terrainSaveDescriptor.Value.Name, terrainSaveDescriptor.Value.EmpiresCount);
				}
				else
				{
					LobbyScreen.UseMap(null, 0);
				}
			}

			/// <summary>
			/// Uses the saved map of that name, made for that number of empires; an empty name goes
			/// back to a generated world.
			/// </summary>
			public static void UseMap(string mapName, int empireCount)
			{
				LobbyScreen.selectedMapName = string.IsNullOrEmpty(mapName) ? null : mapName;
				LobbyScreen.selectedMapEmpireCount = (LobbyScreen.selectedMapName != null) ? empireCount : 0;
			}

			/// <summary>
			/// Whether a saved map is chosen rather than a generated world.
			/// </summary>
			public static bool IsCustomMapSelected()
			{
				return LobbyScreen.selectedMapName != null;
			}
		}

		/// <summary>
		/// Helpers on the player's profile and persona.
		/// </summary>
		public static class PlayerProfile
		{
			/// <summary>
			/// The difficulty of a persona from its combined quality: 35 or less is Easy, 36 to 70
			/// is Medium, above 70 is Hard.
			/// </summary>
			public static PersonaDifficultyLevel GetPersonaDifficultyLevel(int quality)
			{
				if (quality > 70)
				{
					return PersonaDifficultyLevel.Hard;
				}
				if (quality > 35)
				{
					return PersonaDifficultyLevel.Medium;
				}
				return PersonaDifficultyLevel.Easy;
			}

			/// <summary>
			/// Whether an avatar editor category picks a colour (eyes, skin, hair or extra).
			/// </summary>
			public static bool IsAvatarEditorColorCategory(AvatarEditorSettingCategory category)
			{
				switch (category)
				{
				case AvatarEditorSettingCategory.ColorEyes:
				case AvatarEditorSettingCategory.ColorSkin:
				case AvatarEditorSettingCategory.ColorHair:
				case AvatarEditorSettingCategory.ColorExtra:
					return true;
				default:
					return false;
				}
			}

			/// <summary>
			/// Fills the persona info of the player's champion persona, with the services found
			/// through the service registry.
			/// </summary>
			public static bool TryFillLocalPersonaInfo(ref PersonaInfo personaInfo)
			{
				return PlayerProfile.TryFillLocalPersonaInfo(ref personaInfo, Services.GetService<ICustomPersonaeService>(), Services.GetService<IPlayerProfileService>(), Services.GetService<IPersonaService>());
			}

			/// <summary>
			/// Fills the persona info of the player's champion persona. Returns false when a
			/// service is missing or the champion persona is not allocated.
			/// </summary>
			public static bool TryFillLocalPersonaInfo(ref PersonaInfo personaInfo, ICustomPersonaeService customPersonaeService, IPlayerProfileService playerProfileService, IPersonaService personaService)
			{
				if (customPersonaeService == null || playerProfileService == null || personaService == null)
				{
					return false;
				}
				PersonaId[] localPersonaeId = playerProfileService.PlayerProfileSummary.LocalData.LocalPersonaeId;
				int championPersonaIndex = customPersonaeService.ChampionPersonaIndex;
				if (localPersonaeId == null || championPersonaIndex < 0 || championPersonaIndex >= localPersonaeId.Length)
				{
					return false;
				}
				PersonaId personaId = localPersonaeId[championPersonaIndex];
				if (!personaId.Allocated)
				{
					return false;
				}
				personaService.FillPersonaInfoFrom(personaId, ref personaInfo);
				return true;
			}
		}
	}
}
