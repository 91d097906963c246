/*
 * Provides an inline rename control for one simulation entity. It swaps an externally owned name
 * label and start button for a text field, checks typed text with a pluggable validation delegate,
 * and posts a rename order to the sandbox. PostLoad sets the delegate, button images, tooltips and
 * the window manager's rename hook, and PreUnload removes them; Bind attaches the entity and the
 * external controls. All showing and hiding goes through UpdateTextFieldVisibilityAndFocus, which
 * is blocked while a rename order ticket is held. The ticket's completion, cancel and exception
 * callbacks release it and hide the field.
 */
using System;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class RenameEntityComponent : Cyrotor.UI.UIComponent
    {
        /// <summary>
        /// Returns whether text is acceptable and reports the reasons as flags; in
        /// RefreshValidationFailures the flags, not the return value, decide whether the validate
        /// button is enabled.
        /// </summary>
        public delegate bool TextValidationDelegate(string text, out UIFailureFlags failureFlags);

        [SerializeField]
        private Cyrotor.UI.UITransform texfieldGroup;

        [SerializeField]
        private UITextField renameTextField;

        [SerializeField]
        private UIButton cancelRenameButton;

        [SerializeField]
        private UIAbstractImage cancelRenameButtonPicto;

        [SerializeField]
        private UITooltip cancelRenameButtonTooltip;

        [SerializeField]
        private UIButton validateRenameButton;

        [SerializeField]
        private UIAbstractImage validateRenameButtonPicto;

        [SerializeField]
        private UITooltip validateRenameButtonTooltip;

        [SerializeField]
        private UILabel renameTextFailures;

        [SerializeField]
        private AudioEventHandleReference renameValidationAudioHandle;

        [SerializeField]
        private AudioEventHandleReference renameCancelAudioHandle;

        private UIButton startRenameButton;

        private UILabel entityNameLabel;

        /// <summary>
        /// Label color captured in PostLoad and put back whenever the text becomes valid again
        /// after being shown in the error color.
        /// </summary>
        [NonSerialized]
        private UnityEngine.Color renameTextFieldColor = UnityEngine.Color.white;

        private TitleAndDescription validateRenameButtonTooltipTarget = new TitleAndDescription();

        private TitleAndDescription cancelRenameButtonTooltipTarget = new TitleAndDescription();

        /// <summary>
        /// The component's own record of whether the edit field is shown; it keeps the show and
        /// hide branches from running twice in a row.
        /// </summary>
        private bool renameTextFieldFocused;

        private SimulationEntityGUID simulationEntityGUID = SimulationEntityGUID.Zero;

        /// <summary>
        /// Non-null from the moment a rename order is posted until one of its callbacks runs;
        /// meanwhile visibility changes are ignored.
        /// </summary>
        private Cyrotor.Mercury.Sandbox.PostOrderTicket renameOrderTicket;

        /// <summary>
        /// Responder that held focus right after the field was focused; on hide, global focus is
        /// cleared only if this responder still holds it.
        /// </summary>
        private Cyrotor.UI.Interactables.UIControlResponder textFieldFocusedResponder;

        private TextValidationDelegate textValidationDelegate;

        /// <summary>
        /// Raised with true when the field is shown and with false when it is hidden again.
        /// </summary>
        public Action<bool> RenameTextFieldVisibilityChanged;

        /// <summary>
        /// True while the field is shown. Otherwise it reports the held ticket's IsDone value, or
        /// false when no order is held.
        /// </summary>
        public bool IsRenamingInProgress
        {
            get
            {
                if (this.renameTextFieldFocused)
                {
                    return true;
                }

                return this.renameOrderTicket?.IsDone ?? false;
            }
        }

        /// <summary>
        /// Starts with no flags and lets the shared entity-name check add any it finds.
        /// </summary>
        public static bool StandardTextValidation(string text, out UIFailureFlags failures)
        {
            failures = UIFailureFlags.None;

            return TextUtils.IsValidEntityName(text, ref failures);
        }

        /// <summary>
        /// Adds two uniqueness checks after the standard one. An exact, case-sensitive match with
        /// another religion's name fails with ReligionNameInUse. The current empire's own religion
        /// is skipped, so keeping its present name passes. The lowercased text is then compared
        /// with each affinity's LowerTitle. For example, "Sun" fails if some affinity's LowerTitle
        /// is "sun".
        /// </summary>
        public static bool ReligionNameValidation(string text, out UIFailureFlags failures)
        {
            failures = UIFailureFlags.None;

            if (!StandardTextValidation(text, out failures))
            {
                return false;
            }

            var wantedNameInUpper = text.ToLower();

            ref readonly var religionInfos = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo;
            int religionInfoCount = religionInfos.Length;
            int currentEmpireReligionIndex = Utils.GameUtils.GetCurrentEmpireInfo().ReligionIndex;

            for (int i = 0; i < religionInfoCount; i++)
            {
                ref var religionInfo = ref religionInfos.Data[i];

                if (i == currentEmpireReligionIndex)
                {
                    continue;
                }

                var currentName = religionInfo.Name.ToString();
                if (currentName != text)
                {
                    continue;
                }

                failures = UIFailureFlags.ReligionNameInUse;

                return false;
            }

            ref readonly var allReligionAffinityData = ref Snapshots.ReligionUISnapshot.PresentationData.AllReligionAffinityData;
            int allReligionAffinityDataCount = allReligionAffinityData.Length;
            for (int i = 0; i < allReligionAffinityDataCount; i++)
            {
                if (allReligionAffinityData[i].LowerTitle != wantedNameInUpper)
                {
                    continue;
                }

                failures |= UIFailureFlags.ReligionNameTooSimilarToAffinity;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the delegate that RefreshValidationFailures and text submission call, so it has
        /// to run before the user can edit. It fills button pictos and tooltip targets from the UI
        /// mappers, captures the field's normal label color, hides the component and hooks
        /// RenameAction to the window manager's rename request.
        /// </summary>
        public void PostLoad(TextValidationDelegate validationDelegate)
        {
            this.textValidationDelegate = validationDelegate;

            validateRenameButtonPicto.Texture = Utils.DataUtils.UIMappers.ValidateRenameButton.GetImage();
            validateRenameButtonTooltipTarget.Title = Utils.DataUtils.UIMappers.ValidateRenameButton.Title;
            validateRenameButtonTooltipTarget.Description = Utils.DataUtils.UIMappers.ValidateRenameButton.Description;

            cancelRenameButtonPicto.Texture = Utils.DataUtils.UIMappers.CancelRenameButton.GetImage();
            cancelRenameButtonTooltipTarget.Title = Utils.DataUtils.UIMappers.CancelRenameButton.Title;
            cancelRenameButtonTooltipTarget.Description = Utils.DataUtils.UIMappers.CancelRenameButton.Description;

            validateRenameButtonTooltip.Bind(TooltipUtils.TitleAndDescription, validateRenameButtonTooltipTarget);
            cancelRenameButtonTooltip.Bind(TooltipUtils.TitleAndDescription, cancelRenameButtonTooltipTarget);
            this.renameTextFieldColor = renameTextField.Label.Color;

            UpdateTextFieldVisibilityAndFocus(false);

            this.UITransform.VisibleSelf = false;

            WindowsManager.Instance.RenameSelectedHandle += RenameAction;
        }

        /// <summary>
        /// Reverses PostLoad: it drops the delegate, clears and unbinds both tooltips and unhooks
        /// rename requests. With the delegate null, any later validation call would fail until
        /// PostLoad runs again.
        /// </summary>
        public void PreUnload()
        {
            this.textValidationDelegate = null;
            this.validateRenameButtonTooltipTarget.Clear();
            this.cancelRenameButtonTooltipTarget.Clear();
            this.validateRenameButtonTooltip.Unbind(true);
            this.cancelRenameButtonTooltip.Unbind(true);
            this.renameTextFieldColor = Color.clear;

            WindowsManager.Instance.RenameSelectedHandle -= RenameAction;
        }

        /// <summary>
        /// Lets a caller consume an exit event: if the field has focus, it is hidden and true is
        /// returned; otherwise false leaves the event to the caller.
        /// </summary>
        public bool CatchNextExitEventIFN()
        {
            if (this.renameTextField.Focused)
            {
                UpdateTextFieldVisibilityAndFocus(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Showing only happens when the field is not already shown: the external label and start
        /// button are hidden, the field takes focus, and the resulting focused responder is
        /// recorded. Hiding reverses this and hides the failure label. Global focus is cleared only
        /// when the recorded responder still holds it, so focus that moved to another control is
        /// left alone.
        /// </summary>
        public void UpdateTextFieldVisibilityAndFocus(bool visibility)
        {
            if (this.renameOrderTicket != null)
            {
                return;
            }
            else
            {
                if (visibility)
                {
                    if (!this.renameTextFieldFocused)
                    {
                        this.texfieldGroup.UITransform.VisibleSelf = true;
                        this.entityNameLabel.UITransform.VisibleSelf = false;
                        this.startRenameButton.UITransform.VisibleSelf = false;
                        this.renameTextField.Focus(true);
                        this.renameTextFieldFocused = true;
                        this.textFieldFocusedResponder = UIInteractivityManager.Instance.FocusedResponder;
                        RenameTextFieldVisibilityChanged?.Invoke(true);
                    }
                }
                if (!visibility)
                {
                    if (this.renameTextFieldFocused)
                    {
                        this.texfieldGroup.UITransform.VisibleSelf = false;
                        this.entityNameLabel.UITransform.VisibleSelf = true;
                        this.startRenameButton.UITransform.VisibleSelf = true;
                        var focusedControlResponder = UIInteractivityManager.Instance.FocusedResponder;
                        if (textFieldFocusedResponder == focusedControlResponder)
                        {
                            UIInteractivityManager.Instance.SetFocus(null);
                        }
                        this.renameTextFieldFocused = false;
                        this.textFieldFocusedResponder = null;
                        if (this.renameTextFailures != null)
                        {
                            this.renameTextFailures.UITransform.VisibleSelf = false;
                        }
                        RenameTextFieldVisibilityChanged?.Invoke(false);
                    }
                }
            }
        }

        /// <summary>
        /// An unbound component holds SimulationEntityGUID.Zero, so it reports being bound to Zero.
        /// </summary>
        public bool IsBoundTo(SimulationEntityGUID simulationEntityGUID)
        {
            return (this.simulationEntityGUID == simulationEntityGUID);
        }

        /// <summary>
        /// Attaches the entity and the externally owned controls, and resets the view to show the
        /// label instead of the field; the start button's visibility is not changed here.
        /// </summary>
        public void Bind(SimulationEntityGUID simulationEntityGUID, UIButton startRenameButton, UILabel entityNameLabel)
        {
            this.simulationEntityGUID = simulationEntityGUID;
            this.startRenameButton = startRenameButton;
            this.entityNameLabel = entityNameLabel;

            this.texfieldGroup.UITransform.VisibleSelf = false;
            this.entityNameLabel.UITransform.VisibleSelf = true;

            if (this.renameTextFailures != null)
            {
                this.renameTextFailures.UITransform.VisibleSelf = false;
            }

            UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// Hides the component and drops the external controls. RenameAction checks
        /// startRenameButton for null, so rename requests are ignored until the next Bind.
        /// </summary>
        public void Unbind()
        {
            UITransform.VisibleSelf = false;
            startRenameButton = null;
            entityNameLabel = null;
            simulationEntityGUID = SimulationEntityGUID.Zero;
        }

        /// <summary>
        /// Child controls are loaded before base.Load and subscribed after it, and Unload removes
        /// exactly these handlers.
        /// </summary>
        protected override void Load()
        {
            renameTextField.LoadIfNecessary();
            validateRenameButton.LoadIfNecessary();
            cancelRenameButton.LoadIfNecessary();

            base.Load();

            validateRenameButton.LeftClick += ValidateRenameButton_LeftClick;
            cancelRenameButton.LeftClick += CancelRenameButton_LeftClick;

            renameTextField.TextChange += RenameTextField_TextChange;
            renameTextField.TextValidation += RenameTextField_TextValidation;
            renameTextField.TextCancellation += RenameTextField_TextCancellation;
            renameTextField.FocusGain += RenameTextField_FocusGain;
            renameTextField.FocusLoss += RenameTextField_FocusLoss;
        }

        protected override void Unload()
        {
            validateRenameButton.LeftClick -= ValidateRenameButton_LeftClick;
            cancelRenameButton.LeftClick -= CancelRenameButton_LeftClick;

            renameTextField.TextChange -= RenameTextField_TextChange;
            renameTextField.TextValidation -= RenameTextField_TextValidation;
            renameTextField.TextCancellation -= RenameTextField_TextCancellation;
            renameTextField.FocusGain -= RenameTextField_FocusGain;
            renameTextField.FocusLoss -= RenameTextField_FocusLoss;

            base.Unload();
        }

        /// <summary>
        /// Opens the field only for a component that is visible, bound and whose start button is
        /// interactive, so a disabled start button also blocks this request.
        /// </summary>
        private void RenameAction()
        {
            if (!UITransform.VisibleSelf)
            {
                return;
            }

            if (startRenameButton == null)
            {
                return;
            }

            if (!startRenameButton.UITransform.InteractiveSelf)
            {
                return;
            }

            UpdateTextFieldVisibilityAndFocus(true);
        }

        /// <summary>
        /// Runs the delegate, which PostLoad must have set. Valid text restores the captured label
        /// color, and invalid text uses TextUtils.ErrorColor. The failure label is shown and filled
        /// only when flags are set. The validate button is interactive exactly when no flag is set,
        /// and its tooltip receives the translated failures, or an empty string when there are
        /// none.
        /// </summary>
        private void RefreshValidationFailures(string text)
        {
            var failures = UIFailureFlags.None;
            var isTextValid = this.textValidationDelegate(text, out failures);

            this.renameTextField.Label.Color = isTextValid ? this.renameTextFieldColor : TextUtils.ErrorColor;
            bool hasFailure = (failures != UIFailureFlags.None);
            var failuresText = string.Empty;
            
            if (hasFailure)
            {
                failuresText = failures.GenerateFailures().Translate();
            }

            if (this.renameTextFailures != null)
            {
                this.renameTextFailures.UITransform.VisibleSelf = hasFailure;
                if (failures != UIFailureFlags.None)
                {
                    this.renameTextFailures.Text = failuresText;
                }
            }

            this.validateRenameButton.UITransform.InteractiveSelf = hasFailure == false;
            this.validateRenameButtonTooltipTarget.Failures = failuresText;
        }

        private void RenameTextField_TextChange(IUITextField textField, string text)
        {
            RefreshValidationFailures(text);
        }

        /// <summary>
        /// Runs when the field submits its text. The text is trimmed and validated again, and
        /// invalid text is dropped with no further feedback here. Valid text posts the order and
        /// plays the validation sound if one is assigned.
        /// </summary>
        private void RenameTextField_TextValidation(IUITextField textfield, string text)
        {
            var sanitizedText = text.Trim();
            var failures = UIFailureFlags.None;
            var isTextValid = this.textValidationDelegate(sanitizedText, out failures);
            if (!isTextValid)
            {
                return;
            }

            SendOrderRenameSimulationEntity(simulationEntityGUID, sanitizedText);

            if (this.renameValidationAudioHandle.Value != null)
            {
                UIServiceAccessManager.AudioService.Post2DEvent(this.renameValidationAudioHandle.Value);
            }
        }

        /// <summary>
        /// Cancelling the edit only plays the cancel sound here; nothing in this handler hides the
        /// field.
        /// </summary>
        private void RenameTextField_TextCancellation(IUITextField textfield, string text)
        {
            if (this.renameCancelAudioHandle.Value != null)
            {
                UIServiceAccessManager.AudioService.Post2DEvent(this.renameCancelAudioHandle.Value);
            }
        }

        /// <summary>
        /// Seeds the field with the current entity name and validates it at once, so the button and
        /// failure state match the starting text before any typing.
        /// </summary>
        private void RenameTextField_FocusGain(IUIControl control)
        {
            this.renameTextField.ReplaceText(this.entityNameLabel.Text);
            RefreshValidationFailures(this.entityNameLabel.Text);
            UpdateTextFieldVisibilityAndFocus(true);
        }

        /// <summary>
        /// When focus is lost because the left mouse button is pressed over the validate or cancel
        /// button, the field stays open and that button's click handler decides what happens. Any
        /// other focus loss plays the validation sound and hides the field without posting an
        /// order.
        /// </summary>
        private void RenameTextField_FocusLoss(IUIControl control)
        {
            bool validateRenameViaClickOnValidateButton = InputUtils.IsMouseButtonDown(Cyrotor.Framework.Input.MouseButton.Left);
            var pos = InputUtils.GetUIGlobalMousePosition();
            if (validateRenameViaClickOnValidateButton)
            {
                if ((validateRenameButton.Contains(pos) || cancelRenameButton.Contains(pos)))
                {
                    //window can not be closed
                    return;
                }
            }
            if (this.renameValidationAudioHandle.Value != null)
            {
                UIServiceAccessManager.AudioService.Post2DEvent(this.renameValidationAudioHandle.Value);
            }
            UpdateTextFieldVisibilityAndFocus(false);
        }

        /// <summary>
        /// While an order is held, the ticket is cancelled instead of hiding, because
        /// UpdateTextFieldVisibilityAndFocus ignores calls while a ticket is set.
        /// </summary>
        private void CancelRenameButton_LeftClick(IUIButton button)
        {
            if (this.renameOrderTicket != null)
            {
                this.renameOrderTicket.Cancel();
                return;
            }
            UpdateTextFieldVisibilityAndFocus(false);
        }

        /// <summary>
        /// Posts the raw field text without validating again; the button is interactive only when
        /// the last refresh found no failure flags, and trimming happens in
        /// SendOrderRenameSimulationEntity.
        /// </summary>
        private void ValidateRenameButton_LeftClick(IUIButton button)
        {
            SendOrderRenameSimulationEntity(simulationEntityGUID, this.renameTextField.Text);
        }        

        /// <summary>
        /// Posts the rename and keeps its ticket, which freezes the field's visibility until a
        /// callback runs. The trimmed text is both sent and written to the label, so "  Rome "
        /// becomes "Rome".
        /// </summary>
        private void SendOrderRenameSimulationEntity(SimulationEntityGUID simulationEntityGUID, string text)
        {
            text = text.Trim();

            var order = new OrderRenameSimulationEntity()
            {
                SimulationEntityGUID = simulationEntityGUID,
                Name = text
            };

            this.renameOrderTicket = SandboxManager.PostAndTrackOrder(order);
            this.renameOrderTicket.UponCompletion(OrderRenameSimulationEntity_UponCompletion);
            this.renameOrderTicket.UponCancel(OrderRenameSimulationEntity_UponCancel);
            this.renameOrderTicket.UponException(OrderRenameSimulationEntity_UponException);

            //Anticipate name update => Desync while the order is being processed (since both clients try to ensure everything they can change in the ui locally in order to feel better control in low latency)
            this.entityNameLabel.Text = text;
        }

        /// <summary>
        /// Each callback clears the ticket before hiding; in the other order,
        /// UpdateTextFieldVisibilityAndFocus would return early and the field would stay open.
        /// </summary>
        private void OrderRenameSimulationEntity_UponCompletion()
        {
            this.renameOrderTicket = null;
            UpdateTextFieldVisibilityAndFocus(false);
        }

        private void OrderRenameSimulationEntity_UponCancel()
        {
            this.renameOrderTicket = null;
            UpdateTextFieldVisibilityAndFocus(false);
        }

        /// <summary>
        /// Logs the failure and closes the field; the label keeps the name written when the order
        /// was posted.
        /// </summary>
        private void OrderRenameSimulationEntity_UponException(Exception exception)
        {
            this.renameOrderTicket = null;
            Diagnostics.LogException(exception);
            UpdateTextFieldVisibilityAndFocus(false);
        }
    }
}
