/*
 * Draws one ping inside a stack: its content picto, an outline in the source empire's color, and a
 * tooltip naming the targets and giving the ping message. A stack item drives it through the
 * Refresh methods and listens to its LeftClick event to rotate the stack. Content and empire are
 * cached, so refreshing with unchanged values leaves the texture and color untouched.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class PingPin_PickerItem : UIComponent
	{
		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UIAbstractImage coloredOutline;

		[SerializeField]
		private UIButton pickerButton;

		[SerializeField]
		private UITooltip pickerTooltip;

		private PingContent pingContent = PingContent.Error;

		private int sourceEmpireIndex = -1;

		public event Action LeftClick;

		/// <summary>
		/// Resets to the sentinels, so the next RefreshPingContent or RefreshSourceEmpire call with
		/// any other value repaints.
		/// </summary>
		public void Unbind()
		{
			pingContent = PingContent.Error;
			sourceEmpireIndex = -1;
			picto.Texture = UITexture.None;
			coloredOutline.Color = Color.white;
		}

		public void RefreshPingContent(PingContent content)
		{
			if (pingContent != content)
			{
				UIMapper uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(content);
				picto.Texture = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.White;
				pingContent = content;
			}
		}

		public void RefreshSourceEmpire(int empireIndex)
		{
			if (sourceEmpireIndex != empireIndex)
			{
				coloredOutline.Color = GameUtils.GetEmpireColor(empireIndex);
				sourceEmpireIndex = empireIndex;
			}
		}

		public void RefreshTooltip(int targetEmpireBits)
		{
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			string targetName = string.Empty;
			string pingMessage;
			int empireIndex = -1;
			int targetCount = 0;
			int numberOfMajorEmpires = presentationData.NumberOfMajorEmpires;
			// Counts the target bits among the major empires and remembers the lowest set index.
			// Bits at or above NumberOfMajorEmpires are ignored.
			for (int i = 0; i < numberOfMajorEmpires; i++)
			{
				int empireBit = 1 << i;
				if ((targetEmpireBits & empireBit) != 0)
				{
					if (targetCount == 0)
					{
						empireIndex = i;
					}
					targetCount++;
				}
			}
			// Example with 4 major empires: 0b0100 names empire 2. 0b1110 has 3 targets (4 - 1)
			// and gives the all-major-empires title. 0b0110, or no bits at all, falls through to
			// the allies title.
			if (targetCount == 1)
			{
				targetName = GameUtils.GetEmpireName(empireIndex, EmpireColor.Real);
			}
			else if (targetCount == numberOfMajorEmpires - 1)
			{
				targetName = TextUtils.Localize("%PingTargetFilterAllMajorEmpiresTitle");
			}
			else
			{
				targetName = TextUtils.Localize("%PingTargetFilterAlliesTitle");
			}
			pingMessage = string.Empty;
			// The message wording depends on whether the local empire sent the ping, and the
			// source empire's name is passed as its parameter either way.
			bool isLocalSource = sourceEmpireIndex == presentationData.LocalEmpireInfo.EmpireIndex;
			PingUIMapper pingUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<PingUIMapper>(pingContent);
			// Compares as UnityEngine.Object so Unity's equality treats a destroyed mapper as
			// null.
			if ((UnityEngine.Object)pingUIMapper != (UnityEngine.Object)null)
			{
				pingMessage = TextUtils.StartLocalize(isLocalSource ? pingUIMapper.MessageLocalEmpire : pingUIMapper.Message).AddParam(GameUtils.GetEmpireName(sourceEmpireIndex)).Translate();
			}
			else
			{
				pingMessage = TextUtils.ErrorText($"Missing PingUIMapper for enum value '{pingContent.GetType().Name}.{pingContent}'.");
			}
			string tooltipText = TextUtils.StartLocalize("%PingPinTooltip").AddParam(targetName).AddParam(pingMessage)
				.Translate();
			// The stack item sets InteractiveSelf only on the front picker when the stacked count
			// is shown, and does so before calling this method. Only that tooltip gets the
			// stacked-pins hint.
			if (UITransform.InteractiveSelf)
			{
				tooltipText += "\n" + TextUtils.Localize("%PingPinTooltipStackedPins");
			}
			pickerTooltip.Message = tooltipText;
		}

		protected override void Load()
		{
			pickerButton.LoadIfNecessary();
			base.Load();
			pickerButton.LeftClick += PickerButton_LeftClick;
		}

		protected override void Unload()
		{
			pickerButton.LeftClick -= PickerButton_LeftClick;
			base.Unload();
		}

		private void PickerButton_LeftClick(IUIButton button)
		{
			this.LeftClick?.Invoke();
		}
	}
}
