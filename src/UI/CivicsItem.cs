/*
 * Shows one civic as a button on the civics screen. Bind looks up the civic's definition and UI
 * mapper by name, and Refresh then copies one empire's status, failure flags and active choice out
 * of a CivicInfo. From those it updates, in order, the icon, style tags, tooltip, title, position,
 * availability FX and stamp tags. Load and Unload wire the tooltip and the button click, and
 * Unbind resets the per-civic state. A click either posts a sandbox unlock order or raises Click.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CivicsItem : UIComponent
	{
		/// <summary>
		/// Indexed by (int)CivicStatuses and sized to the enum's value count; statuses 2 and 4 both
		/// map to the "enacted" style tag.
		/// </summary>
		private static readonly StaticString[] AdditionalTagPerStatus;

		[SerializeField]
		private UIImage icon;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UITooltip activateFailuresBlipTooltip;

		[SerializeField]
		private UIButtonDisk button;

		[SerializeField]
		private UIDragArea editionDragArea;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private StyleAdditionalTagListeners additionalTagListeners;

		[Header("FX")]
		[SerializeField]
		private UIFxRenderer civicsAvailableFX;

		[SerializeField]
		[DatatableElementReference(typeof(UIFxDefinition))]
		private DatatableElementReference standardAvailabilityFxDefinition;

		[SerializeField]
		[DatatableElementReference(typeof(UIFxDefinition))]
		private DatatableElementReference osmosisAvailabilityFxDefinition;

		private CivicDefinition civicsDefinition;

		private CivicStatuses civicsStatus;

		private CivicActionFailureFlag actionFailure;

		private CivicsUIMapper civicsUIMapper;

		/// <summary>
		/// Passed by ref to FXUtils.StartOrStopFX, which reads and updates it on each call.
		/// </summary>
		private bool isCivicsAvailableFXPlaying;

		private StaticString civicsDefinitionName = StaticString.Empty;

		/// <summary>
		/// -1 means no active choice; when the status is Enacted it indexes CivicInfo.Choices for
		/// the title and icon.
		/// </summary>
		private int choiceIndex = -1;

		private TooltipTarget tooltipTarget = new TooltipTarget();

		public event Action<CivicsItem> Click;

		public StaticString CivicDefinitionName => civicsDefinitionName;

		public CivicStatuses CivicsStatus => civicsStatus;

		static CivicsItem()
		{
			AdditionalTagPerStatus = new StaticString[Enum.GetValues(typeof(CivicStatuses)).Length];
			AdditionalTagPerStatus[0] = "unknown";
			AdditionalTagPerStatus[1] = "available";
			AdditionalTagPerStatus[2] = "enacted";
			AdditionalTagPerStatus[3] = "locked";
			AdditionalTagPerStatus[4] = "enacted";
		}

		/// <summary>
		/// Must run before Refresh, because RefreshIcon dereferences civicsDefinition and
		/// RefreshPosition reads civicsUIMapper.
		/// </summary>
		public void Bind(ref CivicInfo civicsInfo, int empireIndex)
		{
			civicsDefinitionName = civicsInfo.CivicDefinitionName;
			civicsDefinition = Utils.GameUtils.Society.GetCivicsDefinition(civicsDefinitionName);
			civicsUIMapper = Utils.DataUtils.GetUIMapper<CivicsUIMapper>(civicsInfo.CivicDefinitionName);
		}

		/// <summary>
		/// Returns the fields to the values they start with, so a pooled item can be bound to
		/// another civic.
		/// </summary>
		public void Unbind()
		{
			tooltip.Unbind();
			civicsDefinitionName = StaticString.Empty;
			civicsDefinition = null;
			civicsStatus = CivicStatuses.Unknown;
			actionFailure = CivicActionFailureFlag.None;
			choiceIndex = -1;
			civicsUIMapper = null;
		}

		public void Refresh(ref CivicInfo civicsInfo, int empireIndex)
		{
			ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			civicsStatus = civicsInfo.CivicStatusPerMajorEmpire[empireIndex];
			actionFailure = civicsInfo.ActivateCivicFailureFlags;
			choiceIndex = civicsInfo.ActiveChoiceIndexPerMajorEmpire[empireIndex];
			RefreshIcon(civicsInfo.Choices);
			RefreshStatus(ref currentEmpireInfo);
			RefreshTooltip();
			// An item whose status is the zero value (Unknown) cannot be interacted with unless
			// god mode is on.
			UITransform.InteractiveSelf = (civicsStatus != 0 || GodMode.Enabled);
			title.UITransform.VisibleSelf = civicsStatus != CivicStatuses.Unknown || GodMode.Enabled;
			if (title.UITransform.VisibleSelf)
			{
				// Outside god mode an enacted civic shows the title of its chosen option;
				// otherwise the civic's own name is shown.
				if (civicsStatus == CivicStatuses.Enacted && !GodMode.Enabled)
				{
					title.Text = Utils.DataUtils.GetTitle(civicsInfo.Choices[choiceIndex].ChoiceName);
				}
				else
				{
					title.Text = Utils.DataUtils.GetTitle(civicsDefinitionName);
				}
			}
			// Runs after title visibility is set because an unplaced item forces the title visible
			// again, and a deprecated item hides the whole item.
			RefreshPosition();
			CivicsScreen window = WindowsUtils.GetWindow<CivicsScreen>();
			// FX plays only for an available civic the empire can afford while a CivicsScreen
			// exists and is shown; a missing window counts as not shown.
			bool startFx = civicsStatus == CivicStatuses.Available && currentEmpireInfo.CanAffordEnactCivic && (window?.Shown ?? false);
			StartOrStopCivicsAvailableFx(startFx);
			RefreshStampTags();
		}

		public void StartOrStopCivicsAvailableFx(bool startFx)
		{
			// The FX definition is swapped before start or stop, so an already playing effect may
			// switch between the osmosis and standard variants.
			if (IsFromOsmosis())
			{
				civicsAvailableFX.SetUIFxDefinitionReference(ref osmosisAvailabilityFxDefinition);
			}
			else
			{
				civicsAvailableFX.SetUIFxDefinitionReference(ref standardAvailabilityFxDefinition);
			}
			FXUtils.StartOrStopFX(civicsAvailableFX, startFx, ref isCivicsAvailableFXPlaying);
		}

		protected override void Load()
		{
			// Tooltip and button are loaded before base.Load; the tooltip is bound once to the
			// shared tooltipTarget, whose fields RefreshTooltip later rewrites.
			tooltip.LoadIfNecessary();
			button.LoadIfNecessary();
			base.Load();
			tooltip.Bind(tooltipTarget);
			button.LeftClick += Button_LeftClick;
			additionalTagListeners.Reload();
		}

		protected override void Unload()
		{
			button.LeftClick -= Button_LeftClick;
			additionalTagListeners.Unload();
			tooltip.Unbind();
			base.Unload();
		}

		private void RefreshIcon(CivicChoiceInfo[] choicesInfo)
		{
			// Example: a negative axis delta such as -1 gives LeftIcon, and 0 or +1 gives
			// RightIcon. With no axis mapper the code falls through to the scope picto.
			if (civicsStatus == CivicStatuses.Enacted)
			{
				ref CivicChoiceInfo choiceInfo = ref choicesInfo[choiceIndex];
				IdeologicalAxisUIMapper axisUIMapper = Utils.DataUtils.GetUIMapper<IdeologicalAxisUIMapper>(choiceInfo.ModifiedIdeologicalAxis);
				if (axisUIMapper != null)
				{
					if (choiceInfo.ModifiedIdeologicalAxisDelta < 0)
					{
						icon.Texture = axisUIMapper.LeftIcon;
					}
					else
					{
						icon.Texture = axisUIMapper.RightIcon;
					}
					return;
				}
			}
			icon.Texture = (civicsDefinition.IsInternational ? Utils.DataUtils.UIMappers.CivicsScopeInternational.GetImage(Helpers.DataUtils.ImageSize.Picto) : Utils.DataUtils.UIMappers.CivicsScopeLocal.GetImage(Helpers.DataUtils.ImageSize.Picto));
		}

		private void RefreshStatus(ref EmpireInfo empireInfo)
		{
			// "Invalid" means the civic is available but at least one activation failure flag is
			// set.
			bool isInvalid = civicsStatus == CivicStatuses.Available && actionFailure != CivicActionFailureFlag.None;
			// Tags are cleared and added with apply false, then applied together in one ApplyTags
			// call.
			additionalTagListeners.ClearTags(apply: false, instant: false);
			StaticString style = AdditionalTagPerStatus[(int)civicsStatus];
			if (!StaticString.IsNullOrEmpty(style))
			{
				additionalTagListeners.AddTag(style, apply: false, instant: false);
			}
			if (isInvalid)
			{
				additionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Invalid, apply: false, instant: false);
			}
			additionalTagListeners.ApplyTags(instant: false);
			activateFailuresBlipTooltip.UITransform.VisibleSelf = isInvalid;
			if (isInvalid)
			{
				// The insufficient-influence failure text gets the empire's formatted enact cost
				// as its parameter.
				activateFailuresBlipTooltip.Message = FailureUtils.GenerateFailures(actionFailure).AppendParam(CivicActionFailureFlag.InsufficientInfluence, Utils.FormatUtils.FormatCultureCost(empireInfo.EnactCivicInfluenceCost)).Translate();
			}
		}

		private void RefreshTooltip()
		{
			// Falls back to error text naming the status when the enum has no UI mapper.
			tooltipTarget.Description = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(civicsStatus)?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper '{civicsStatus}'");
			tooltipTarget.DebugInfo = civicsDefinitionName.ToString();
			tooltip.OnContentChanged();
		}

		private void RefreshPosition()
		{
			// A mapper at (0,0), or no mapper at all, counts as unplaced. Unplaced items stack at
			// X 0 using the static offset on CivicsScreen, which grows on every call; this class
			// never resets it. Example: offset 0 with spacing 50 gives items at Y 0, 50, 100.
			if (civicsUIMapper != null && civicsUIMapper.Deprecated)
			{
				UITransform.VisibleSelf = false;
			}
			else if (civicsUIMapper == null || (civicsUIMapper.X == 0 && civicsUIMapper.Y == 0))
			{
				UITransform.X = 0f;
				UITransform.Y = CivicsScreen.UnplacedCivicsItemOffsetY;
				CivicsScreen.UnplacedCivicsItemOffsetY += CivicsScreen.UnplacedCivicsItemVerticalSpacing;
				title.UITransform.VisibleSelf = true;
			}
			else
			{
				// Stored coordinates are clamped to the parent's bounds.
				UITransform.X = Mathf.Clamp(civicsUIMapper.X, 0f, UITransform.Parent.Width);
				UITransform.Y = Mathf.Clamp(civicsUIMapper.Y, 0f, UITransform.Parent.Height);
			}
		}

		private void RefreshStampTags()
		{
			// Unknown and any other status add only the optional ButtonAvailable tag.
			if (Stamp.IsLoaded)
			{
				Stamp.ClearTags();
				if (UITransform.InteractiveSelf)
				{
					Stamp.AddTag(TutorialTags.ButtonAvailableTag);
				}
				switch (civicsStatus)
				{
				case CivicStatuses.Available:
					Stamp.AddTag(HelpLayerTags.CivicsItemAvailableTag);
					break;
				case CivicStatuses.Enacted:
					Stamp.AddTag(HelpLayerTags.CivicsItemEnactedTag);
					break;
				case CivicStatuses.Locked:
					Stamp.AddTag(HelpLayerTags.CivicsItemLockedTag);
					break;
				}
			}
		}

		private bool IsFromOsmosis()
		{
			// Scans the local empire's settlements and skips invalid GUIDs and settlements with no
			// osmosis event. It returns true at the first AdoptSocialPolicy event whose item is
			// this civic.
			int sortedSettlementGUIDsLength = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedSettlementGUIDsLength;
			for (int i = 0; i < sortedSettlementGUIDsLength; i++)
			{
				Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedSettlementGUIDs[i];
				if (!simulationEntityGUID.IsValid)
				{
					continue;
				}
				int infoIndexFromEntityId_PresentationData = Cyrotor.Mercury.Interop.Snapshots.CulturalOsmosisSnapshot.PresentationData.IndexOfCulturalOsmosisEventInfo((ulong)simulationEntityGUID);
				if (infoIndexFromEntityId_PresentationData < 0)
				{
					continue;
				}
				ref CulturalOsmosisEventInfo osmosisEventInfo = ref Cyrotor.Mercury.Interop.Snapshots.CulturalOsmosisSnapshot.PresentationData.CulturalOsmosisEventInfo.Data[infoIndexFromEntityId_PresentationData];
				if (osmosisEventInfo.EventType != CulturalOsmosisEventInfo.Type.AdoptSocialPolicy || !(osmosisEventInfo.ItemName == civicsDefinitionName))
				{
					continue;
				}
				return true;
			}
			return false;
		}

		private void Button_LeftClick(IUIButton button)
		{
			// Only god mode can target an unknown civic, because Refresh makes such items
			// non-interactive otherwise; the unlock is ordered for the local empire.
			if (civicsStatus == CivicStatuses.Unknown && GodMode.Enabled)
			{
				SandboxManager.PostOrder(new EditorOrderUnlockCivic
				{
					EmpireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex,
					CivicName = civicsDefinitionName
				});
			}
			else
			{
				this.Click?.Invoke(this);
			}
		}

		/// <summary>
		/// Writes the dragged position back into the mapper, rounded (X 123.6 becomes 124), then
		/// re-runs RefreshPosition, which clamps it. A drop at (0,0) makes the item count as
		/// unplaced.
		/// </summary>
		private void EditionDragArea_DragComplete(IUIDragArea dragArea, Vector2 position)
		{
			if (civicsUIMapper == null)
			{
				Diagnostics.LogError("Cannot edit the position of Civics '{0}' because it doesn't have any CivicsUIMapper.", civicsDefinitionName);
				return;
			}
			civicsUIMapper.X = Mathf.RoundToInt(UITransform.X);
			civicsUIMapper.Y = Mathf.RoundToInt(UITransform.Y);
			RefreshPosition();
		}

		/// <summary>
		/// A mutable holder that lets one tooltip binding reflect changing text; RefreshTooltip
		/// updates its fields and then calls OnContentChanged.
		/// </summary>
		private class TooltipTarget : IDescriptionProvider, IDebugInfoProvider
		{
			public string Description = string.Empty;

			public string DebugInfo = string.Empty;

			string IDescriptionProvider.Description => Description;

			string IDebugInfoProvider.DebugInfo => DebugInfo;
		}
	}
}
