/*
 * Describes and drives one button of a message box. The nested Data struct gathers a button's
 * title, tooltip text, click callback, red or default look and choice tag. Its texts come from a
 * UI mapper looked up by choice name, choice enum or diplomatic action, with error-marked text
 * when no mapper is found. Load splits the configured style strings and hooks the left click, and
 * Bind then copies a Data into the label, tooltip, background style and button tag and remembers
 * the owning MessageBox. A click runs the callback and, when it returns true, asks that MessageBox
 * to close; Unbind drops the tags, callback and owner.
 */
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.Simulation;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class MessageBoxButton : UIComponent
    {
        /// <summary>
        /// Plain values that Bind reads; the struct itself holds no link to a component, so one
        /// Data can be bound to any button.
        /// </summary>
        public struct Data
        {
            public string Title;
            public string Description;
            /// <summary>
            /// Its return value decides closing: true lets the click close the message box, and
            /// false keeps it open.
            /// </summary>
            public Func<bool> OnClick;
            public bool IsDismiss;
            public bool IsRed;
            /// <summary>
            /// Added to the button's stamp as a tag when bound, so the button can be found by the
            /// choice it stands for.
            /// </summary>
            public StaticString ChoiceName;
            /// <summary>
            /// Marks the button that the message puts forward among its choices.
            /// </summary>
            public bool IsHighlighted;

            /// <summary>
            /// Takes the texts exactly as given, with no mapper lookup; the button is never red
            /// from this constructor.
            /// </summary>
            public Data(string title, string description, Func<bool> onClick, StaticString choiceName, bool isDismiss = false)
            {
                Title = title;
                Description = description;
                OnClick = onClick;
                IsRed = false;
                ChoiceName = choiceName;
                IsRed = false;
                IsDismiss = isDismiss;
            }

            /// <summary>
            /// A button with its own texts, tagged by identifier, that the message may put forward.
            /// </summary>
            public Data(StaticString identifier, string title, string description, Func<bool> action, bool isHighlighted)
                : this(title, description, action, identifier)
            {
                IsHighlighted = isHighlighted;
            }

            /// <summary>
            /// The texts come from the UI mapper registered under choiceName; when none exists,
            /// both texts are wrapped as error text naming the missing mapper, so the gap shows on
            /// screen instead of throwing.
            /// </summary>
            public Data(StaticString choiceName, Func<bool> onClick, bool isDismiss = false)
            {
                var uiMapper = Utils.DataUtils.GetUIMapper(choiceName);
                if (uiMapper != null)
                {
                    Title = uiMapper.Title;
                    Description = uiMapper.Description;
                }
                else
                {
                    Title = Utils.TextUtils.ErrorText(choiceName.ToString());
                    Description = Utils.TextUtils.ErrorText("Missing UIMapper " + choiceName.ToString());
                }

                OnClick = onClick;
                IsRed = false;
                ChoiceName = choiceName;
                IsDismiss = isDismiss;
            }

            /// <summary>
            /// The choice's integer value indexes ChoiceUIMapperNames, so that array must have an
            /// entry for every Choice value in enum order. A button stays until it is clicked, so
            /// showSticky changes nothing here.
            /// </summary>
            public Data(MessageBox.Choice choice, Func<bool> onClick = null, bool isDismiss = false, bool showSticky = false)
            {
                // The mapper name is looked up through the enum's integer value, while ChoiceName
                // below uses the enum's own name, so the tag and the mapper key can differ.
                var uiMapperChoice = Utils.DataUtils.GetUIMapper(MessageBox.ChoiceUIMapperNames[(int)choice]);
                if (uiMapperChoice != null)
                {
                    Title = uiMapperChoice.Title;
                    Description = uiMapperChoice.Description;
                }
                else
                {
                    Title = Utils.TextUtils.ErrorText(choice.ToString());
                    Description = Utils.TextUtils.ErrorText(string.Format("Missing UIMapper {0}", MessageBox.ChoiceUIMapperNames[(int)choice]));
                }

                OnClick = onClick;
                // Cancel, No and Abort get the red style; every other choice keeps the default
                // style.
                switch (choice)
                {
                    case MessageBox.Choice.Cancel:
                    case MessageBox.Choice.No:
                    case MessageBox.Choice.Abort:
                        IsRed = true;
                        break;
                    default:
                        IsRed = false;
                        break;
                }

                // The tag is the enum member's name, for example Choice.Yes gives "Yes".
                ChoiceName = new StaticString(choice.ToString());
                IsDismiss = isDismiss;
            }

            public Data(Cyrotor.Mercury.Data.Simulation.DiplomaticAction diplomaticAction, Func<bool> onClick, bool isDismiss = false)
            {
                var uiMapperChoice = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticActionUIMapper>(diplomaticAction);
                if (uiMapperChoice != null)
                {
                    // A non-empty ShortTitle wins over Title, since button labels are short; a
                    // null or empty one falls back to the full Title.
                    Title = string.IsNullOrEmpty(uiMapperChoice.ShortTitle) ? uiMapperChoice.Title : uiMapperChoice.ShortTitle;
                    Description = uiMapperChoice.Description;
                }
                else
                {
                    Title = Utils.TextUtils.ErrorText(diplomaticAction.ToString());
                    Description = Utils.TextUtils.ErrorText("Missing DiplomaticActionUIMapper " + diplomaticAction.ToString());
                }

                OnClick = onClick;
                IsRed = false;
                // Uses the mapper's own Name when the mapper exists, and otherwise the enum
                // member's name.
                ChoiceName = uiMapperChoice?.Name ?? new StaticString(diplomaticAction.ToString());
                IsDismiss = isDismiss;
            }
        }

        [SerializeField] 
        private SquircleBackgroundWidget background;

        [SerializeField] 
        private string backgroundStyleDefault = "SquircleBackground_Button";

        [SerializeField] 
        private string backgroundStyleRed = "SquircleBackground_Button;SquircleBackground_Button_Red";

        /// <summary>
        /// Filled by Load and cleared by Unload, so Bind must only run while the component is
        /// loaded.
        /// </summary>
        [System.NonSerialized] 
        private string[] processedBackgroundStylesDefault;

        [System.NonSerialized] 
        private string[] processedBackgroundStylesRed;

        [SerializeField] 
        private UILabel title;

        [SerializeField] 
        private UIButton button;

        [SerializeField] 
        private UITooltip tooltip;

        /// <summary>
        /// Set by Bind and cleared by Unbind; the click handler calls it to request closing.
        /// </summary>
        private MessageBox client;
        private Func<bool> onClickedCallback;

        /// <summary>
        /// Tags are only added here, never replaced, so Unbind must run before the same button is
        /// bound to another Data or the old choice tag stays on it.
        /// </summary>
        public void Bind(MessageBox client, ref Data data)
        {
            this.client = client;
            title.Text = data.Title;
            tooltip.Message = data.Description;
            onClickedCallback = data.OnClick;
            background.StyleController.SetStyleNames(data.IsRed ? processedBackgroundStylesRed : processedBackgroundStylesDefault);
            button.Stamp.AddTag(data.ChoiceName);            
        }

        public void Unbind()
        {
            button.Stamp.ClearTags();
            onClickedCallback = null;
            client = null;
        }

        /// <summary>
        /// Returns true when there is no callback, so a button with no action simply closes the
        /// message.
        /// </summary>
        public bool Action()
        {
            if (onClickedCallback != null)
            {
                return onClickedCallback();
            }

            return true;
        }

        protected override void Load()
        {
            // The button is loaded before the base load so its LeftClick event is ready when the
            // handler is attached below.
            button.LoadIfNecessary();
            base.Load();
            // For example "A;B" becomes { "A", "B" }, and a string without a semicolon gives a
            // one-element array.
            processedBackgroundStylesDefault = backgroundStyleDefault.Split(';');
            processedBackgroundStylesRed = backgroundStyleRed.Split(';');
            button.LeftClick += Button_LeftClick;
        }

        protected override void Unload()
        {
            // Detached first so a click during teardown cannot reach the cleared style arrays or
            // owner.
            button.LeftClick -= Button_LeftClick;
            processedBackgroundStylesDefault = null;
            processedBackgroundStylesRed = null;
            base.Unload();
        }

        /// <summary>
        /// Runs only between Bind and Unbind, as it relies on client being set.
        /// </summary>
        private void Button_LeftClick(IUIButton button)
        {
            if (Action())
            {
                client.OnCloseRequested();
            }
        }
    }
}
