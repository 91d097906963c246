/*
 * Shows one tutorial text box, filling its title, description, instruction and hint level from a
 * TutorialElementDefinition and placing it on screen. BindContent fills the text and style tags,
 * and BindAnchor picks the placement. Placement has two modes: when a target component is bound,
 * the box sits beside it with a pointing arrow; otherwise a TutorialAnchorSpecific picks a fixed
 * spot inside the parent. The bound definition name is kept so that input device changes and
 * GodMode toggles can look the definition up again and rebuild the texts. Unbind clears all
 * binding state and hides the box.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.UI
{
	public class TutorialWindow_TextBox : UIShowable, IUIInputDeviceDependent
	{
		public StaticString TutorialElementDefinitionName
		{
			get
			{
				return tutorialElementDefinitionName;
			}
		}

		public UIButton CompleteButton
		{
			get
			{
				return completeButton;
			}
		}

		public UIButton DismissButton
		{
			get
			{
				return dismissButton;
			}
		}

		/// <summary>
		/// Chooses between the two positioning modes used by RefreshPosition and OnBeginShow.
		/// </summary>
		public bool IsAnchored
		{
			get
			{
				return target != null;
			}
		}

		public void BindContent(TutorialElementDefinition definition)
		{
			// The name must be stored before RefreshTitle runs, because the title falls back to
			// error text built from this field.
			tutorialElementDefinitionName = definition.Name;
			RefreshTitle(definition);
			RefreshDescription(definition);
			RefreshInstruction(definition);
			int levelIndex = RefreshHintLevel(definition);
			// Tags are cleared first so the previous definition's level and size tags do not
			// remain. ApplyTags runs only after all tags are added.
			styleTagsListeners.ClearTags();
			if (levelIndex >= 0)
			{
				// The index from RefreshHintLevel lines up with StyleTagPerTutorialLevel because
				// both come from SortedTutorialLevels.
				styleTagsListeners.AddTag(StyleTagPerTutorialLevel[levelIndex]);
			}
			styleTagsListeners.AddTag(StyleTagPerBoxSize[(int)definition.TutorialBoxSize]);
			styleTagsListeners.ApplyTags();
			// The parent of the complete button is toggled, not the button, so the whole container
			// hides when the definition does not complete on close.
			completeButton.UITransform.Parent.VisibleSelf = definition.CompleteOnTutorialClosed;
			bool hasSlaveTutorials = ((definition.SlaveTutorials != null) ? definition.SlaveTutorials.Length : 0) > 0;
			// The dismiss button is shown only when the definition has at least one slave
			// tutorial. A null array counts as zero.
			dismissButton.UITransform.VisibleSelf = hasSlaveTutorials;
		}

		public void BindAnchor(UIComponent target, TutorialAnchor primaryAnchor, TutorialAnchor secondaryAnchor, TutorialAnchorSpecific specificAnchor)
		{
			this.target = target;
			targetAnchor1 = primaryAnchor;
			targetAnchor2 = secondaryAnchor;
			this.specificAnchor = specificAnchor;
			// The target must be non-null here. A previous target is not sent OnTextDetached by
			// this method; only Unbind does that.
			ITutorialAnchor tutorialAnchor = target.GetComponent<ITutorialAnchor>();
			if (tutorialAnchor != null)
			{
				tutorialAnchor.OnTextAttached(target);
			}
		}

		/// <summary>
		/// Binds to a target whose anchors are given as help layer anchors; each side maps to the
		/// inner tutorial anchor of the same side, the center to the horizontal center.
		/// </summary>
		public void BindAnchor(UIComponent target, Cyrotor.Mercury.Data.HelpLayer.HelpLayerAnchor primaryAnchor, Cyrotor.Mercury.Data.HelpLayer.HelpLayerAnchor secondaryAnchor, TutorialAnchorSpecific specificAnchor)
		{
			BindAnchor(target, ToTutorialAnchor(primaryAnchor), ToTutorialAnchor(secondaryAnchor), specificAnchor);
		}

		/// <summary>
		/// Any value outside the five listed cases maps to TutorialAnchor.None, which neither
		/// switch in RefreshPositionAtTarget handles, so it leaves that axis at 0 before clamping.
		/// </summary>
		private static TutorialAnchor ToTutorialAnchor(Cyrotor.Mercury.Data.HelpLayer.HelpLayerAnchor anchor)
		{
			switch (anchor)
			{
			case Cyrotor.Mercury.Data.HelpLayer.HelpLayerAnchor.Left:
				return TutorialAnchor.LeftInner;
			case Cyrotor.Mercury.Data.HelpLayer.HelpLayerAnchor.Right:
				return TutorialAnchor.RightInner;
			case Cyrotor.Mercury.Data.HelpLayer.HelpLayerAnchor.Top:
				return TutorialAnchor.TopInner;
			case Cyrotor.Mercury.Data.HelpLayer.HelpLayerAnchor.Bottom:
				return TutorialAnchor.BottomInner;
			case Cyrotor.Mercury.Data.HelpLayer.HelpLayerAnchor.Center:
				return TutorialAnchor.CenterHorizontal;
			default:
				return TutorialAnchor.None;
			}
		}

		/// <summary>
		/// Only the specific anchor changes. It affects placement only while no target is bound.
		/// </summary>
		public void BindAnchor(TutorialAnchorSpecific anchor)
		{
			specificAnchor = anchor;
		}

		public void Unbind()
		{
			// This is the counterpart of OnTextAttached in BindAnchor, sent to the same
			// ITutorialAnchor component of the current target.
			if (target != null)
			{
				ITutorialAnchor tutorialAnchor = target.GetComponent<ITutorialAnchor>();
				if (tutorialAnchor != null)
				{
					tutorialAnchor.OnTextDetached(target);
				}
			}
			target = null;
			targetAnchor1 = TutorialAnchor.CenterHorizontal;
			targetAnchor2 = TutorialAnchor.CenterHorizontal;
			specificAnchor = TutorialAnchorSpecific.Undefined;
			tutorialElementDefinitionName = StaticString.Empty;
			// Resetting the cached rect makes the next bound target recompute its position even if
			// its rect matches the old one, unless that rect is Rect.zero.
			lastTargetGlobalRect = Rect.zero;
			Hide(true);
		}

		public void RefreshPosition()
		{
			if (target != null)
			{
				// Passing false lets RefreshPositionAtTarget skip work while the target's global
				// rect is unchanged.
				RefreshPositionAtTarget(false);
			}
			else
			{
				RefreshPositionAtSpecificAnchor();
			}
		}

		public void SetButtonsEnabled(bool value)
		{
			completeButton.UITransform.InteractiveSelf = value;
			dismissButton.UITransform.InteractiveSelf = value;
		}

		public void OnInputDeviceChanged()
		{
			// Does nothing while hidden or unbound. Otherwise the definition is fetched again by
			// name so the texts rebuild with the symbols of the new device. The hint level and
			// style tags are not touched.
			if (!(Shown && !StaticString.IsNullOrEmpty(tutorialElementDefinitionName)))
			{
				return;
			}
			TutorialElementDefinition tutorialElementDefinition = Databases.GetDatabase<TutorialElementDefinition>(false)?.GetValue(tutorialElementDefinitionName);
			if (tutorialElementDefinition != null)
			{
				RefreshTitle(tutorialElementDefinition);
				RefreshDescription(tutorialElementDefinition);
				RefreshInstruction(tutorialElementDefinition);
			}
		}

		protected override void Load()
		{
			// The children are loaded before base.Load, and the size handler is subscribed after
			// it. Unload reverses this order.
			completeButton.LoadIfNecessary();
			dismissButton.LoadIfNecessary();
			backgroundGroup.LoadIfNecessary();
			base.Load();
			backgroundGroup.PositionOrSizeChange += Background_PositionOrSizeChange;
			styleTagsListeners.Reload();
		}

		protected override void Unload()
		{
			styleTagsListeners.Unload();
			backgroundGroup.PositionOrSizeChange -= Background_PositionOrSizeChange;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Buttons are re-enabled on every show, undoing any SetButtonsEnabled(false) from
			// before.
			SetButtonsEnabled(true);
			// The GodMode subscription lasts only from begin-show to begin-hide, so the title
			// refreshes only while the box is showing.
			GodMode.Toggled += GodMode_Toggled;
			if (target == null)
			{
				// Anchored boxes are not placed here; they wait for a RefreshPosition call.
				RefreshPositionAtSpecificAnchor();
			}
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			GodMode.Toggled -= GodMode_Toggled;
		}

		/// <summary>
		/// Places the box inside its parent, keeping a spacing margin on the edges it hugs, and
		/// hides the arrow. For example, a parent of 1920x1080, a box of 400x200 and a spacing of
		/// 12 with TextBoxRightTop give x = 1920 - 400 - 12 = 1508 and y = 1080 - 200 - 12 = 868.
		/// </summary>
		private void RefreshPositionAtSpecificAnchor()
		{
			Vector2 widthHeight = UITransform.WidthHeight;
			Vector2 position2D = Vector2.zero;
			anchorArrow.VisibleSelf = false;
			switch (specificAnchor)
			{
			case TutorialAnchorSpecific.TextBoxCenterTop:
				position2D.x = (UITransform.Parent.Width - widthHeight.x) * 0.5f;
				position2D.y = UITransform.Parent.Height - widthHeight.y - spacing;
				break;
			case TutorialAnchorSpecific.TextBoxLeftTop:
				position2D.x = spacing;
				position2D.y = UITransform.Parent.Height - widthHeight.y - spacing;
				break;
			case TutorialAnchorSpecific.TextBoxRightTop:
				position2D.x = UITransform.Parent.Width - widthHeight.x - spacing;
				position2D.y = UITransform.Parent.Height - widthHeight.y - spacing;
				break;
			case TutorialAnchorSpecific.TextBoxCenterBottom:
				position2D.x = (UITransform.Parent.Width - widthHeight.x) * 0.5f;
				position2D.y = spacing;
				break;
			case TutorialAnchorSpecific.TextBoxLeftBottom:
				position2D.x = spacing;
				position2D.y = spacing;
				break;
			case TutorialAnchorSpecific.TextBoxRightBottom:
				position2D.x = UITransform.Parent.Width - widthHeight.x - spacing;
				position2D.y = spacing;
				break;
			case TutorialAnchorSpecific.TextBoxCenterCenter:
				position2D.x = (UITransform.Parent.Width - widthHeight.x) * 0.5f;
				position2D.y = (UITransform.Parent.Height - widthHeight.y) * 0.5f;
				break;
			case TutorialAnchorSpecific.TextBoxLeftCenter:
				position2D.x = spacing;
				position2D.y = (UITransform.Parent.Height - widthHeight.y) * 0.5f;
				break;
			case TutorialAnchorSpecific.TextBoxRightCenter:
				position2D.x = UITransform.Parent.Width - widthHeight.x - spacing;
				position2D.y = (UITransform.Parent.Height - widthHeight.y) * 0.5f;
				break;
			}

			// Undefined or unlisted anchors leave the position at (0,0), which this floor raises
			// to (0, topPictoOffset).
			if (position2D.y < topPictoOffset)
			{
				position2D.y = topPictoOffset;
			}
			UITransform.Position2D = position2D;
		}

		private void RefreshPositionAtTarget(bool force)
		{
			// Returns early when the target's rect equals the cached one and force is false.
			Rect globalRect = target.UITransform.GlobalRect;
			if (!(force || lastTargetGlobalRect != globalRect))
			{
				return;
			}

			Vector2 position2D = Vector2.zero;
			Vector2 widthHeight = UITransform.WidthHeight;
			Vector2 arrowWidthHeight = anchorArrow.WidthHeight;
			anchorArrow.VisibleSelf = true;
			// The primary anchor picks which side of the target the box sits on, leaving an
			// arrow-height gap. It also places and rotates the arrow on the box's matching edge:
			// 0, 180, 270 or 90 degrees.
			switch (targetAnchor1)
			{
			case TutorialAnchor.TopInner:
				position2D.y = globalRect.yMin - widthHeight.y - anchorArrow.Height;
				anchorArrow.Y = widthHeight.y + arrowWidthHeight.y * 0.5f;
				anchorArrow.Rotation = new Vector3(0f, 0f, 0f);
				break;
			case TutorialAnchor.BottomInner:
				position2D.y = globalRect.yMax + anchorArrow.Height;
				anchorArrow.Y = (0f - arrowWidthHeight.y) * 0.5f;
				anchorArrow.Rotation = new Vector3(0f, 0f, 180f);
				break;
			case TutorialAnchor.LeftInner:
				position2D.x = globalRect.xMin - widthHeight.x - anchorArrow.Height;
				anchorArrow.X = widthHeight.x + arrowWidthHeight.x * 0.5f;
				anchorArrow.Rotation = new Vector3(0f, 0f, 270f);
				break;
			case TutorialAnchor.RightInner:
				position2D.x = globalRect.xMax + anchorArrow.Height;
				anchorArrow.X = (0f - arrowWidthHeight.x) * 0.5f;
				anchorArrow.Rotation = new Vector3(0f, 0f, 90f);
				break;
			}

			// The secondary anchor aligns the other axis. Inner sides line up one box edge with
			// the same target edge, and CenterHorizontal centres the box on the target along
			// whichever axis the primary anchor left free.
			switch (targetAnchor2)
			{
			case TutorialAnchor.LeftInner:
				position2D.x = globalRect.xMin;
				break;
			case TutorialAnchor.RightInner:
				position2D.x = globalRect.xMax - widthHeight.x;
				break;
			case TutorialAnchor.TopInner:
				position2D.y = globalRect.yMin;
				break;
			case TutorialAnchor.BottomInner:
				position2D.y = globalRect.yMax - widthHeight.y;
				break;
			case TutorialAnchor.CenterHorizontal:
				switch (targetAnchor1)
				{
				case TutorialAnchor.TopInner:
				case TutorialAnchor.BottomInner:
					// Example: a target with xMin 400 and width 100 and a box 200 wide give x =
					// 400 + (100 - 200) * 0.5 = 350, so the box overhangs the target by 50 on each
					// side.
					position2D.x = globalRect.xMin + (globalRect.width - widthHeight.x) * 0.5f;
					break;
				case TutorialAnchor.LeftInner:
				case TutorialAnchor.RightInner:
					position2D.y = globalRect.yMin + (globalRect.height - widthHeight.y) * 0.5f;
					break;
				}
				break;
			}

			// The box is kept inside the parent. The topPictoOffset floor below is applied after
			// the clamp, so it wins over the clamp's upper bound.
			position2D.x = Mathf.Clamp(position2D.x, 0f, UITransform.Parent.Width - UITransform.Width);
			position2D.y = Mathf.Clamp(position2D.y, 0f, UITransform.Parent.Height - UITransform.Height);
			if (position2D.y < topPictoOffset)
			{
				position2D.y = topPictoOffset;
			}
			UITransform.Position2D = position2D;

			// The arrow is set after clamping so it still points at the target's centre even when
			// the box was pushed sideways. With the box at x 350 and a target centre at 450, the
			// arrow sits at X = 100.
			switch (targetAnchor1)
			{
			case TutorialAnchor.TopInner:
			case TutorialAnchor.BottomInner:
			{
				float targetCenterX = (globalRect.xMin + globalRect.xMax) * 0.5f;
				anchorArrow.X = targetCenterX - position2D.x;
				break;
			}
			case TutorialAnchor.LeftInner:
			case TutorialAnchor.RightInner:
			{
				float targetCenterY = (globalRect.yMin + globalRect.yMax) * 0.5f;
				anchorArrow.Y = targetCenterY - position2D.y;
				break;
			}
			}
			// The rect is cached only after a full recompute, which feeds the early-return check
			// above.
			lastTargetGlobalRect = globalRect;
		}

		private void RefreshTitle(TutorialElementDefinition definition)
		{
			bool hasTitle = !string.IsNullOrEmpty(definition.TitleLocalization);
			// Error text built from the stored name replaces the title when the title is empty or
			// GodMode is enabled.
			title.Text = ((hasTitle && !GodMode.Enabled) ? definition.TitleLocalization : Utils.TextUtils.ErrorText(tutorialElementDefinitionName.ToString()));
		}

		private void RefreshDescription(TutorialElementDefinition definition)
		{
			if (string.IsNullOrEmpty(definition.DescriptionLocalization))
			{
				description.Text = Utils.TextUtils.ErrorText("Tutorial '" + definition.Name.ToString() + "' is missing a description!");
			}
			else
			{
				// Level must equal AffectUnits exactly, not just contain the flag. Together with
				// the category and the name prefix, this sends camera-move tutorials to per-device
				// text.
				if (definition.Level == TutorialLevel.AffectUnits && definition.Category == TutorialCategory.CameraMovements && definition.Name.ToString().StartsWith("Tutorial_CameraMove_0"))
				{
					description.Text = GetHarcodedCameraMoveTutorialDescription(definition);
					return;
				}
				int bindingCount = ((definition.DescriptionLocalizationBindings != null) ? definition.DescriptionLocalizationBindings.Length : 0);
				// Bindings are resolved only when there is at least one. Otherwise the
				// localization key or text is assigned as is.
				description.Text = ((bindingCount > 0) ? Utils.TextUtils.Localize(definition.DescriptionLocalization, ComputeBindingsParameters(definition.DescriptionLocalizationBindings)) : definition.DescriptionLocalization);
			}
		}

		private void RefreshInstruction(TutorialElementDefinition definition)
		{
			bool hasInstruction = !string.IsNullOrEmpty(definition.InstructionLocalization);
			// The instruction label is hidden when there is no instruction, and its previous text
			// is then left unchanged.
			instruction.UITransform.VisibleSelf = hasInstruction;
			if (hasInstruction)
			{
				int bindingCount = ((definition.InstructionLocalizationBindings != null) ? definition.InstructionLocalizationBindings.Length : 0);
				instruction.Text = ((bindingCount > 0) ? Utils.TextUtils.Localize(definition.InstructionLocalization, ComputeBindingsParameters(definition.InstructionLocalizationBindings)) : definition.InstructionLocalization);
			}
		}

		private int RefreshHintLevel(TutorialElementDefinition definition)
		{
			// A return of -1 means the definition has no level from SortedTutorialLevels. The hint
			// level title is then not rewritten.
			int levelIndex = FindHighestLevelIndex(definition.Level);
			bool hasLevel = levelIndex >= 0;
			hintLevelBackgroundParent.VisibleSelf = false;
			hintLevelTitle.UITransform.VisibleSelf = false;
			if (hasLevel)
			{
				hintLevelTitle.Text = SortedTutorialLevels[levelIndex].GenerateFailures().Translate();
			}
			return levelIndex;
		}

		private LocalizedStringParameter[] ComputeBindingsParameters(TutorialBinding[] bindings)
		{
			// Takes the parameter array for this binding count from
			// Utils.TextUtils.LocalizationParametersByLength and fills it in place, one entry per
			// binding, in the same order.
			LocalizedStringParameter[] bindingParameters = Utils.TextUtils.LocalizationParametersByLength[bindings.Length];
			Services.GetService<IActionMappingService>();
			int bindingCount = bindings.Length;
			for (int i = 0; i < bindingCount; i++)
			{
				ref TutorialBinding binding = ref bindings[i];
				TutorialBinding.Type bindingType = binding.BindingType;
				switch (bindingType)
				{
				case TutorialBinding.Type.Action:
					bindingParameters[i] = new LocalizedStringParameter
					{
						StringValue = GetActionSymbolUsingMuchHardcoding(binding.Action)
					};
					continue;
				case TutorialBinding.Type.KeyCode:
					bindingParameters[i] = new LocalizedStringParameter
					{
						StringValue = binding.KeyCode.GetKeyCodeSymbol()
					};
					continue;
				}
				// Binding types other than Action and KeyCode get the literal "<unset>" so the
				// parameter count still matches.
				bindingParameters[i] = new LocalizedStringParameter
				{
					StringValue = "<unset>"
				};
			}
			return bindingParameters;
		}

		private string GetActionSymbolUsingMuchHardcoding(Cyrotor.Mercury.Data.InputAction inputAction)
		{
			// ActivateOrSelect and SimulateLeftClick share one symbol, CancelOrExit and
			// SimulateRightClickGame share the army shortcut symbol, and every other action uses
			// its own mapped symbol.
			if (inputAction == Cyrotor.Mercury.Data.InputAction.ActivateOrSelect || inputAction == Cyrotor.Mercury.Data.InputAction.SimulateLeftClick)
			{
				return InputUtils.GetActivateOrSelectSymbol();
			}
			if (inputAction == Cyrotor.Mercury.Data.InputAction.CancelOrExit || inputAction == Cyrotor.Mercury.Data.InputAction.SimulateRightClickGame)
			{
				return InputUtils.GetArmyShortcutActionSymbol();
			}
			return InputUtils.GetActionSymbol(inputAction);
		}

		private string GetHarcodedCameraMoveTutorialDescription(TutorialElementDefinition definition)
		{
			// The result depends on the device current at call time, which is why
			// OnInputDeviceChanged rebuilds the description.
			InputType inputType = InputUtils.CurrentInputDevice();
			string tutorialName = definition.Name.ToString();
			// The name must equal "Tutorial_CameraMove_01" exactly, while the second branch only
			// checks a prefix.
			if (tutorialName == "Tutorial_CameraMove_01")
			{
				switch (inputType)
				{
				case InputType.KeyboardMouse:
					return Utils.TextUtils.StartLocalize(definition.DescriptionLocalization).AddParam(InputUtils.GetActionSymbol(Cyrotor.Mercury.Data.InputAction.CameraPanRightAndLeftAxisPositive)).AddParam(InputUtils.GetActionSymbol(Cyrotor.Mercury.Data.InputAction.CameraPanRightAndLeftAxisNegative))
						.AddParam(InputUtils.GetActionSymbol(Cyrotor.Mercury.Data.InputAction.CameraPanFrontAndBackAxisPositive))
						.AddParam(InputUtils.GetActionSymbol(Cyrotor.Mercury.Data.InputAction.CameraPanFrontAndBackAxisNegative))
						.Translate();
				case InputType.Xbox360:
				case InputType.XboxOne:
				case InputType.DualShock4:
				case InputType.SwitchPro:
					// Gamepad text uses the description key with "_Gamepad" appended and fills it
					// with the symbols of joystick axes 4 and 5.
					return Utils.TextUtils.StartLocalize(definition.DescriptionLocalization + "_Gamepad").AddParam(InputUtils.GetGamepadAxisSymbol(InputUtils.JoystickAxis4, inputType)).AddParam(InputUtils.GetGamepadAxisSymbol(InputUtils.JoystickAxis5, inputType))
						.Translate();
				case InputType.Touch:
					// Touch returns the suffixed key without translating it.
					return definition.DescriptionLocalization + "_Touch";
				}
			}
			else if (tutorialName.StartsWith("Tutorial_CameraMove_02"))
			{
				switch (inputType)
				{
				case InputType.KeyboardMouse:
					return definition.DescriptionLocalization;
				case InputType.Xbox360:
				case InputType.XboxOne:
				case InputType.DualShock4:
				case InputType.SwitchPro:
					return Utils.TextUtils.StartLocalize(definition.DescriptionLocalization + "_Gamepad").AddParam(InputUtils.GetActionSymbol(Cyrotor.Mercury.Data.InputAction.CameraZoomInButton)).AddParam(InputUtils.GetActionSymbol(Cyrotor.Mercury.Data.InputAction.CameraZoomOutButton))
						.Translate();
				case InputType.Touch:
					return definition.DescriptionLocalization + "_Touch";
				}
			}
			// Reached for unmatched names and for input types not listed in the switches.
			return "<unmanaged_camera_tutorial>";
		}

		/// <summary>
		/// Tests the level as flags against SortedTutorialLevels in order and returns the first
		/// match. A level holding both flags gives 0, one holding only AffectUnits gives 1, and one
		/// holding neither gives -1.
		/// </summary>
		private int FindHighestLevelIndex(TutorialLevel tutorialLevel)
		{
			int levelCount = ((SortedTutorialLevels != null) ? SortedTutorialLevels.Length : 0);
			for (int i = 0; i < levelCount; i++)
			{
				if ((tutorialLevel & SortedTutorialLevels[i]) != 0)
				{
					return i;
				}
			}
			return -1;
		}

		private void Background_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			// Keeps the hint level background as tall as the background group whenever the group's
			// size changes.
			if (sizeChanged)
			{
				hintLevelBackground.Height = backgroundGroup.Height;
			}
		}

		private void GodMode_Toggled(bool toggled)
		{
			// The definition is looked up again by the stored name, since only that name is kept
			// between binds.
			RefreshTitle(Databases.GetDatabase<TutorialElementDefinition>(false)?.GetValue(tutorialElementDefinitionName));
		}

		static TutorialWindow_TextBox()
		{
			// The order here sets the priority in FindHighestLevelIndex and the index into
			// StyleTagPerTutorialLevel. Each level's tag is its enum name.
			SortedTutorialLevels = new TutorialLevel[]
			{
				TutorialLevel.MandatoryLocalImpact,
				TutorialLevel.AffectUnits
			};
			StyleTagPerBoxSize = null;
			StyleTagPerTutorialLevel = null;
			int levelCount = SortedTutorialLevels.Length;
			StyleTagPerTutorialLevel = new StaticString[levelCount];
			for (int i = 0; i < levelCount; i++)
			{
				StyleTagPerTutorialLevel[i] = new StaticString(SortedTutorialLevels[i].ToString());
			}
			// Box size tags are indexed by casting the enum value to int, so this assumes values
			// run 0 to count minus 1. Entry 0 is emptied, so the box size with value 0 adds an
			// empty tag.
			int boxSizeCount = Enum.GetValues(typeof(TutorialBoxSize)).Length;
			StyleTagPerBoxSize = new StaticString[boxSizeCount];
			for (int j = 0; j < boxSizeCount; j++)
			{
				StyleTagPerBoxSize[j] = new StaticString(((TutorialBoxSize)j).ToString());
			}
			StyleTagPerBoxSize[0] = StaticString.Empty;
		}

		private static readonly TutorialLevel[] SortedTutorialLevels;

		private static readonly StaticString[] StyleTagPerBoxSize;

		private static readonly StaticString[] StyleTagPerTutorialLevel;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UILabel description;

		[SerializeField]
		private UILabel instruction;

		[SerializeField]
		private UITransform anchorArrow;

		[SerializeField]
		private UIButton completeButton;

		[SerializeField]
		private UIButton dismissButton;

		[SerializeField]
		private UITransform backgroundGroup;

		[SerializeField]
		private UITransform hintLevelBackgroundParent;

		[SerializeField]
		private UITransform hintLevelBackground;

		[SerializeField]
		private UILabel hintLevelTitle;

		[SerializeField]
		[FormerlySerializedAs("hintLevelTagsListeners")]
		private StyleAdditionalTagListeners styleTagsListeners;

		[SerializeField]
		private float spacing = 12f;

		[SerializeField]
		private float topPictoOffset = 24f;

		private UIComponent target;

		private StaticString tutorialElementDefinitionName = StaticString.Empty;

		private TutorialAnchor targetAnchor1;

		private TutorialAnchor targetAnchor2 = TutorialAnchor.LeftInner;

		private TutorialAnchorSpecific specificAnchor;

		private Rect lastTargetGlobalRect = Rect.zero;
	}
}
