/*
 * Builds a flat list of searchable entries, one for each technology title and one for each titled
 * unlock, and filters it as the user types. On each text change it lowercases the query, collects
 * the indices of entries whose lowercased text contains it, and hands them to the results list,
 * which returns how many rows it shows. The no-result label and the list's visibility follow from
 * that count. Arrow keys move the selection, and validating the field or clicking a result asks
 * the client to move to that technology, so DoPostLoad must set the client first.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;

namespace Cyrotor.Mercury.UI
{
    public class TechnologyScreen_Search : UIComponent
    {
        [SerializeField]
        private UITextField textField;

        [SerializeField]
        private TechnologyScreen_SearchResults searchResults;

        [SerializeField]
        private UILabel noResultLabel;

        private ITechnologyScreen client;

        /// <summary>
        /// UnlockCategory None marks a technology's own title entry; any other value marks an
        /// unlock of that technology.
        /// </summary>
        public struct Entry
        {
            public readonly string Text;
            public readonly string SearchText;
            public readonly StaticString TechnologyDefinitionName;
            public readonly UnlockCategory UnlockCategory;

            /// <summary>
            /// Reads text[0], so text must not be empty, which callers check. Text starting with
            /// '%' is localized first, and SearchText is the lowercased display text.
            /// </summary>
            public Entry(string text, StaticString definitionName)
            {
                this.Text = text[0] == '%' ? Utils.TextUtils.Localize(text) : text;
                this.SearchText = this.Text.ToLower();
                this.TechnologyDefinitionName = definitionName;
                this.UnlockCategory = UnlockCategory.None;
            }

            public Entry(string text, StaticString definitionName, UnlockCategory unlockCategory)
            {
                this.Text = text[0] == '%' ? Utils.TextUtils.Localize(text) : text;
                this.SearchText = this.Text.ToLower();
                this.TechnologyDefinitionName = definitionName;
                this.UnlockCategory = unlockCategory;

                // AddUnlocks turns None into Unknown, so this warning fires for unlocks with no
                // category while None stays reserved for titles.
                if (unlockCategory == UnlockCategory.Unknown)
                {
                    Diagnostics.LogWarning(
                        $"Technology '{definitionName}''s Unlock {text} has no UnlockCategory.");
                }
            }
        }

        public IEnumerator DoPostLoad(ITechnologyScreen client)
        {
            this.client = client;

            yield return this.searchResults.DoPostLoad();
        }

        public void PreUnload()
        {
            this.searchResults.PreUnload();

            this.client = null;
        }

        /// <summary>
        /// Skips items with no title, so such a technology gets no title entry.
        /// </summary>
        public void AddTechnology(TechnologyItem technologyItem)
        {
            StaticString technologyDefinitionName = technologyItem.TechnologyDefinitionName;
            string technologyName = technologyItem.Title;

            if (!string.IsNullOrEmpty(technologyName))
            {
                Entry entry = new Entry(technologyName, technologyDefinitionName);
                this.allEntries.Add(ref entry);
            }
        }

        /// <summary>
        /// Adds one entry for each unlock item with a non-empty title, keyed by the owning
        /// technology's definition name.
        /// </summary>
        public void AddUnlocks(TechnologyItem technologyItem)
        {
            StaticString technologyDefinitionName = technologyItem.TechnologyDefinitionName;

            for (int i = technologyItem.NumberOfUnlockItems, j = 0; j < i; j++)
            {
                TechnologyUnlockItem technologyUnlockItem = technologyItem.GetUnlockItemAt(j);
                string unlockName = technologyUnlockItem.Title;

                if (!string.IsNullOrEmpty(unlockName))
                {
                    UnlockCategory unlockCategory = technologyUnlockItem.UnlockCategory;

                    if (unlockCategory == UnlockCategory.None)
                        unlockCategory = UnlockCategory.Unknown;

                    Entry entry = new Entry(unlockName, technologyDefinitionName, unlockCategory);

                    this.allEntries.Add(ref entry);
                }
            }
        }

        /// <summary>
        /// Removes only this technology's unlock entries and keeps its title entry; walks backward
        /// so RemoveAt does not shift entries not yet visited.
        /// </summary>
        public void RemoveUnlocks(TechnologyItem technologyItem)
        {
            StaticString technologyDefinitionName = technologyItem.TechnologyDefinitionName;

            for (int i = this.allEntries.Length - 1; i >= 0; i--)
            {
                ref Entry entry = ref this.allEntries.Data[i];

                if (entry.TechnologyDefinitionName == technologyDefinitionName && entry.UnlockCategory != UnlockCategory.None)
                    this.allEntries.RemoveAt(i);
            }
        }

        public void RemoveAll()
        {
            this.allEntries.Clear();
        }

        /// <summary>
        /// Empties the field, resets its state and hides both the results and the no-result label.
        /// </summary>
        public void ClearSearch()
        {
            this.textField.ReplaceText(string.Empty);
            this.textField.ResetState();
            this.searchResults.Hide();
            this.noResultLabel.UITransform.VisibleSelf = false;
        }

        /// <summary>
        /// The child controls are loaded before base.Load and before handlers are attached to their
        /// events.
        /// </summary>
        protected override void Load()
        {
            this.textField.LoadIfNecessary();
            this.searchResults.LoadIfNecessary();

            base.Load();

            this.textField.TextChange += this.TextField_TextChange;
            this.textField.TextValidation += this.TextField_TextValidation;
            this.textField.FocusLoss += this.TextField_FocusLoss;
            this.textField.KeyUp += this.TextField_KeyUp;

            this.searchResults.ResultClick += this.SearchResults_ResultClick;
        }

        protected override void Unload()
        {
            this.textField.TextChange -= this.TextField_TextChange;
            this.textField.TextValidation -= this.TextField_TextValidation;
            this.textField.FocusLoss -= this.TextField_FocusLoss;
            this.textField.KeyUp -= this.TextField_KeyUp;

            this.searchResults.ResultClick -= this.SearchResults_ResultClick;

            base.Unload();
        }

        /// <summary>
        /// True when a title entry with category None exists for the definition name.
        /// </summary>
        private bool HasTechnology(StaticString definitionName)
        {
            for (int i = this.allEntries.Length, j = 0; j < i; j++)
            {
                ref Entry entry = ref this.allEntries.Data[j];

                if (this.allEntries.Data[j].TechnologyDefinitionName == definitionName && entry.UnlockCategory == UnlockCategory.None)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when at least one unlock entry exists for the definition name.
        /// </summary>
        private bool HasAnyTechnologyUnlock(StaticString definitionName)
        {
            for (int i = this.allEntries.Length, j = 0; j < i; j++)
            {
                ref Entry entry = ref this.allEntries.Data[j];

                if (entry.TechnologyDefinitionName == definitionName && entry.UnlockCategory != UnlockCategory.None)
                {
                    return true;
                }
            }

            return false;
        }

        private void TextField_TextChange(IUITextField source, string text)
        {
            bool hasText = !string.IsNullOrEmpty(text);
            // True when neither the list nor the no-result label was on screen before this change.
            bool initialResultVisibility = this.searchResults.Hidden && !this.noResultLabel.UITransform.VisibleSelf;

            this.allResults.Clear();

            int numberOfResults;

            // Empty text matches nothing, so the list is refreshed with no indices. Example: the
            // query "ENG" becomes "eng" and matches an entry whose SearchText is "steam engine".
            if (hasText)
            {
                string textLower = text.ToLower();

                for (int i = this.allEntries.Length, j = 0; j < i; j++)
                {
                    if (this.allEntries.Data[j].SearchText.Contains(textLower))
                        this.allResults.Add(j);
                }
            }

            // The query goes to the list as typed, together with the indices into allEntries.
            numberOfResults = this.searchResults.Refresh(ref this.allEntries, this.allResults, text);

            bool visible = hasText && numberOfResults > 0;

            // The label shows whenever the list is not visible, including when the text is empty.
            this.noResultLabel.UITransform.VisibleSelf = !visible;
            // The second argument tells the list whether something was already on screen.
            this.searchResults.UpdateVisibility(visible, !initialResultVisibility);
        }

        /// <summary>
        /// Acts only while the results list is shown and moves to its selected technology.
        /// </summary>
        private void TextField_TextValidation(IUITextField source, string text)
        {
            if (this.searchResults.Shown)
            {
                this.client.MoveToTechnology(this.searchResults.SelectedTechnology);
            }
        }

        private void TextField_TextCancellation(IUITextField source, string text)
        {
            this.ClearSearch();
        }

        private void TextField_FocusLoss(IUIControl source)
        {
            this.ClearSearch();
        }

        /// <summary>
        /// Up and down arrows move the selection; other keys are ignored.
        /// </summary>
        private void TextField_KeyUp(IUIControl source, KeyCode keyCode)
        {
            switch (keyCode)
            {
                case KeyCode.UpArrow:
                    this.searchResults.MoveUp();
                    break;
                case KeyCode.DownArrow:
                    this.searchResults.MoveDown();
                    break;
            }
        }

        private void SearchResults_ResultClick(StaticString technologyDefinitionName)
        {
            this.client.MoveToTechnology(technologyDefinitionName);
        }

        /// <summary>
        /// Entries are reached by index through Data, and the indices in allResults point into this
        /// list.
        /// </summary>
        private ListOfStruct<Entry> allEntries = new ListOfStruct<Entry>();

        /// <summary>
        /// Reused across text changes and cleared at the start of each one.
        /// </summary>
        private List<int> allResults = new List<int>();
    }
}
