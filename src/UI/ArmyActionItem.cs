/*
 * Drives one army-action control: binding ties it to an ArmyActionType, its UI mapper, a tooltip
 * and two pairs of failure masks. The masks come as two parts. The first part goes through the
 * base Bind, and the second part is kept in the Ext fields. Later calls feed live failure flags
 * through GenerateFailures to build tooltip text and through UpdateVisibility to show or hide the
 * item. RefreshStamp keeps the tutorial stamp tags in step with the bound action and with whether
 * the control is interactive. Subclasses supply the concrete interactable through
 * InteractableTransform.
 */
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Utils = Cyrotor.Mercury.UI.Helpers;
using System.Text;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI {
public abstract class ArmyActionItem : ActionItem
{
    #region Fields

    /// <summary>
    /// Tooltip content object owned by this item; BaseTooltipTarget returns it, so the base class
    /// and the failure setters write into the same instance.
    /// </summary>
    [System.NonSerialized]
    public readonly ArmyActionTooltipTarget TooltipTarget = new ArmyActionTooltipTarget();

    /// <summary>
    /// Invalid means unbound; RefreshStamp checks for it and skips tagging.
    /// </summary>
    private ArmyActionType armyActionType = ArmyActionType.Invalid;

    private UIMapper uiMapper = null;

    /// <summary>
    /// Second-part failure masks. They are set in Bind and deliberately survive Unbind. Bits in the
    /// ignored mask are stripped from the tooltip text unless GodMode is on. Any matching bit in
    /// the hiding mask hides the item.
    /// </summary>
    private ulong ignoredFailuresExt = 0UL;
    private ulong hidingFailuresExt = 0UL;
   
    #endregion

    #region Properties

    /// <summary>
    /// The transform whose InteractiveSelf flag SetInteractive toggles and RefreshStamp reads to
    /// decide on the button-available tag.
    /// </summary>
    protected abstract UITransform InteractableTransform
    {
        get;
    }

    public UIMapper UIMapper
    {
        get
        {
            return this.uiMapper;
        }
    }

    protected override Tooltips.TitleAndDescription BaseTooltipTarget
    {
        get
        {
            return TooltipTarget;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Loads first so Stamp and the tooltip exist before binding. It then hands the first-part
    /// masks to the base Bind as raw ulongs and stores the second-part masks locally. The stamp is
    /// refreshed last, after armyActionType is set, because RefreshStamp skips Invalid.
    /// </summary>
    public virtual void Bind(ArmyActionType armyActionType, UITooltipClassDefinition tooltipClass, ActionItemTooltipAutoFill tooltipAutoFillProfile = ActionItemTooltipAutoFill.All, Interop.ArmyActionFailureFlags ignoredFailureFlags = default, Interop.ArmyActionFailureFlags hidingFailureFlags = default)
    {
        this.LoadIfNecessary();

        this.armyActionType = armyActionType;
        this.uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(armyActionType);
        Bind(name: armyActionType.ToString(), this.uiMapper, tooltipClass, tooltipAutoFillProfile, (ulong)ignoredFailureFlags.FirstFailureFlags, (ulong)hidingFailureFlags.FirstFailureFlags);
        this.ignoredFailuresExt = (ulong)ignoredFailureFlags.SecondFailureFlags;
        this.hidingFailuresExt = (ulong)hidingFailureFlags.SecondFailureFlags;

        RefreshStamp();
    }

    /// <summary>
    /// Convenience overload that binds with the ActionControls tooltip class.
    /// </summary>
    public void Bind(ArmyActionType armyActionType, ActionItemTooltipAutoFill tooltipAutoFillProfile = ActionItemTooltipAutoFill.All, Interop.ArmyActionFailureFlags ignoredFailureFlags = default, Interop.ArmyActionFailureFlags hidingFailureFlags = default)
    {
        // Use action controls if there are no specific tooltip class
        Bind(armyActionType, Helpers.TooltipUtils.ActionControls, tooltipAutoFillProfile, ignoredFailureFlags, hidingFailureFlags);
    }

    /// <summary>
    /// The stamp tags are cleared here. Leaving the type at Invalid makes later RefreshStamp calls
    /// no-ops until the next Bind.
    /// </summary>
    public override void Unbind()
    {
        // Clear tags
        if (this.Stamp.IsLoaded)
        {
            this.Stamp.ClearTags();
        }
        
        // Base unbind
        base.Unbind();

        // Unbind data
        this.uiMapper = null;
        // do not reset implemented failures
        this.armyActionType = ArmyActionType.Invalid;
    }

    /// <summary>
    /// Refreshes the stamp only on a real change, because the availability tag depends on this
    /// flag.
    /// </summary>
    public void SetInteractive(bool value)
    {
        if (this.InteractableTransform.InteractiveSelf != value)
        {
            this.InteractableTransform.InteractiveSelf = value;

            RefreshStamp();
        }
    }

    /// <summary>
    /// Builds the failure text straight from FailureUtils for both parts. This path goes through
    /// neither instance GenerateFailures overload, so the ignore masks and the Locked parameter are
    /// not applied here.
    /// </summary>
    public void SetFailures(ref ArmyActionFailureFlags failures)
    {
        this.BaseTooltipTarget.Failures = Helpers.FailureUtils.GenerateFailures(failures.FirstFailureFlags)
                                                            .GenerateFailures(failures.SecondFailureFlags)
                                                            .Translate(true);
        this.Tooltip.OnContentChanged();
    }


    #region StringBuilder bypass
    /// <summary>
    /// One builder shared by every instance. Each call clears it and copies it out with ToString
    /// before returning, so no text carries over between calls.
    /// </summary>
    static StringBuilder stringBuilder = new StringBuilder();
    /// <summary>
    /// Appends translated text for part one, with the Locked unlock detail, and then for part two
    /// into the shared builder. Both parts go through the instance overloads, so ignored bits are
    /// stripped.
    /// </summary>
    public void SetFailures(ref ArmyActionFailureFlags failures, ref ActionUnlockInfo actionUnlockInfo)
    {
        stringBuilder.Clear();
        GenerateFailures(failures.FirstFailureFlags, ref actionUnlockInfo).Translate(stringBuilder, true);
        GenerateFailures(failures.SecondFailureFlags).Translate(stringBuilder, true);

        this.BaseTooltipTarget.Failures = stringBuilder.ToString();
        this.Tooltip.OnContentChanged();
    }
    #endregion

    /// <summary>
    /// With GodMode off, ignored bits are masked out first. For example, failures Locked|B with B
    /// ignored leaves only Locked. If Locked survives, the localized unlock requirement from
    /// actionUnlockInfo is attached as its parameter.
    /// </summary>
    public Helpers.IFailureWorker<ArmyActionFailureFlags_Part1> GenerateFailures(ArmyActionFailureFlags_Part1 failures, ref ActionUnlockInfo actionUnlockInfo)
    {
        if (GodMode.Enabled == false)
        {
            failures = (ArmyActionFailureFlags_Part1)((ulong)failures & ~this.ignoredFailures);
        }

        Helpers.IFailureWorker<ArmyActionFailureFlags_Part1> result = Helpers.FailureUtils.GenerateFailures(failures);

        if ((failures & ArmyActionFailureFlags_Part1.Locked) != 0)
        {
            result.AppendParam(ArmyActionFailureFlags_Part1.Locked, Helpers.UnlockUtils.Actions.Localize(ref actionUnlockInfo));
        }

        return result;
    }

   

    /// <summary>
    /// Same masking as the part-one overload but with ignoredFailuresExt; part two has no extra
    /// parameters.
    /// </summary>
    public Helpers.IFailureWorker<ArmyActionFailureFlags_Part2> GenerateFailures(ArmyActionFailureFlags_Part2 failures)
    {
        if (GodMode.Enabled == false)
        {
            failures = (ArmyActionFailureFlags_Part2)((ulong)failures & ~this.ignoredFailuresExt);
        }

        Helpers.IFailureWorker<ArmyActionFailureFlags_Part2> result = Helpers.FailureUtils.GenerateFailures(failures);

        return result;
    }

    /// <summary>
    /// Visible only when neither part shares a bit with its hiding mask. For example, a hiding mask
    /// of 0x4 and failures of 0x6 give 0x4, so the item is hidden. GodMode does not affect this
    /// check.
    /// </summary>
    public bool UpdateVisibility(ArmyActionFailureFlags failures)
    {
        bool visible = ((ulong)failures.FirstFailureFlags & this.hidingFailures) == 0UL;
        visible &= ((ulong)failures.SecondFailureFlags & this.hidingFailuresExt) == 0UL;

        UITransform.VisibleSelf = visible;
        return visible;
    }
    /// <summary>
    /// Adds two checks to the mask test: the scenario must enable the action, and a Locked failure
    /// that is not ignored defers to ShouldShowLockedAction. The unlock helper is only consulted
    /// when the item would otherwise be visible.
    /// </summary>
    public bool UpdateVisibility(ArmyActionType armyActionType, ArmyActionFailureFlags failures, ref ActionUnlockInfo actionUnlockInfo)
    {
        bool visible = ((ulong)failures.FirstFailureFlags & this.hidingFailures) == 0UL;
        visible &= ((ulong)failures.SecondFailureFlags & this.hidingFailuresExt) == 0UL;

        visible &= Helpers.ScenarioUtils.IsArmyActionEnabled(armyActionType);
        
        if (visible)
        {
            bool ignoreLocked = (ignoredFailures & (ulong)ArmyActionFailureFlags_Part1.Locked) != 0UL;
            bool hasLocked = (failures.FirstFailureFlags & ArmyActionFailureFlags_Part1.Locked) != 0;
            if (!ignoreLocked && hasLocked)
            {
                visible = Helpers.UnlockUtils.Actions.ShouldShowLockedAction(ref actionUnlockInfo);
            }
        }

        UITransform.VisibleSelf = visible;

        return visible;
    }

    /// <summary>
    /// Adds the tooltip-sized image; with no mapper the image falls back to UITexture.None.
    /// </summary>
    protected override void BindTooltip(string name, UIMapper uiMapper, ActionItemTooltipAutoFill autoFillProfile)
    {
        // Base bind
        base.BindTooltip(name, uiMapper, autoFillProfile);

        // Additional sources
        this.TooltipTarget.Image = uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Tooltip) ?? UITexture.None;
    }

    #endregion

    /// <summary>
    /// Rebuilds the tags from scratch so stale ones never linger. The action's static string is
    /// always added, and the availability tag only while the interactable is interactive. Nothing
    /// happens while unbound or before the stamp is loaded.
    /// </summary>
    private void RefreshStamp()
    {
        if (armyActionType == ArmyActionType.Invalid)
        {
            return;
        }

        if (this.Stamp.IsLoaded)
        {
            this.Stamp.ClearTags();
            this.Stamp.AddTag(Cyrotor.Mercury.Presentation.TutorialHelper.GetArmyActionStaticString(this.armyActionType));

            if (this.InteractableTransform.InteractiveSelf)
            {
                this.Stamp.AddTag(Data.Tutorial.TutorialTags.ButtonAvailableTag);
            }
        }
    }
}
}
