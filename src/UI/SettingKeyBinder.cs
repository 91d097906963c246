/*
 * Lets the player rebind the key for one input action by clicking a binding toggle and pressing a
 * key or key combination. Bind attaches an action and fetches the underline and clear button,
 * which SystemSettingsScreen shares among all binders. A toggle switch calls StartRebinding. Key
 * events then go through OnKeyDown and OnKeyUp, which collect pressed keys into currentRebinding
 * and call ValidateRebinding. Validation either saves through InputUtils, opens a modal warning
 * for gamepad-click or duplicate conflicts, or drops the change, and each outcome ends in
 * StopRebinding, which resets the shared widgets. SettingMouseKeyboardBinder supplies primary and
 * secondary toggles and passes them only keyboard and mouse key codes.
 */
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Subclasses supply RefreshLabels and ResetToDefault and drive StartRebinding, OnKeyDown and
    /// OnKeyUp from their own toggles.
    /// </summary>
    public abstract class SettingKeyBinder : SettingItem
    {
        protected UIToggle currentToggle;
        protected UILabel currentLabel;
        protected InputAction inputAction;
        [NonSerialized]
        private UITransform keyBindingUnderline;
        [NonSerialized]
        private UIButton keyBindingClearButton;   

        /// <summary>
        /// Holds the combination captured so far. A Type of BindingType.None means no rebinding is
        /// in progress.
        /// </summary>
        private Rebinding currentRebinding;
        /// <summary>
        /// Set when the next key release must not trigger validation: the release right after
        /// StartRebinding, and the release of a key whose press already validated.
        /// </summary>
        private bool ignoreNextKeyUp = false;
        /// <summary>
        /// Token of the modal opened by this binder, or -1 when there is none, so Unbind can cancel
        /// a modal left open.
        /// </summary>
        internal int LastMessageToken = -1;
        /// <summary>
        /// Keys pressed during the current rebinding, in press order. The last key is the main key
        /// and the earlier ones are read as modifiers.
        /// </summary>
        private List<KeyCode> pressedKeys = new();
        /// <summary>
        /// Filled by InputUtils.TryGetDuplicateKeyBindings and kept in a field so the Replace
        /// button of the duplicates modal can apply it later.
        /// </summary>
        private List<Rebinding> duplicateResettingRebindings = new();
        public abstract void RefreshLabels(ActionMapDefinition.KeyBinding keyBinding);
        public abstract void ResetToDefault();

        public InputAction InputAction
        {
            get
            {
                return this.inputAction;
            }
        }

        public bool RebindingInProgress
        {
            get
            {
                return this.currentRebinding.Type != BindingType.None;
            }
        }

        /// <summary>
        /// Where the shared clear button is parented during rebinding. By default this is the
        /// binder row itself.
        /// </summary>
        protected virtual Transform KeyBindingClearButtonParent
        {
            get
            {
                return this.transform;
            }
        }

        /// <summary>
        /// While rebinding, the label being edited shows the partial combination, for example Ctrl
        /// after only LeftControl has been pressed. Otherwise the subclass shows the stored
        /// binding.
        /// </summary>
        public void Refresh()
        {
            if (this.currentRebinding.Type != BindingType.None)
            {
                this.currentLabel.Text = InputUtils.LocalizeKeyCombination(this.currentRebinding.KeyCode, this.currentRebinding.Modifiers);
            }
            else
            {
                var keyBinding = InputUtils.GetKeyBinding(this.inputAction);
                this.RefreshLabels(keyBinding);
            }
            this.RefreshTooltipTarget();
        }

        /// <summary>
        /// inputAction is assigned before Refresh, because Refresh reads it to look up the stored
        /// binding.
        /// </summary>
        public void Bind(ref InputAction inputAction, SettingsPanel settingsPanel)
        {
            this.Bind(new StaticString(inputAction.ActionId), settingsPanel);
            this.inputAction = inputAction;
            // The underline and clear button are single widgets owned by SystemSettingsScreen.
            // Each binder only borrows them while it is rebinding.
            this.keyBindingUnderline = WindowsUtils.GetWindow<SystemSettingsScreen>().KeyBindingUnderline;
            this.keyBindingClearButton = WindowsUtils.GetWindow<SystemSettingsScreen>().KeyBindingClearButton;
            this.Refresh();
        }

        internal override void Unbind()
        {
            // Detaches from the shared clear button and hides it, because StopRebinding is not
            // called on this path and the next binder would otherwise inherit the handler.
            if (this.RebindingInProgress)
            {
                this.keyBindingClearButton.LeftClick -= OnClearButtonDown;
                this.keyBindingClearButton.GetUITransform().VisibleSelf = false;
            }
            pressedKeys.Clear();
            currentRebinding = default;
            this.inputAction = default;
            this.keyBindingUnderline = null;
            this.keyBindingClearButton = null;
            // Closes a warning modal this binder left open, so its buttons cannot call back into a
            // binder that is no longer bound.
            if (LastMessageToken != -1)
            {
                WindowsUtils.GetWindow<MessageModalWindow>().Cancel(this.LastMessageToken);
                LastMessageToken = -1;
            }
            base.Unbind();
        }

        /// <summary>
        /// KeyCode and Modifiers are not reset here. After a StopRebinding or Unbind they are
        /// already None and 0, which is what a clear-button click later relies on.
        /// </summary>
        internal void StartRebinding(BindingType bindingType, UIToggle toggle, UILabel label)
        {
            this.currentRebinding.Type = bindingType;
            this.currentRebinding.Action = this.inputAction;
            this.currentToggle = toggle;
            this.currentLabel = label;
            this.currentLabel.Text = string.Empty;
            // Moves the shared underline under the toggle being edited, so it marks which binding
            // is listening.
            this.keyBindingUnderline.transform.SetParent(this.currentToggle.transform);
            this.keyBindingUnderline.VisibleSelf = true;
            this.keyBindingClearButton.LeftClick += OnClearButtonDown;
            this.keyBindingClearButton.transform.SetParent(KeyBindingClearButtonParent);
            // Mandatory actions cannot be cleared, so the clear button is hidden for them.
            this.keyBindingClearButton.GetUITransform().VisibleSelf = !this.inputAction.IsMandatory;
            this.pressedKeys.Clear();
            // Skips the key release of the input that switched the toggle, so that release does
            // not validate an empty binding.
            this.ignoreNextKeyUp = true;
        }

        /// <summary>
        /// Resolves a captured combination in order: no change, clear, conflict with the gamepad
        /// simulated-click button, duplicates, or a plain save. Only the two modal branches leave
        /// rebinding active until a modal button calls StopRebinding.
        /// </summary>
        internal void ValidateRebinding()
        {
            var keyBinding = InputUtils.GetKeyBinding(this.inputAction);
            // The change is redundant when it equals the stored value for its slot: the primary
            // key and modifiers, the alt key and modifiers, or the joystick key with no modifiers.
            // With Type None, none of the three terms holds, so the change also counts as
            // redundant.
            bool isRebindingRedundant = !((this.currentRebinding.Type == BindingType.Primary && (this.currentRebinding.KeyCode != keyBinding.KeyCode || this.currentRebinding.Modifiers != keyBinding.Modifiers))
                                    || (this.currentRebinding.Type == BindingType.Secondary && (this.currentRebinding.KeyCode != keyBinding.AltKeyCode || this.currentRebinding.Modifiers != keyBinding.AltModifiers))
                                    || (this.currentRebinding.Type == BindingType.Gamepad && (this.currentRebinding.KeyCode != keyBinding.JoystickKeyCode || this.currentRebinding.Modifiers != 0)));
            if (isRebindingRedundant)
            {
                StopRebinding();
                return;
            }

            // A KeyCode of 0 comes from a clear-button click with no key pressed. It is saved
            // as-is, which removes the binding, and it skips the conflict checks.
            if (this.currentRebinding.KeyCode == 0)
            {
                SaveRebinding();
                StopRebinding();
                return;
            }

            // The gamepad button bound to SimulateLeftClick cannot be taken by another action. If
            // this action already uses it, nothing changes; otherwise a warning modal opens.
            var simulateLeftClick = InputUtils.GetKeyBinding(InputAction.SimulateLeftClick);
            if (simulateLeftClick.JoystickKeyCode == this.currentRebinding.KeyCode)
            {
                if (keyBinding.JoystickKeyCode == this.currentRebinding.KeyCode)
                {
                    StopRebinding();
                    return;
                }
                StaticString titleString = new(this.SettingsPanel.SettingNamePrefix + InputAction.SimulateLeftClick.ActionId);
                var title = Utils.TextUtils.Localize(Utils.DataUtils.GetTitle(titleString), false);
                var symbol = InputUtils.GetActionSymbol(InputAction.SimulateLeftClick);
                var message = Utils.TextUtils.Localize("%SystemSettingsMandatoryActionBindingRequirementWarningMessageDescription", title, symbol, false, false);


                // Clears UI focus, so the binder toggle is not left focused while the modal is
                // open.
                UIInteractivityManager.Instance.SetFocus(null);
                this.LastMessageToken = MessageModalWindow.ShowMessage(new MessageModalWindow.Message
                {
                    Title = "%SystemSettingsMandatoryActionBindingRequirementWarningMessageTitle",
                    Description = message,
                    Buttons = new MessageBoxButton.Data[]
                        {
                            new(MessageBox.Choice.Cancel,  () => this.MessageBox_Cancel(), true)
                        }
                });


                // Rebinding stays active until the modal's Cancel button calls MessageBox_Cancel.
                return;
            }


            // Cleared first, because TryGetDuplicateKeyBindings fills the list through ref.
            this.duplicateResettingRebindings.Clear();

            if (InputUtils.TryGetDuplicateKeyBindings(this.currentRebinding, ref this.duplicateResettingRebindings))
            {
                this.ShowDuplicatesMessageBox(ref keyBinding);
            }
            else
            {
                this.SaveRebinding();
                this.StopRebinding();
            }
        }

        /// <summary>
        /// Writes the override and then passes the action's map name to a key-binding reload.
        /// </summary>
        internal void SaveRebinding()
        {
            InputUtils.OverrideKeyBinding(this.currentRebinding);
            LogitechGSDK.LoadKeyBindings(this.currentRebinding.Action.ActionMapName);
        }

        /// <summary>
        /// Resets every piece of rebinding state and the shared widgets, then calls Refresh.
        /// Because Type is now None, Refresh shows the stored binding again.
        /// </summary>
        internal void StopRebinding()
        {
            this.pressedKeys.Clear();
            this.ignoreNextKeyUp = false;
            this.keyBindingUnderline.VisibleSelf = false;
            this.keyBindingClearButton.LeftClick -= OnClearButtonDown;
            this.keyBindingClearButton.GetUITransform().VisibleSelf = false;
            this.currentLabel = null;
            // Switches the toggle off, so the row no longer appears selected.
            this.currentToggle.State = false;
            this.currentToggle = null;
            this.currentRebinding.Type = BindingType.None;
            this.currentRebinding.Action = default;
            this.currentRebinding.KeyCode = KeyCode.None;
            this.currentRebinding.Modifiers = 0;
            this.Refresh();
        }

        /// <summary>
        /// Builds a combination one key at a time, accepting modifiers until a non-modifier key
        /// arrives. Mouse0 cancels, and Escape, Mouse1 and the gamepad cancel button are ignored.
        /// </summary>
        protected void OnKeyDown(KeyCode keyCode)
        {
            // After a non-modifier key has been taken, the combination is complete, so any further
            // key press is ignored.
            if (pressedKeys.Count > 0 && !InputUtils.IsModifier(pressedKeys.Last()))
            {
                return;
            }
            // Prevent from binding a modifier multiple times
            if (pressedKeys.Contains(keyCode))
            {
                return;
            }
            var actionMappingService = Services.GetService<IActionMappingService>();
            // The gamepad button bound to SimulateRightClickUI is never captured.
            if (this.IsKeyCodeGamepadCancel(keyCode))
            {
                return;
            }
            var keyBinding = InputUtils.GetKeyBinding(InputAction.ActivateOrSelect);
            var joysickSimulateLeftClick = InputUtils.GetKeyBinding(InputAction.SimulateLeftClick);
            // The confirm key (the keyboard key of ActivateOrSelect or the joystick key of
            // SimulateLeftClick) is dropped only when the pointer is over the clear button,
            // leaving that press to the button.
            if (joysickSimulateLeftClick.JoystickKeyCode == keyCode || keyBinding.KeyCode == keyCode)
            {
                Vector2 currPos = InputUtils.GetUIGlobalMousePosition();
                // While on the clear button, avoid applying the A button on the clear button.
                // While off the clear button, don't halt key binder pressedKeys and panel close.
                if (this.keyBindingClearButton.UITransform.GlobalRect.Contains(currPos))
                {
                    return;
                }
            }

            switch (keyCode)
            {
                // A left click cancels without saving.
                case KeyCode.Mouse0:
                    {
                        this.StopRebinding();
                        return;
                    }
                case KeyCode.Escape:
                case KeyCode.Mouse1:
                    return;
                default:
                    {
                        // pressedKeys cannot be empty after Add, so KeyCode is always the key just
                        // pressed. For example [LeftControl, S] gives KeyCode S with Modifiers
                        // Control.
                        this.pressedKeys.Add(keyCode);
                        this.currentRebinding.KeyCode = this.pressedKeys.Count > 0 ? this.pressedKeys.Last() : KeyCode.None;
                        this.currentRebinding.Modifiers = GetInputModifiers(this.pressedKeys);
                        // A non-modifier key ends the combination at once. ignoreNextKeyUp is set
                        // after ValidateRebinding, so the key's release is not validated a second
                        // time.
                        if (!InputUtils.IsModifier(keyCode))
                        {
                            this.ValidateRebinding();
                            this.ignoreNextKeyUp = true;
                        }
                        else
                        {
                            // A modifier alone keeps listening and only updates the label with the
                            // partial combination.
                            this.Refresh();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// A release that is not skipped validates whatever has been captured. For example,
        /// pressing and releasing LeftControl alone binds LeftControl with no modifiers.
        /// </summary>
        protected void OnKeyUp(KeyCode keyCode)
        {
            if (this.currentRebinding.Type == BindingType.None)
            {
                return;
            }

            if (this.ignoreNextKeyUp)
            {
                //the binding was already been validated in OnKeyDown()
                this.ignoreNextKeyUp = false;
                return;
            }
            this.ValidateRebinding();
        }

        /// <summary>
        /// The button is usually clicked with no key captured, so KeyCode is still None.
        /// ValidateRebinding then clears the binding, unless the slot was already empty, which
        /// counts as redundant.
        /// </summary>
        protected void OnClearButtonDown(IUIButton control)
        {
            this.ValidateRebinding();
        }

        protected override string ComputeSpecificDescription()
        {
            return string.Empty;
        }

        /// <summary>
        /// Lists the conflicting actions by localized title, each in quotes and separated by ", ".
        /// The list goes in the shared GameUtils StringBuilder, which the message description then
        /// reads.
        /// </summary>
        private void ShowDuplicatesMessageBox(ref ActionMapDefinition.KeyBinding keyBinding)
        {
            Utils.GameUtils.StringBuilder.Clear();
            var duplicatesCount = this.duplicateResettingRebindings.Count;
            for (int i = 0; i < duplicatesCount; ++i)
            {
                if (i > 0)
                {
                    Utils.GameUtils.StringBuilder.Append(", ");
                }
                StaticString titleString = new(this.SettingsPanel.SettingNamePrefix + this.duplicateResettingRebindings[i].Action.ActionId);
                Utils.GameUtils.StringBuilder.AppendInNewLine("\"", "\n");
                Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.Localize(Utils.DataUtils.GetTitle(titleString), false));
                Utils.GameUtils.StringBuilder.Append("\"");
            }

            UIInteractivityManager.Instance.SetFocus(null);
            var inputConflictMsg = InputUtils.LocalizeKeyCombination(this.currentRebinding.KeyCode, this.currentRebinding.Modifiers);
            // Keep saves only this binding. Replace also applies the stored duplicate rebindings.
            // Cancel drops the change.
            this.LastMessageToken = MessageModalWindow.ShowMessage(new MessageModalWindow.Message
            {
                Title = "%SystemSettingsDuplicatesWarningMessageTitle",
                Description = Utils.TextUtils.Localize("%SystemSettingsDuplicatesWarningMessageDescription", new object[] { inputConflictMsg, Utils.GameUtils.StringBuilder }),
                Buttons = new MessageBoxButton.Data[]
                    {
                        new(new StaticString("MessageModalWindowButtonKeepDuplicates"),  () => MessageBox_KeepDuplicates(), false),
                        new(new StaticString("MessageModalWindowButtonReplaceDuplicates"),  () => this.MessageBox_ResetDuplicates(this.duplicateResettingRebindings), false),
                        new(MessageBox.Choice.Cancel,  () => this.MessageBox_Cancel(), true)
                    }
            });
        }

        private bool MessageBox_KeepDuplicates()
        {
            this.SaveRebinding();
            this.StopRebinding();
            return true;
        }

        /// <summary>
        /// Saves this binding first, then applies each duplicate's rebinding from the list.
        /// RefreshNow updates the other rows of the panel, whose bindings may have changed.
        /// </summary>
        private bool MessageBox_ResetDuplicates(List<Rebinding> duplicateResettingRebindings)
        {
            this.SaveRebinding();

            var actionMappingService = Services.GetService<IActionMappingService>();
            var count = duplicateResettingRebindings?.Count ?? 0;
            for (int i = 0; i < count; ++i)
            {
                InputUtils.OverrideKeyBinding(duplicateResettingRebindings[i]);
            }
            this.StopRebinding();
            this.SettingsPanel.RefreshNow();

            return true;
        }

        private bool MessageBox_Cancel()
        {
            this.StopRebinding();
            return true;
        }

        /// <summary>
        /// Combines the modifier flags of every key except the last, since the last key is the main
        /// key. For example [LeftShift, LeftAlt, F] gives Shift | Alt. A single key gives None
        /// because the loop does not run.
        /// </summary>
        private Modifiers GetInputModifiers(List<KeyCode> pressedKeys)
        {
            Modifiers result = Modifiers.None;
            for (int i = 0; i < this.pressedKeys.Count - 1; ++i)
            {
                result |= GetInputModifier(this.pressedKeys[i]);
            }

            return result;
        }

        /// <summary>
        /// Left and right variants map to the same flag. Any non-modifier key returns None, so it
        /// adds nothing when ORed.
        /// </summary>
        private Modifiers GetInputModifier(KeyCode keyCode)
        {
            switch (keyCode)
            {
                case KeyCode.LeftAlt:
                case KeyCode.RightAlt:
                    {
                        return Modifiers.Alt;
                    }
                case KeyCode.LeftControl:
                case KeyCode.RightControl:
                    {
                        return Modifiers.Control;
                    }
                case KeyCode.LeftShift:
                case KeyCode.RightShift:
                    {
                        return Modifiers.Shift;
                    }
                // Command keys map to Modifiers.Windows.
                case KeyCode.LeftCommand:
                case KeyCode.RightCommand:
                    {
                        return Modifiers.Windows;
                    }
                default:
                    {
                        return Modifiers.None;
                    }
            };
        }

        /// <summary>
        /// True when keyCode is the joystick key bound to SimulateRightClickUI.
        /// </summary>
        private bool IsKeyCodeGamepadCancel(KeyCode keyCode)
        {
            var simulateRightClick = InputUtils.GetKeyBinding(InputAction.SimulateRightClickUI);
            if (simulateRightClick.JoystickKeyCode == keyCode)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Binder with a primary and a secondary keyboard/mouse slot. Each slot's toggle starts
    /// rebinding for its BindingType and forwards only that toggle's key events.
    /// </summary>
    public class SettingMouseKeyboardBinder : SettingKeyBinder
    {
        [SerializeField]
        private UIToggle primaryKeyToggle;

        [SerializeField]
        private UILabel primaryKeyLabel;

        [SerializeField]
        private UIToggle secondaryKeyToggle;

        [SerializeField]
        private UILabel secondaryKeyLabel;

        /// <summary>
        /// The clear button always sits under the primary toggle, even when the secondary slot is
        /// being rebound.
        /// </summary>
        protected override Transform KeyBindingClearButtonParent
        {
            get
            {
                return this.primaryKeyToggle.transform;
            }
        }

        public override void RefreshLabels(ActionMapDefinition.KeyBinding keyBinding)
        {
            this.primaryKeyLabel.Text = InputUtils.LocalizeKeyCombination(keyBinding.KeyCode, keyBinding.Modifiers);
            this.secondaryKeyLabel.Text = InputUtils.LocalizeKeyCombination(keyBinding.AltKeyCode, keyBinding.AltModifiers);
        }

        /// <summary>
        /// Writes the default primary and alt bindings back as two separate overrides, then
        /// refreshes the labels.
        /// </summary>
        public override void ResetToDefault()
        {
            var defaultKeybinding = InputUtils.GetDefaultKeyBinding(this.inputAction);
            var primaryRebinding = new Rebinding
            {
                Action = this.inputAction,
                KeyCode = defaultKeybinding.KeyCode,
                Modifiers = defaultKeybinding.Modifiers,
                Type = BindingType.Primary,
            };
            var secondaryRebinding = new Rebinding
            {
                Action = this.inputAction,
                KeyCode = defaultKeybinding.AltKeyCode,
                Modifiers = defaultKeybinding.AltModifiers,
                Type = BindingType.Secondary,
            };
            InputUtils.OverrideKeyBinding(primaryRebinding);
            InputUtils.OverrideKeyBinding(secondaryRebinding);
            this.Refresh();
        }

        /// <summary>
        /// Both toggles are loaded before base.Load and before any handler is attached to their
        /// events. Unload detaches the same handlers before base.Unload.
        /// </summary>
        protected override void Load()
        {
            this.primaryKeyToggle.LoadIfNecessary();
            this.secondaryKeyToggle.LoadIfNecessary();
            base.Load();
            this.primaryKeyToggle.Switch += this.PrimaryKeyToggle_Switch;
            this.primaryKeyToggle.KeyDown += this.PrimaryKeyToggle_KeyDown;
            this.primaryKeyToggle.KeyUp += this.PrimaryKeyToggle_KeyUp;
            this.secondaryKeyToggle.Switch += this.SecondaryKeyToggle_Switch;
            this.secondaryKeyToggle.KeyDown += this.SecondaryKeyToggle_KeyDown;
            this.secondaryKeyToggle.KeyUp += this.SecondaryKeyToggle_KeyUp;
        }

        protected override void Unload()
        {
            this.primaryKeyToggle.Switch -= this.PrimaryKeyToggle_Switch;
            this.primaryKeyToggle.KeyDown -= this.PrimaryKeyToggle_KeyDown;
            this.primaryKeyToggle.KeyUp -= this.PrimaryKeyToggle_KeyUp;
            this.secondaryKeyToggle.Switch -= this.SecondaryKeyToggle_Switch;
            this.secondaryKeyToggle.KeyDown -= this.SecondaryKeyToggle_KeyDown;
            this.secondaryKeyToggle.KeyUp -= this.SecondaryKeyToggle_KeyUp;
            base.Unload();
        }

        private void PrimaryKeyToggle_Switch(IUIToggle toggle, bool state)
        {
            this.StartRebinding(BindingType.Primary, this.primaryKeyToggle, this.primaryKeyLabel);
        }

        /// <summary>
        /// Ignores events from a toggle that is not the one being rebound. It also drops codes from
        /// JoystickButton0 upward, which in Unity's KeyCode enum are the joystick buttons that
        /// follow the keyboard and mouse codes, so gamepad input never reaches this binder.
        /// </summary>
        private void PrimaryKeyToggle_KeyDown(IUIControl control, KeyCode keyCode)
        {
            if (this.currentToggle != control || keyCode >= KeyCode.JoystickButton0)
            {
                return;
            }
            this.OnKeyDown(keyCode);
        }

        private void PrimaryKeyToggle_KeyUp(IUIControl control, KeyCode keyCode)
        {
            if (this.currentToggle != control || keyCode >= KeyCode.JoystickButton0)
            {
                return;
            }
            this.OnKeyUp(keyCode);
        }

        /// <summary>
        /// Same flow as the primary handlers, but the secondary slot writes to the alt binding.
        /// </summary>
        private void SecondaryKeyToggle_Switch(IUIToggle toggle, bool state)
        {
            this.StartRebinding(BindingType.Secondary, this.secondaryKeyToggle, this.secondaryKeyLabel);
        }

        private void SecondaryKeyToggle_KeyDown(IUIControl control, KeyCode keyCode)
        {
            if (this.currentToggle != control || keyCode >= KeyCode.JoystickButton0)
            {
                return;
            }
            this.OnKeyDown(keyCode);
        }

        private void SecondaryKeyToggle_KeyUp(IUIControl control, KeyCode keyCode)
        {
            if (this.currentToggle != control || keyCode >= KeyCode.JoystickButton0)
            {
                return;
            }
            this.OnKeyUp(keyCode);
        }
    }
}
