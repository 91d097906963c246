/*
 * Shows one religion tenet as a selectable card and reflects whether the local player can pick it.
 * Bind fills the card visuals and the shared tooltipTarget from the tenet's UI mapper, then hands
 * tooltipTarget to every tooltip. Refresh then recomputes the lock state, the style tags, the
 * religion badge, the locked-by-you effect and the failure text that those tooltips read. Load
 * must run before Refresh, because it creates the badge and subscribes to the toggle. Toggle
 * changes are passed on through Selected as a tenet index.
 */
using Cyrotor.UI;
using Cyrotor.Mercury.Interop;
using System;
using Cyrotor.UI.Interactables;
using UnityEngine;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Styles;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Layouts;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI
{
public class ReligionTenetsScreen_TenetItem : UIComponent
{
public Action<int> Selected;

[HeaderAttribute("Body")]
[SerializeField]
private UILabel title;

[SerializeField]
private UIImage picto;

[SerializeField]
private UISquircleImage artwork;

[SerializeField]
private UIToggle toggle;

[SerializeField]
private UITooltip[] tooltips;

[SerializeField]
private UIFx.UIFxRenderer tenetLockedByYourReligionFxRenderer;

[HeaderAttribute("Lock")]
[SerializeField]
private UITransform lockedGroup;

[SerializeField]
private UITransform religionMacaroonGroup;

[SerializeField]
private PrefabReference religionMacaroonPrefab;

[NonSerialized]
private ReligionMacaroon religionMacaroon;

[HeaderAttribute("States")]
[SerializeField]
private StyleAdditionalTagListeners styleTagsListeners;

private bool isPlayingTenetLockedByYourReligionFx;

public int TenetIndex
{
get;
private set;
}

 = -1;

public bool State
{
get
{
return toggle.State;
}

set
{
toggle.State = value;
}
}

public void Bind(ref TenetInfo tenetInfo, int index, Action<int> selected)
{
TenetIndex = index;
Selected = selected;

TenetDefinition tenetDefinition = default(TenetDefinition);
tooltipTarget.TenetDefinition = (Utils.GameUtils.Religion.TryGetTenetDefinition(tenetInfo.TenetDefinitionName, out tenetDefinition) ? tenetDefinition : null);

tooltipTarget.DebugInfo = tenetInfo.TenetDefinitionName.ToString();

UIMapper uIMapper = Utils.DataUtils.GetUIMapper(tenetInfo.TenetDefinitionName);
// Without a UI mapper, the raw definition name serves as both the title and the tooltip title, and
// both images are hidden because there is nothing to show.
if (uIMapper == null)
{
title.Text = tenetInfo.TenetDefinitionName.ToString();
tooltipTarget.Title = tenetInfo.TenetDefinitionName.ToString();
tooltipTarget.Description = Utils.GameUtils.Religion.GetTenetDescription(ref tenetInfo, null);

picto.enabled = false;
artwork.enabled = false;
}
else
{
title.Text = uIMapper.Title;
tooltipTarget.Title = uIMapper.Title;
tooltipTarget.Description = Utils.GameUtils.Religion.GetTenetDescription(ref tenetInfo, uIMapper);

picto.Texture = uIMapper.GetImage(DataUtils.ImageSize.Picto);
// A clear mapper color would make the picto invisible, so it falls back to white.
picto.Color = (uIMapper.Color != UnityEngine.Color.clear ? uIMapper.Color : UnityEngine.Color.white);
picto.enabled = picto.TextureRef.IsDefined;

artwork.Texture = uIMapper.GetImage(DataUtils.ImageSize.TenetScreenItemBackground);
artwork.enabled = artwork.TextureRef.IsDefined;
}

// Every tooltip shares the single tooltipTarget, so later changes to its properties in Refresh
// reach all of them without binding again.
int tooltipsLenght = (tooltips?.Length ?? 0);
for (int tooltipIndex = 0; tooltipIndex < tooltipsLenght; tooltipIndex++)
{
tooltips[tooltipIndex].Bind(TooltipUtils.Tenet, tooltipTarget, this);
}
}

public void Refresh(ref TenetInfo tenetInfo, ReligionFailureFlags failureFlags, bool instant)
{
RefreshFailureFlagsTooltip(ref tenetInfo, failureFlags);

// The card is locked by any failure flag, or when the local player has no religion (a negative
// index).
bool locked = (ReligionFailureFlags.None != failureFlags || Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex < 0);

bool lockedByReligion = false;
bool lockedByOwnReligion = false;
bool lockedByDeprecatedReligion = false;

// Tags are rebuilt from scratch on each refresh so that tags from an earlier state do not linger.
styleTagsListeners.ClearTags();
if (tenetInfo.LockedByReligion >= 0)
{
lockedByReligion = true;

ref ReligionInfo religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[tenetInfo.LockedByReligion];
// The own-religion check comes before the dead check, so a tenet held by the local religion never
// gets the Dead tag.
if (tenetInfo.LockedByReligion == Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex)
{
lockedByOwnReligion = true;
styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.LockedByYou, false, false);
}
else if (religionInfo.ReligionStatus == Simulation.ReligionStatuses.Dead)
{
lockedByDeprecatedReligion = true;
styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Dead, false, false);
}
}

// The generic Locked tag is skipped when LockedByYou or Dead already explains the lock. For
// example, failure flags set on a tenet held by a dead religion give only the Dead tag.
if (locked && !lockedByOwnReligion && !lockedByDeprecatedReligion)
{
styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked, false, false);
}
styleTagsListeners.ApplyTags(instant);

