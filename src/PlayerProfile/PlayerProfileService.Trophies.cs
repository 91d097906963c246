using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Achievements;
using Cyrotor.Mercury.Persona;

namespace Cyrotor.Mercury.PlayerProfile
{
	/// <summary>
	/// The trophies, read from their definitions: a trophy is validated once the statistic of its
	/// achievement is reached, and what a trophy unlocks stays locked until one of the trophies that
	/// unlock it is validated.
	/// </summary>
	public partial class PlayerProfileService
	{
		/// <summary>
		/// The value the statistic of a trophy's achievement must reach for the trophy to be validated.
		/// </summary>
		public const double TrophyThreshold = 1.0;

		private int nextNotificationId;

		public bool IsPersonaElementLocked(PersonaManager.PersonaSlotPrefix prefix, byte key)
		{
			return this.IsUnlockLocked(unlock => unlock is TrophyUnlock_PersonaElement element && element.ElementPrefix == prefix && element.ElementKey == key);
		}

		public bool IsArchetypeLocked(PersonaArchetypeCategories category, PersonaArchetypeValue value)
		{
			Cyrotor.Mercury.Data.AI.Archetype archetype = category.GetAIArchetype(value);
			if (archetype == Cyrotor.Mercury.Data.AI.Archetype.None)
			{
				return false;
			}

			return this.IsUnlockLocked(unlock => unlock is TrophyUnlock_PersonaArchetype archetypeUnlock && (archetypeUnlock.ArchetypeToUnlock & archetype) != 0);
		}

		public bool IsPersonaPresetLocked(PersonaPresetDefinition personaPreset)
		{
			return this.IsUnlockLocked(unlock => unlock is TrophyUnlock_PersonaPreset presetUnlock && presetUnlock.PersonaPresetToUnlock.ElementName == personaPreset.Name);
		}

		/// <summary>
		/// Fills the list with one entry per trophy definition: its progress and whether it is validated.
		/// </summary>
		public void FillTrophyInfoCollection(ListOfStruct<TrophyInfo> trophies)
		{
			IDatabase<TrophyDefinition> trophyDatabase = Databases.GetDatabase<TrophyDefinition>(false);
			if (trophyDatabase == null)
			{
				return;
			}

			foreach (TrophyDefinition trophyDefinition in trophyDatabase)
			{
				TrophyInfo trophyInfo = this.GetTrophyInfo(trophyDefinition);
				trophies.Add(ref trophyInfo);
			}

			this.RefreshTrophyNotifications();
		}

		private TrophyInfo GetTrophyInfo(TrophyDefinition trophyDefinition)
		{
			TrophyInfo trophyInfo = default(TrophyInfo);
			trophyInfo.TrophyDefinition = trophyDefinition;
			trophyInfo.TrophyName = trophyDefinition.Name;
			trophyInfo.AchievementName = trophyDefinition.AchievementReference.ElementName;
			trophyInfo.Threshold = PlayerProfileService.TrophyThreshold;
			if (!DownloadableContentHelper.IsInstalled(this.downloadableContentService, ref trophyDefinition.DlcPrerequisite))
			{
				trophyInfo.FailureFlags |= TrophyDefinitionValidationFailureFlags.RequireDownloadableContent;
			}

			if (trophyDefinition.AchievementReference.IsNull || trophyDefinition.AchievementReference.GetDatatableElement<Cyrotor.Mercury.Data.AI.AchievementDefinition>() == null)
			{
				trophyInfo.FailureFlags |= TrophyDefinitionValidationFailureFlags.InvalidAchievement;
			}

			IStatisticsAndAchievementsService statisticsService = Services.GetService<IStatisticsAndAchievementsService>();
			double currentValue = 0.0;
			if (statisticsService != null && !StaticString.IsNullOrEmpty(trophyInfo.AchievementName) && statisticsService.TryGetStatistic(trophyInfo.AchievementName, ref currentValue))
			{
				trophyInfo.CurrentValue = currentValue;
			}

			trophyInfo.HasBeenValidated = trophyInfo.FailureFlags == TrophyFailureFlags.None && trophyInfo.CurrentValue >= trophyInfo.Threshold;
			return trophyInfo;
		}

		/// <summary>
		/// True when at least one trophy unlocks what the predicate matches and none of those
		/// trophies is validated.
		/// </summary>
		private bool IsUnlockLocked(Predicate<TrophyUnlock> match)
		{
			IDatabase<TrophyDefinition> trophyDatabase = Databases.GetDatabase<TrophyDefinition>(false);
			if (trophyDatabase == null)
			{
				return false;
			}

			bool isUnlockedByTrophy = false;
			foreach (TrophyDefinition trophyDefinition in trophyDatabase)
			{
				if (trophyDefinition.Unlocks == null || Array.FindIndex(trophyDefinition.Unlocks, unlock => unlock != null && match(unlock)) < 0)
				{
					continue;
				}

				if (this.GetTrophyInfo(trophyDefinition).HasBeenValidated)
				{
					return false;
				}

				isUnlockedByTrophy = true;
			}

			return isUnlockedByTrophy;
		}

		/// <summary>
		/// Raises a notification for each trophy validated since the last look, and keeps the
		/// validated trophies in the registry.
		/// </summary>
		private void RefreshTrophyNotifications()
		{
			IDatabase<TrophyDefinition> trophyDatabase = Databases.GetDatabase<TrophyDefinition>(false);
			if (trophyDatabase == null)
			{
				return;
			}

			string known = Application.Registry.GetValue<string>(Registers.ValidatedTrophies, string.Empty);
			HashSet<string> validatedTrophies = new HashSet<string>(known.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
			bool raised = false;
			foreach (TrophyDefinition trophyDefinition in trophyDatabase)
			{
				string name = trophyDefinition.Name.ToString();
				if (validatedTrophies.Contains(name) || !this.GetTrophyInfo(trophyDefinition).HasBeenValidated)
				{
					continue;
				}

				validatedTrophies.Add(name);
				NotificationMetagame notification = new NotificationMetagame
				{
					NotificationId = this.nextNotificationId++,
					NotificationMetagameType = NotificationMetagameTypes.Trophy,
					IsRead = false,
					ElementReference = trophyDefinition.Name
				};
				this.NotificationMetagame.Add(ref notification);
				raised = true;
			}

			if (raised)
			{
				Application.Registry.SetValue<string>(Registers.ValidatedTrophies, string.Join(";", validatedTrophies));
				this.NotificationRaised?.Invoke();
			}
		}
	}
}
