/*
 * Provides a generic debug window for searching a database of TEntity by name. Users can pin
 * entries to keep them on screen and copy text dumps of pinned or found entries to the clipboard.
 * Subclasses supply the entity label, the per-entity drawing and the dump text. The search box
 * rebuilds the result list from the whole database each time its text changes, and names that are
 * pinned at rebuild time are left out. Hiding the window clears all pins and search state, but the
 * cached database is kept.
 */
namespace Cyrotor.Mercury.Overlay
{
    using System.Collections.Generic;
    using System.Text;
    using Cyrotor.Framework;
    using Cyrotor.Framework.Overlay;
    using UnityEngine;

    public abstract class FloatingWindow_EffectMapperDebugger<TEntity> : FloatingWindow
        where TEntity : class, IDatatableElement
    {
        private Vector2 pinScrollPosition = Vector2.zero;
        /// <summary>
        /// Names kept displayed in the pinned box, in the order they were pinned; the add paths
        /// check Contains, so a name appears at most once.
        /// </summary>
        private List<StaticString> pinnedNames = new List<StaticString>();

        private Vector2 searchScrollPosition = Vector2.zero;
        private string searchFieldText = string.Empty;
        /// <summary>
        /// Names matching the last search; rebuilt only by RefreshSearchedNames and emptied by
        /// Clear and Pin All.
        /// </summary>
        private List<StaticString> searchedNames = new List<StaticString>();

        /// <summary>
        /// Cached once a lookup succeeds; OnDrawWindowClientArea retries the lookup on every draw
        /// until then.
        /// </summary>
        private IDatabase<TEntity> database;

        /// <summary>
        /// Reused for each copy and cleared after its text is placed on the clipboard.
        /// </summary>
        private StringBuilder clipBoardBuilder = new StringBuilder();

        protected abstract string EntityName { get; }

        protected abstract void Draw(TEntity entity);

        /// <summary>
        /// The dump is given "\n\t" as its line break, so continuation lines start one tab in and
        /// line up under the text after the name.
        /// </summary>
        protected abstract void Dump(StringBuilder clipBoardBuilder, TEntity entity, string newLine);

        protected override void OnBecomeInvisible()
        {
            this.pinScrollPosition = Vector2.zero;
            this.pinnedNames.Clear();

            this.searchScrollPosition = Vector2.zero;
            this.searchFieldText = string.Empty;
            this.searchedNames.Clear();

            base.OnBecomeInvisible();
        }

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            // Once the database is found, `??` skips the lookup on later draws.
            this.database = this.database ?? Databases.GetDatabase<TEntity>(false);
            if (this.database == null)
            {
                GUILayout.Label(string.Format("<b>'{0} Evaluations' unavailable</b>", this.EntityName));
                return;
            }

            using (new GUILayout.VerticalScope("Widget.ClientArea", new GUILayoutOption[] { GUILayout.ExpandWidth(true) }))
            {
                GUILayout.Label("<b>Descriptors</b>");

                this.DrawPinned();

                GUILayout.Space(8f);

                this.DrawSearchGroup();
            }
        }

        private void DrawPinned()
        {
            using (new GUILayout.VerticalScope(GUI.skin.box))
            {
                // Iterates a snapshot array, because the pin toggle in DrawEntity can add or
                // remove names from pinnedNames while this loop runs.
                var pinnedNameArray = this.pinnedNames.ToArray();
                var pinnedNameArrayIndexCount = this.pinnedNames.Count;
                if (pinnedNameArrayIndexCount > 0)
                {
                    using (var pinScrollViewScope = new GUILayout.ScrollViewScope(this.pinScrollPosition, GUILayout.Height(256f)))
                    {
                        for (int i = 0; i < pinnedNameArrayIndexCount; i++)
                        {
                            TEntity entity = null;
                            if (!this.database.TryGetValue(pinnedNameArray[i], out entity))
                            {
                                return;
                            }

                            this.DrawEntity(entity);
                        }

                        // Stores the scroll offset so the view keeps its position across frames.
                        this.pinScrollPosition = pinScrollViewScope.scrollPosition;
                    }

                    if (GUILayout.Button("Copy to clipboard"))
                    {
                        this.CopyToClipboard(this.pinnedNames);
                    }

                    if (GUILayout.Button("Unpin All"))
                    {
                        this.pinnedNames.Clear();
                        // Rebuilds the results so the names just unpinned can show up in the
                        // search list again.
                        this.RefreshSearchedNames();
                    }
                }
                else
                {
                    GUILayout.Label(string.Format("<i>Pick {0} to keep it displayed here.</i>", this.EntityName), GUILayout.Height(24f));
                }
            }
        }

        /// <summary>
        /// Scans the whole database on each call. A name pinned later with the toggle stays in the
        /// results until the next rebuild.
        /// </summary>
        private void RefreshSearchedNames()
        {
            this.searchedNames.Clear();
            foreach (var entity in this.database)
            {
                if (!this.pinnedNames.Contains(entity.Name))
                {
                    if (this.CheckSearchField(entity))
                    {
                        this.searchedNames.Add(entity.Name);
                    }
                }
            }
        }

