/*
 * Displays one banner row: a picto, a gauge of progress toward the next level, and a tooltip. Bind
 * sets the star's name and level and resets the gauge and unlock animation. Refresh moves the
 * gauge to a new percent, updates the tooltip text, and stamps the frame the owning banner checks.
 * When the gauge is full, the unlock animation plays, its events start the effects, and its End
 * event hides the row so the owner can release it. Unbind clears the identity, so IsBound becomes
 * false.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class EraStarCompletionBanner_Item : UIShowable
{
	[SerializeField]
	private Cyrotor.UI.UITransform pictoGroup;

	private UIImage[] pictoImages;

	[SerializeField]
	private LinearGauge gauge;

	[SerializeField]
	private UIAnimatorComponent gaugeAnimation;

	[SerializeField]
	private UIAnimatorComponent unlockAnimation;

	[SerializeField]
	private UITooltip tooltip;

	[SerializeField]
	private Cyrotor.Mercury.UI.UIFx.UIFxRenderer gaugeCursorFx;

	[SerializeField]
	private Cyrotor.Mercury.UI.UIFx.UIFxRenderer unlockFx;

	[SerializeField]
	private UIButton debugButton;

	/// <summary>
	/// Bind sets this to -1, so the first Refresh afterwards always counts as a change.
	/// </summary>
	private FixedPoint scorePercent;

	private TitleAndDescription tooltipTarget = new TitleAndDescription();

	private StaticString eraStarDefinitionName = StaticString.Empty;

	private int eraStarLevel = -1;

	private int lastUpdateFrame = -1;

	private static StaticString animationKeyPlayGaugeCursorFx = "PlayGaugeCursorFx";

	private static StaticString animationKeyPlayUnlockFx = "PlayUnlockFx";

	private static StaticString animationKeyEnd = "End";

	public FixedPoint ScorePercent => scorePercent;

	public StaticString EraStarDefinitionName => eraStarDefinitionName;

	public int EraStarLevel => eraStarLevel;

	public int LastUpdateFrame => lastUpdateFrame;

	/// <summary>
	/// True only while a definition name is set and the level is not negative, which is the state
	/// between Bind and Unbind.
	/// </summary>
	public bool IsBound
	{
		get
		{
			if (!StaticString.IsNullOrEmpty(eraStarDefinitionName))
			{
				return eraStarLevel >= 0;
			}
			return false;
		}
	}

	public void Bind(ref EraStarInfo eraStarInfo)
	{
		eraStarDefinitionName = eraStarInfo.EraStarDefinitionName;
		eraStarLevel = eraStarInfo.Level;
		UIMapper eraStarMapper = Utils.DataUtils.GetUIMapper(eraStarDefinitionName);
		// When there is no mapper or no picto, UITexture.None is used and every picto image is
		// disabled.
		UITexture image = eraStarMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
		UIImage[] images = pictoImages;
		for (int i = 0; i < images.Length; i++)
		{
			images[i].Texture = image;
			images[i].enabled = image.IsDefined;
		}
		// With no mapper, the title falls back to error text built from the definition name.
		tooltipTarget.Title = eraStarMapper?.Title ?? Utils.TextUtils.ErrorText(eraStarInfo.EraStarDefinitionName.ToString());
		tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget);
		scorePercent = -FixedPoint.One;
		gauge.MainValue = 0f;
		// The row starts with its unlock animation rewound.
		unlockAnimation.ResetToBeginning(true);
	}

	public void Unbind()
	{
		tooltip.Unbind();
		tooltipTarget.Clear();
		UIImage[] images = pictoImages;
		for (int i = 0; i < images.Length; i++)
		{
			images[i].enabled = false;
		}
		eraStarDefinitionName = StaticString.Empty;
		eraStarLevel = -1;
		lastUpdateFrame = -1;
	}

	public void Refresh(ref EraStarInfo eraStarInfo, FixedPoint newScorePercent, int frame, bool instant = false)
	{
		// An unchanged percent still stamps the frame unless the gauge is already full and no
		// animation runs, so a finished row stops being stamped and the banner hides it.
		bool wasFull = scorePercent == FixedPoint.One;
		bool hasChanged = scorePercent != newScorePercent;
		bool isAnimating = unlockAnimation.InProgress || gaugeAnimation.InProgress;
		if (!hasChanged)
		{
			if (!wasFull || isAnimating)
			{
				lastUpdateFrame = frame;
			}
			return;
		}
		lastUpdateFrame = frame;
		// A running gauge tween is paused before it is retargeted or replaced by a direct value.
		if (gaugeAnimation.InProgress)
		{
			gaugeAnimation.Pause();
		}
		// With instant set or the row hidden, the value is applied at once; the unlock only starts
		// if the row is shown.
		if (instant || base.Hidden)
		{
			scorePercent = newScorePercent;
			gauge.MainValue = (float)scorePercent;
			if (newScorePercent == FixedPoint.One && base.Shown)
			{
				OnGaugeFull();
			}
		}
		else
		{
			scorePercent = newScorePercent;
			// The tween runs from the gauge's current displayed value, so a paused animation
			// continues from where it stopped. When it ends, GaugeAnimation_EventTrigger checks
			// for full.
			IUIAnimationItem<float> gaugeAnimationItem = gaugeAnimation.FindItem<float>(StyleItemIdentifiers.MainValue, gauge);
			gaugeAnimationItem.Min = gauge.MainValue;
			gaugeAnimationItem.Max = (float)scorePercent;
			gaugeAnimation.ResetToBeginning(false);
			gaugeAnimation.Play();
		}
		// The StringBuilder is shared, so it is cleared before the description is written into it.
		Utils.GameUtils.StringBuilder.Clear();
		Utils.GameUtils.EraStars.LocalizeDescription(ref eraStarInfo, Utils.GameUtils.StringBuilder);
		tooltipTarget.Description = Utils.GameUtils.StringBuilder.ToString();
		tooltipTarget.DebugInfo = $"{eraStarDefinitionName.ToString()}\n{scorePercent.Format(0)} of Level {eraStarLevel}";
	}

	protected override void Load()
	{
		unlockAnimation.LoadIfNecessary();
		debugButton?.LoadIfNecessary();
		gaugeAnimation.LoadIfNecessary();
		unlockAnimation.LoadIfNecessary();
		base.Load();
		gaugeAnimation.EventTrigger += GaugeAnimation_EventTrigger;
		unlockAnimation.EventTrigger += UnlockAnimation_EventTrigger;
		if ((Object)debugButton != (Object)null)
		{
			debugButton.LeftClick += DebugButton_LeftClick;
		}
		// Bind and Unbind iterate pictoImages, so they rely on Load having run.
		pictoImages = pictoGroup.GetComponentsInChildren<UIImage>();
	}

	protected override void Unload()
	{
		pictoImages = null;
		gaugeAnimation.EventTrigger -= GaugeAnimation_EventTrigger;
		unlockAnimation.EventTrigger -= UnlockAnimation_EventTrigger;
		if ((Object)debugButton != (Object)null)
		{
			debugButton.LeftClick -= DebugButton_LeftClick;
		}
		base.Unload();
	}

	private void OnGaugeFull()
	{
		// A full gauge reached again while the unlock plays does not restart it.
		if (!unlockAnimation.InProgress)
		{
			unlockAnimation.Play();
		}
	}

	private void GaugeAnimation_EventTrigger(UIAnimatorComponent animator, StaticString eventName)
	{
		if (eventName == animationKeyEnd && scorePercent == FixedPoint.One)
		{
			OnGaugeFull();
		}
	}

	private void UnlockAnimation_EventTrigger(UIAnimatorComponent animator, StaticString eventName)
	{
		if (eventName == animationKeyPlayGaugeCursorFx)
		{
			gaugeCursorFx?.StartUIFx();
		}
		else if (eventName == animationKeyPlayUnlockFx)
		{
			unlockFx?.StartUIFx();
		}
		else if (eventName == animationKeyEnd)
		{
			// Hiding lets the owning banner unbind this row and return it to the pool once it is
			// Hidden.
			Hide(instant: false);
		}
	}

	private void DebugButton_LeftClick(IUIButton button)
	{
		// The debug button does nothing unless god mode is enabled.
		if (!Presentation.GodMode.Enabled)
		{
			return;
		}
		ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
		int i = 0;
		for (int length = currentEmpireInfo.EraStarInfo.Length; i < length; i++)
		{
			ref EraStarInfo candidateEraStarInfo = ref currentEmpireInfo.EraStarInfo.Data[i];
			// Sends the force-gain order for the first allocated entry with this row's definition
			// name only.
			if (candidateEraStarInfo.PoolAllocationIndex >= 0 && !(candidateEraStarInfo.EraStarDefinitionName != eraStarDefinitionName))
			{
				Utils.GameUtils.EraStars.SendForceGainEraStarScoreOrder(ref candidateEraStarInfo);
				break;
			}
		}
	}
}
