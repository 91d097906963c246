/*
 * Keeps the tutorial level, the tutorial category and each tutorial element's completion flag as
 * strings in the key/value store behind ITutorialSerialization. DoStart waits for that store and
 * writes default level and category when the stored version differs from the current one. It then
 * loads level and category and derives the on/off setting from the category. Changing the level or
 * the category raises the matching event and writes both values back. Element flags are written
 * with bool.ToString and read back with bool.TryParse; an element key that is missing is created
 * as false on its first read.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.Tutorial
{
    public class TutorialManager : Manager, ITutorialSettingsService, IService, ITutorialService
    {
        // Tutorial settings
        private bool activateTutorialValue;
        /// <summary>
        /// Setting a new value maps true to category Any and false to None through ChangeCategory,
        /// which raises TutorialCategoryChanged and saves. Assigning the value it already has does
        /// nothing.
        /// </summary>
        public bool ActivateTutorialSetting
        {
            get => activateTutorialValue;
            set
            {
                if (activateTutorialValue != value)
                {
                    this.activateTutorialValue = value;
                    if (activateTutorialValue)
                        this.ChangeCategory(TutorialCategory.Any);
                    else
                        this.ChangeCategory(TutorialCategory.None);
                }
            }
        }

        private void LoadTutorialSettingsService() 
        {
            // Any category other than None counts as active. ChangeCategory does not update this
            // field, so it reflects the category only as of the last load or the last assignment
            // through the property.
            activateTutorialValue = category != TutorialCategory.None;
        }

        // Tutorial Service
        public event Action<TutorialLevel> TutorialLevelChanged;
        public event Action<TutorialCategory> TutorialCategoryChanged;

        private static string tutorialVersionKey = "tutorialRegistryVersion";
        /// <summary>
        /// When the version stored under tutorialVersionKey differs from this number, DoStart
        /// rewrites level and category with their defaults.
        /// </summary>
        private static int tutorialVersionValue = 2;
        private static string tutorialLevelKey = "Level";
        private static string tutorialCategoryKey = "Category";
        private TutorialLevel level;
        private TutorialCategory category;
        private ITutorialSerialization tutorialSerialization;

        public TutorialLevel Level => this.level;
        public TutorialCategory Category => this.category;

        /// <summary>
        /// Raises the event and saves both level and category even when the new level equals the
        /// current one.
        /// </summary>
        public void ChangeLevel(TutorialLevel newLevel)
        {
            this.level = newLevel;
            this.TutorialLevelChanged?.Invoke(level);
            this.SaveTutorialSettings();
        }

        public void ChangeCategory(TutorialCategory newCategory)
        {
            this.category = newCategory;
            this.TutorialCategoryChanged?.Invoke(category);
            this.SaveTutorialSettings();
        }

        public void SaveTutorialSettings()
        {
            // Enums are stored as the decimal text of their underlying int value.
            int levelValue = (int)level;
            int categoryValue = (int)category;
            this.WriteTutorialData(tutorialLevelKey, levelValue.ToString());
            this.WriteTutorialData(tutorialCategoryKey, categoryValue.ToString());
        }

        public void LoadTutorialSettings()
        {
            // A missing key falls back to Intermediate. Text that is present goes through
            // int.Parse, which throws on anything that is not an integer, and is cast to the enum
            // without a range check.
            if (this.tutorialSerialization.TryLoadData(ref tutorialLevelKey, out string tutorialLevelValue) == false)
            {
                this.level = TutorialLevel.Intermediate;
            }
            else
            {
                int levelValue = int.Parse(tutorialLevelValue);
                this.level = (TutorialLevel)levelValue;
            }

            if (this.tutorialSerialization.TryLoadData(ref tutorialCategoryKey, out string tutorialCategoryValue) == false)
            {
                // The category gets the same treatment, defaulting to Any. DoStart later checks
                // that the level is defined, but it never checks the category.
                this.category = TutorialCategory.Any;
            }
            else
            {
                int categoryValue = int.Parse(tutorialCategoryValue);
                this.category = (TutorialCategory)categoryValue;
            }
        }

        /// <summary>
        /// Writes the defaults to storage only. The in-memory level and category and the events are
        /// untouched, so DoStart calls LoadTutorialSettings afterwards to pick them up.
        /// </summary>
        public void ResetTutorialSettings()
        {
            int levelValue = (int)TutorialLevel.Intermediate;
            int categoryValue = ((int)TutorialCategory.Any);
            this.WriteTutorialData(tutorialLevelKey, levelValue.ToString());
            this.WriteTutorialData(tutorialCategoryKey, categoryValue.ToString());
        }

        public void SaveTutorialElement(ref TutorialElement element)
        {
            // Complete and Dismissed are both stored as True and every other state as False. On
            // reload, a dismissed element therefore comes back as Complete.
            bool elementState = element.State == TutorialState.Complete || element.State == TutorialState.Dismissed;
            this.WriteTutorialData(element.Definition.Name.ToString(), elementState.ToString());
        }

        /// <summary>
        /// Fills one entry per database definition, in database order. The caller's array is reused
        /// only when its length matches the database count; otherwise it is replaced. If the
        /// database is missing, the method logs and returns without changing the array.
        /// </summary>
        public void LoadAllTutorial(ref TutorialElement[] elements)
        {
            IDatabase<TutorialElementDefinition> tutorialElementsDatabase = Databases.GetDatabase<TutorialElementDefinition>();
            if (tutorialElementsDatabase == null)
            {
                Diagnostics.LogError("Tutorial database not found.");
                return;
            }
            TutorialElementDefinition[] tutorialElements = tutorialElementsDatabase.GetValues();
            int count = tutorialElements.Length;
            if (elements == null || elements.Length != tutorialElements.Length)
                elements = new TutorialElement[count];

            // Each element gets one lock-data slot per entry in
            // TutorialHelper.TutorialLevelToIndex.
            int numberOfLevel = TutorialHelper.TutorialLevelToIndex.Count;
            for (int i = 0; i < count; i++)
            {
                TutorialElementDefinition element = tutorialElements[i];
                // Stored text that does not parse as a bool is logged and treated as not
                // completed.
                if (bool.TryParse(this.LoadTutorialElementData(element.Name.ToString()), out var elementState) == false)
                {
                    Diagnostics.LogError("Cannot parse value {0} to boolean! Please check registry data validity.");
                    elementState = false;
                }

                // The ref local writes straight into the array slot, so the caller sees every
                // assignment below.
                ref TutorialElement refElement = ref elements[i];
                refElement.Definition = element;
                // Only two states come out of storage: True gives Complete and anything else gives
                // Asleep.
                refElement.State = elementState ? TutorialState.Complete : TutorialState.Asleep;
                if (refElement.LockDataPerLevel == null || refElement.LockDataPerLevel.Length != numberOfLevel)
                    refElement.LockDataPerLevel = new TutorialLockData[numberOfLevel];
                // The existing lock array is kept when its size already matches, but the unlock
                // indexes of every level are cleared on each load.
                for (int index = 0; index < numberOfLevel; index++)
                {
                    refElement.LockDataPerLevel[index].ElementToUnlockIndexes = null;
                }
            }
        }

        /// <summary>
        /// Writes False for every element in the database. Level and category are left as they are.
        /// </summary>
        public void ResetAllTutorial()
        {
            IDatabase<TutorialElementDefinition> tutorialElementsDatabase = Databases.GetDatabase<TutorialElementDefinition>();
            if (tutorialElementsDatabase == null)
            {
                Diagnostics.LogError("Tutorial database not found.");
                return;
            }
            TutorialElementDefinition[] tutorialElements = tutorialElementsDatabase.GetValues();
            for (int i = 0; i < tutorialElements.Length; i++)
            {
                TutorialElementDefinition element = tutorialElements[i];
                this.WriteTutorialData(element.Name.ToString(), false.ToString());
            }
        }

        /// <summary>
        /// Returns true as soon as any element reads as completed, and false when none does or the
        /// database is missing. Because it reads through LoadTutorialElementData, any missing
        /// element keys are created as False along the way.
        /// </summary>
        public bool IsTutorialInitiated()
        {
            IDatabase<TutorialElementDefinition> tutorialElementsDatabase = Databases.GetDatabase<TutorialElementDefinition>();
            if (tutorialElementsDatabase == null)
            {
                Diagnostics.LogError("Tutorial database not found.");
                return false;
            }
            TutorialElementDefinition[] tutorialElements = tutorialElementsDatabase.GetValues();
            for (int i = 0; i < tutorialElements.Length; i++)
            {
                TutorialElementDefinition element = tutorialElements[i];
                if (bool.TryParse(this.LoadTutorialElementData(element.Name.ToString()), out var elementState) == false)
                {
                    Diagnostics.LogError("Cannot parse value {0} to boolean! Please check registry data validity.");
                    elementState = false;
                }

                // if one element is complete, it's ok
                if (elementState)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The order matters. Storage must be bound before any read; the version check may rewrite
        /// defaults; the load then reads them; and the on/off flag is derived last from the loaded
        /// category. If no version is stored yet, LoadTutorialVersion writes the current one and
        /// returns it, so a first run skips the reset and relies on LoadTutorialSettings' own
        /// defaults.
        /// </summary>
        public override IEnumerator DoStart()
        {
            yield return Services.DoWaitForBindService<ITutorialSerialization>(service => this.tutorialSerialization = service);
            // Example: a stored version of "1" differs from 2, so "2" is written and level and
            // category are reset before they are loaded.
            if (this.LoadTutorialVersion() != tutorialVersionValue)
            {
                this.WriteTutorialData(tutorialVersionKey, tutorialVersionValue.ToString());
                this.ResetTutorialSettings();
            }

            this.LoadTutorialSettings();
            this.LoadTutorialSettingsService();
            // A stored level outside the enum's defined values is replaced with Intermediate and
            // saved back.
            if (!Enum.IsDefined(typeof(TutorialLevel), this.level))
            {
                this.level = TutorialLevel.Intermediate;
                this.SaveTutorialSettings();
            }

            yield return base.DoStart();
        }

        protected override IEnumerator DoBindServices()
        {
            // Both interfaces are registered before the base binding runs.
            Services.AddService<ITutorialService>((ITutorialService)this);
            Services.AddService<ITutorialSettingsService>((ITutorialSettingsService)this);
            yield return base.DoBindServices();
        }

        private void WriteTutorialData(string key, string value)
        {
            this.tutorialSerialization.WriteData(ref key, ref value);
        }

        private string LoadTutorialElementData(string key)
        {
            // A missing key is written as False right away and that text is returned, so the
            // default persists after the first read.
            if (this.tutorialSerialization.TryLoadData(ref key, out string stringValue) == false)
            {
                // default value
                stringValue = false.ToString();
                this.tutorialSerialization.WriteData(ref key, ref stringValue);
            }
            return stringValue;
        }

        private int LoadTutorialVersion()
        {
            // A missing version is written as the current version, so the comparison in DoStart
            // finds no difference.
            if (tutorialSerialization.TryLoadData(ref tutorialVersionKey, out string stringValue) == false)
            {
                stringValue = tutorialVersionValue.ToString();
                this.tutorialSerialization.WriteData(ref tutorialVersionKey, ref stringValue);
            }

            // int.Parse throws if the stored version is not integer text.
            return int.Parse(stringValue);
        }
    }
}