lockedGroup.VisibleSelf = locked;
if (locked)
{
// The badge is visible only when a religion holds the tenet and that religion is not dead, and it
// is refreshed with that religion's data first. When the card is unlocked, the badge's own
// visibility is left unchanged and only lockedGroup is hidden.
bool visibleSelf = lockedByReligion;
if (lockedByReligion)
{
visibleSelf = !lockedByDeprecatedReligion;
if (visibleSelf)
{
religionMacaroon.Refresh(ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[tenetInfo.LockedByReligion]);
}
}

religionMacaroon.UITransform.VisibleSelf = visibleSelf;
}

// The effect follows lockedByOwnReligion independently of locked, so it can play even when no
// failure flag locks the card.
FXUtils.StartOrStopFX(tenetLockedByYourReligionFxRenderer, lockedByOwnReligion, ref isPlayingTenetLockedByYourReligionFx);

UITransform.InteractiveSelf = !locked;
}

public void Unbind()
{
int tooltipsLenght = (tooltips?.Length ?? 0);
for (int tooltipIndex = 0; tooltipIndex < tooltipsLenght; tooltipIndex++)
{
tooltips[tooltipIndex].Unbind();
}

FXUtils.StopFX(tenetLockedByYourReligionFxRenderer, ref isPlayingTenetLockedByYourReligionFx);
}

/// <summary>
/// The toggle and the badge group are loaded before base.Load. An existing badge child is reused,
/// and the prefab is instantiated only when none is found.
/// </summary>
protected override void Load()
{
toggle.LoadIfNecessary();
religionMacaroonGroup.LoadIfNecessary();

base.Load();

religionMacaroon = religionMacaroonGroup.GetComponentInChildren<ReligionMacaroon>();
if (religionMacaroon == null)
{
religionMacaroon = religionMacaroonGroup.InstantiateChild(religionMacaroonPrefab.Transform, "_LockReligion").GetComponentInChildren<ReligionMacaroon>();
}

styleTagsListeners.Reload();

toggle.Switch += Toggle_Switch;
}

protected override void Unload()
{
toggle.Switch -= Toggle_Switch;

styleTagsListeners.Unload();

base.Unload();
}

protected override void OnValidate()
{
base.OnValidate();
if (base.Loaded)
{
styleTagsListeners.Reload();
}
}

private void Toggle_Switch(IUIToggle source, bool state)
{
Selected?.Invoke(state ? TenetIndex : -1);
}

/// <summary>
/// Builds the tooltip's failure text. Not being a religion member replaces every other flag with a
/// single NotAReligionMember message. Otherwise, each flag that needs a value computes it, each
/// value is appended against its flag, and the result is translated.
/// </summary>
private void RefreshFailureFlagsTooltip(ref TenetInfo tenetInfo, ReligionFailureFlags failureFlags)
{
if (failureFlags == ReligionFailureFlags.None)
{
tooltipTarget.Failures = string.Empty;
return;
}

if (Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex < 0)
{
tooltipTarget.Failures = FailureUtils.GenerateFailures(ReligionFailureFlags.NotAReligionMember).Translate();
return;
}

ref ReligionInfo localReligionInfo = ref Snapshots.ReligionSnapshot.PresentationData.GetLocalReligionInfo();

int neededProgress = -1;
int turnsRemaining = -1;
string lockedByReligionInflecter = string.Empty;
string requiredLeaderEmpireNameInflecter = string.Empty;

if ((failureFlags & ReligionFailureFlags.NotEnoughPropatationSpread) != ReligionFailureFlags.None)
{
// compute values for UI failures
Utils.GameUtils.Religion.TryComputeProgressToNextTenets(ref localReligionInfo, out neededProgress, out turnsRemaining);
}

if ((failureFlags & ReligionFailureFlags.TenetLockedByReligion) != ReligionFailureFlags.None)
{
ref ReligionInfo religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[tenetInfo.LockedByReligion];
lockedByReligionInflecter = Utils.TextUtils.ColorizeText(religionInfo.Name.ToString(), Utils.GameUtils.Religion.FindColor(ref religionInfo, ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo));
}

// The leader empire's name is looked up only when the local religion has a leader, meaning a
// non-negative index.
if ((failureFlags & ReligionFailureFlags.RequiredLeaderEmpireDead) != ReligionFailureFlags.None && localReligionInfo.LeaderEmpireIndex >= 0)
{
requiredLeaderEmpireNameInflecter = Utils.GameUtils.GetEmpireName(localReligionInfo.LeaderEmpireIndex, EmpireColor.Neutral, false, false);
}

tooltipTarget.Failures = FailureUtils.GenerateFailures(failureFlags)
.AppendParam(ReligionFailureFlags.TenetLockedByReligion, lockedByReligionInflecter)
.AppendParam(ReligionFailureFlags.NotEnoughPropatationSpread, turnsRemaining)
.AppendParam(ReligionFailureFlags.TierRequired, localReligionInfo.CurrentTierIndex)
.AppendParam(ReligionFailureFlags.RequiredLeaderEmpireDead, requiredLeaderEmpireNameInflecter)
.Translate();
}

/// <summary>
/// One mutable instance per card, written by Bind and Refresh and read by the tooltips through the
/// provider interfaces.
/// </summary>
[NonSerialized]
private TooltipTarget tooltipTarget = new TooltipTarget();
private class TooltipTarget : ITitleProvider, IDescriptionProvider, ITenetDefinitionProvider, IDebugInfoProvider, IFailuresProvider 
{
        public string Title
        {
          get;
          set;
        }

        public string Description
        {
          get;
          set;
        }

        public TenetDefinition TenetDefinition
        {
          get;
          set;
        }

        public string Failures
        {
          get;
          set;
        }

        public string DebugInfo
        {
          get;
          set;
        }
}
}
}
