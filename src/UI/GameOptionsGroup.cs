/*
 * Builds and refreshes one group of game options. PostLoad stores the client and loads four
 * control pools from serialized samples: drop list, slider, text field and toggles. For each named
 * option the client resolves, it takes a pooled control of that option's control type, parents it
 * under the items table and binds it. Refresh must run after PostLoad. It gates interaction on the
 * client's edit rights, hides multiplayer-disabled options outside single-player, and refreshes
 * each visible item, read-only where editing is denied. PreUnload unbinds each item, returns it to
 * its pool and parent, then unloads the pools.
 */
using System;
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.Framework;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class GameOptionsGroup : UIComponent
    {
        [SerializeField]
        UITransform optionItemsTable;
        [SerializeField]
        UITransform optionItemsPool;
        [SerializeField]
        DropListOptionItem dropListOptionItemSample;
        [SerializeField]
        SliderOptionItem sliderOptionItemSample;
        [SerializeField]
        TextFieldOptionItem textFieldOptionItemSample;
        [SerializeField]
        TogglesOptionItem toggleOptionItemSample;

        Pool<DropListOptionItem> dropListOptionItemsPool;
        Pool<SliderOptionItem> sliderOptionItemsPool;
        Pool<TextFieldOptionItem> textFieldOptionItemsPool;
        Pool<TogglesOptionItem> togglesOptionItemsPool;

        /// <summary>
        /// Filled from the table's children after all items are added. It is null before load and
        /// after unload.
        /// </summary>
        OptionItem[] allOptionItems;
        IClient client;
        String uiMapperPrefix;

        public void PostLoad(OptionsGroupUIMapper optionsGroup, bool ignoreHeaderOption, IClient client)
        {
            this.uiMapperPrefix = optionsGroup.StatesUIMapperPrefix;
            this.client = client;

            this.LoadOptionItems(optionsGroup, ignoreHeaderOption);
        }

        public void PreUnload()
        {
            this.UnloadOptionItems();

            this.client = null;
            this.uiMapperPrefix = null;
        }

        public void Refresh()
        {
            // Refresh reads the client, so it can only run between PostLoad and PreUnload.
            bool areOptionsEditable = client.CanEditOptions;
            optionItemsTable.InteractiveSelf = areOptionsEditable;

            bool singlePlayerGame = false;
            // If there is no session service or no session, the game counts as not single-player.
            var session = Services.GetService<Cyrotor.Framework.Session.ISessionService>()?.Session;
            if (session != null)
                singlePlayerGame = session.SessionMode == Cyrotor.Framework.Session.SessionMode.SinglePlayer;

            int allOptionItemsLength = allOptionItems?.Length ?? 0;
            for (int i = 0; i < allOptionItemsLength; i++)
            {
                var optionItem = allOptionItems[i];

                OptionUIMapper.Flags optionItemFlags = optionItem.OptionFlags;
                bool visible = true;

                // Options flagged DisableIfMultiplayer are shown only in single-player sessions.
                // All other options stay visible.
                if ((optionItemFlags & OptionUIMapper.Flags.DisableIfMultiplayer) != 0)
                    visible &= singlePlayerGame;
                
                optionItem.UITransform.VisibleSelf = visible;

                // Hidden items are not refreshed.
                if (visible)
                {
                    // An item is editable only when both the group and this option are editable.
                    // Refresh receives the inverse: for example, a group that is editable with
                    // this option locked gives true, which means read-only.
                    bool areOptionItemsEditable = areOptionsEditable && client.CanEditOption(optionItem.GameOption);
                    optionItem.Refresh(!areOptionItemsEditable);
                }
            }
        }
        
        private void LoadOptionItems(OptionsGroupUIMapper optionsGroup, bool ignoreHeaderOption)
        {
            // With a null group, no pools load and allOptionItems stays null. The item loops in
            // Refresh and unload accept that.
            if (optionsGroup == null)
                return;

            this.dropListOptionItemsPool.Load(this.optionItemsPool, dropListOptionItemSample);
            this.sliderOptionItemsPool.Load(this.optionItemsPool, this.sliderOptionItemSample);
            this.textFieldOptionItemsPool.Load(this.optionItemsPool, this.textFieldOptionItemSample);
            this.togglesOptionItemsPool.Load(optionItemsPool, this.toggleOptionItemSample);

            // The header option, when it is not ignored, is added before the listed options.
            if (ignoreHeaderOption == false)
            {
                this.AddOptionItem(optionsGroup.HeaderOptionName);
            }
            int optionNamesLength = optionsGroup.OptionName.Length;
            for (int i = 0; i < optionNamesLength; i++)
            {
                this.AddOptionItem(optionsGroup.OptionName[i]);
            }

            // Collects every OptionItem under the table, not only those created by AddOptionItem.
            this.allOptionItems = optionItemsTable.GetComponentsInChildren<OptionItem>();
        }

        private void UnloadOptionItems()
        {
            // Walks the items from last to first. Each item is unbound and moved back under the
            // pool holder.
            for (int i = (this.allOptionItems?.Length ?? 0) - 1; i >= 0; i--)
            {
                this.RemoveOptionItem(this.allOptionItems[i]);
            }

            this.allOptionItems = null;

            this.dropListOptionItemsPool.Unload();
            this.sliderOptionItemsPool.Unload();
            this.textFieldOptionItemsPool.Unload();
            this.togglesOptionItemsPool.Unload();
        }

        private void AddOptionItem(StaticString optionName)
        {
            IGameOption gameOption;
            OptionUIMapper uiMapper;

            // An option name the client can't resolve is skipped without any error.
            if (client.TryGetGameOption(optionName, out gameOption, out uiMapper) == true)
            {
                // InstantiateSpecificOptionItem returns null for an unsupported control type, and
                // that option is then skipped.
                OptionItem optionItem = InstantiateSpecificOptionItem(uiMapper.ControlType);
                if (optionItem != null)
                    optionItem.Bind(gameOption, uiMapper, client);
            }
        }

        /// <summary>
        /// Checks the concrete type in this order: drop list, slider, text field, toggles. The
        /// first match goes back to its pool and under the pool holder. Any other item is logged
        /// and left where it is.
        /// </summary>
        private void RemoveOptionItem(OptionItem optionItem)
        {
            optionItem.Unbind();

            var dropListOptionItem = optionItem.GetComponent<DropListOptionItem>();
            if (dropListOptionItem != null)
            {
                this.dropListOptionItemsPool.ReleaseItem(dropListOptionItem);
                // Moving it under the pool holder takes it out of the items table, so a later
                // collection of items won't find it there.
                dropListOptionItem.transform.parent = this.optionItemsPool.transform;
                return;
            }

            var sliderOptionItem = optionItem.GetComponent<SliderOptionItem>();
            if (sliderOptionItem != null)
            {
                this.sliderOptionItemsPool.ReleaseItem(sliderOptionItem);
                sliderOptionItem.transform.parent = this.optionItemsPool.transform;
                return;
            }
            var textFieldOptionItem = optionItem.GetComponent<TextFieldOptionItem>();
            if (textFieldOptionItem != null)
            {
                this.textFieldOptionItemsPool.ReleaseItem(textFieldOptionItem);
                textFieldOptionItem.transform.parent = this.optionItemsPool.transform;
                return;
            }
            var togglesOptionItem = optionItem.GetComponent<TogglesOptionItem>();
            if (togglesOptionItem != null)
            {
                this.togglesOptionItemsPool.ReleaseItem(togglesOptionItem);
                togglesOptionItem.transform.parent = this.optionItemsPool.transform;
                return;
            }

            Diagnostics.LogError(string.Format("Unknown OptionItem {0} to release", optionItem));
        }

        /// <summary>
        /// Takes a pooled or new control and parents it under the items table, which is where
        /// LoadOptionItems later collects items. An unsupported control type logs an error and
        /// returns null.
        /// </summary>
        private OptionItem InstantiateSpecificOptionItem(UIControlType controlType)
        {
            switch (controlType)
            {
                case UIControlType.DropList:
                    DropListOptionItem dropListItem = this.dropListOptionItemsPool.GetOrCreateItem();
                    dropListItem.transform.parent = this.optionItemsTable.transform;
                    return dropListItem;

                case UIControlType.Slider:
                    SliderOptionItem sliderItem = this.sliderOptionItemsPool.GetOrCreateItem();
                    sliderItem.transform.parent = this.optionItemsTable.transform;
                    return sliderItem;
                case UIControlType.TextField:
                    TextFieldOptionItem textFieldItem = this.textFieldOptionItemsPool.GetOrCreateItem();
                    textFieldItem.transform.parent = this.optionItemsTable.transform;
                    return textFieldItem;
                case UIControlType.Toggles:
                    TogglesOptionItem togglesItem = this.togglesOptionItemsPool.GetOrCreateItem();
                    togglesItem.transform.parent = this.optionItemsTable.transform;
                    return togglesItem;

                default:
                    Diagnostics.LogError(string.Format("Unsupported control type {0} for an OptionItem", controlType));
                    break;
            }

            return null;
        }
        /// <summary>
        /// Supplies what the group needs from its owner: edit rights for the whole group and for
        /// each option, and lookup of an option and its UI mapper by name.
        /// </summary>
        public interface IClient : IGameOptionClient
        {
            bool CanEditOptions { get; }
            bool TryGetGameOption(StaticString name, out IGameOption gameOption, out OptionUIMapper uiMapper);
            bool CanEditOption(IGameOption gameOption);
        }
    }
}