        private void DrawSearchGroup()
        {
            using (new GUILayout.HorizontalScope())
            {
                GUILayout.Label("Search: ", GUILayout.Width(48f));

                var searchFieldText = this.searchFieldText;
                // The text is lowercased so matching is case-insensitive against lowercased names;
                // for example, typing "Fire" stores "fire". A null from TextField becomes empty.
                this.searchFieldText = GUILayout.TextField(this.searchFieldText)?.ToLower() ?? string.Empty;
                // Rebuilds only when the text changes, so the database is not scanned on every
                // frame.
                if (this.searchFieldText != searchFieldText)
                {
                    this.RefreshSearchedNames();
                }

                if (GUILayout.Button("Clear", GUILayout.Width(48f)))
                {
                    this.searchFieldText = string.Empty;
                    this.searchedNames.Clear();
                }

                // Moves every current result into the pins, skipping any already pinned, and then
                // empties the results.
                if (GUILayout.Button("Pin All", GUILayout.Width(48f)))
                {
                    foreach (var searchedName in this.searchedNames)
                    {
                        if (!this.pinnedNames.Contains(searchedName))
                        {
                            this.pinnedNames.Add(searchedName);
                        }
                    }
                    this.searchedNames.Clear();
                }

                if (GUILayout.Button("Copy All", GUILayout.Width(54f)))
                {
                    this.CopyToClipboard(this.searchedNames);
                }
            }

            GUILayout.Space(8f);

            // With empty text, no list is drawn, although CheckSearchField would accept every
            // name.
            if (string.IsNullOrEmpty(this.searchFieldText))
            {
                GUILayout.Label("<i>Begin search to get results...</i>");
                return;
            }

            using (var scrollViewScope = new GUILayout.ScrollViewScope(this.searchScrollPosition, GUI.skin.box, GUILayout.Height(256f)))
            {
                foreach (var entityName in this.searchedNames)
                {
                    TEntity entity = null;
                    if (!this.database.TryGetValue(entityName, out entity))
                    {
                        return;
                    }

                    this.DrawEntity(entity);
                }

                this.searchScrollPosition = scrollViewScope.scrollPosition;
            }

            GUILayout.Label(string.Format("<b>{0}</b> result(s) found", this.searchedNames.Count));
        }

        private bool CheckSearchField(TEntity entity)
        {
            if (string.IsNullOrEmpty(this.searchFieldText))
            {
                return true;
            }

            var entityLower = entity.Name.ToString().ToLower();
            // Each space-separated block must occur somewhere in the name, in any order. For
            // example, "fire bonus" matches "fire_damage_bonus" but not "fire_damage". Doubled
            // spaces produce empty blocks, which Contains always accepts.
            var blocks = this.searchFieldText.Split(' ');
            for (int blocksIndex = 0, blocksCount = blocks.Length; blocksIndex < blocksCount; blocksIndex++)
            {
                if (!entityLower.Contains(blocks[blocksIndex]))
                {
                    return false;
                }
            }

            return true;
        }

        private void DrawEntity(TEntity entity)
        {
            using (new GUILayout.HorizontalScope())
            {
                var pinned = this.pinnedNames.Contains(entity.Name);
                // Flipping the toggle adds or removes this entity's name from the pins right away,
                // so it moves between the pinned box and the results on a later draw.
                var pinToggle = GUILayout.Toggle(pinned, "P", GUILayout.Width(24f));
                if (pinToggle != pinned)
                {
                    if (pinToggle)
                    {
                        this.pinnedNames.Add(entity.Name);
                    }
                    else
                    {
                        this.pinnedNames.Remove(entity.Name);
                    }
                }

                GUILayout.Space(8f);
                GUILayout.Label(string.Format("<b>{0}</b>", entity.Name));
            }

            using (new GUILayout.HorizontalScope())
            {
                // The subclass's Draw output sits on a second row, indented 32 pixels under the
                // name.
                GUILayout.Space(32f);
                this.Draw(entity);
            }
        }

        private void CopyToClipboard(List<StaticString> entityNames)
        {
            for (int entityNameIndex = 0, entityNameIndexCount = entityNames.Count; entityNameIndex < entityNameIndexCount; entityNameIndex++)
            {
                TEntity entity = null;
                if (!this.database.TryGetValue(entityNames[entityNameIndex], out entity))
                {
                    return;
                }

                // Each entity becomes one block: its name, a tab, the subclass dump, and a line
                // break. For example, name "A" with dump "x" then "y" yields "A\tx\n\ty" followed
                // by a newline.
                this.clipBoardBuilder.AppendFormat("{0}\t", entity.Name);
                this.Dump(this.clipBoardBuilder, entity, "\n\t");
                this.clipBoardBuilder.AppendLine();
            }

            GUIUtility.systemCopyBuffer = this.clipBoardBuilder.ToString();
            this.clipBoardBuilder.Clear();
        }
    }
}
