/*
 * Declares the tutorial contracts: key-value storage of tutorial data, a service that keeps the
 * current level and category with change events and saves, loads and resets tutorial elements, and
 * a bool tutorial setting.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.Tutorial
{
	public interface ITutorialSerialization : Cyrotor.Framework.IService
	{
		void WriteData(ref string key, ref string value);

		bool TryLoadData(ref string key, out string value);
	}

	public interface ITutorialService : Cyrotor.Framework.IService
	{
		event System.Action<TutorialLevel> TutorialLevelChanged;

		event System.Action<TutorialCategory> TutorialCategoryChanged;

		TutorialLevel Level
		{
			get;
		}

		TutorialCategory Category
		{
			get;
		}

		void ChangeLevel(TutorialLevel newLevel);

		void ChangeCategory(TutorialCategory newCategory);

		void SaveTutorialElement(ref TutorialElement element);

		/// <summary>
		/// elements is passed by ref, so the implementation may replace the caller's array with a
		/// new one.
		/// </summary>
		void LoadAllTutorial(ref TutorialElement[] elements);

		void ResetAllTutorial();

		bool IsTutorialInitiated();

		void ResetTutorialSettings();
	}

	public interface ITutorialSettingsService : Cyrotor.Framework.IService
	{
		bool ActivateTutorialSetting
		{
			get;
			set;
		}
	}
}
