/*
 * Presents one other empire in the diplomatic banner as a clickable portrait. Bind records the
 * empire index and colors the background from the game snapshot. Refresh must come after it, since
 * it reads that index, and redraws the icon, state frame, vassalage tooltip, interactivity,
 * effects, main tooltip, style tags and tutorial stamp tag from a relation summary. Unbind stops
 * the effects, clears the notification when a blip is assigned and sets the index to -1. Load and
 * Unload attach and detach the button's click handler, which reports the interaction to the
 * tutorial controller and changes to the diplomatic cursor for this empire.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Wwise.Audio;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.UI.UIFx;

namespace Cyrotor.Mercury.UI
{
    public class DiplomaticPortrait : UIComponent
    {
        #region Const

        /// <summary>
        /// Style tags that RefreshStyleTags adds according to the feedbacked state.
        /// </summary>
        private static readonly StaticString UnknownTag = new StaticString("Unknown");
        private static readonly StaticString PeaceTag = new StaticString("Peace");
        private static readonly StaticString AllianceTag = new StaticString("Alliance");
        private static readonly StaticString WarTag = new StaticString("War");

        #endregion

        #region State

        public int EmpireIndex { get; private set; }

        /// <summary>
        /// The last feedbacked state and liege index, taken from the relation summary in Refresh.
        /// </summary>
        public DiplomaticStateType StateType { get; private set; }

        public int LiegeIndex { get; private set; }

        public UITooltip Tooltip
        {
            get { return this.tooltip; }
        }

        #endregion

        #region Fields

        #region Serialized

        [SerializeField]
        private UIAbstractImage background;

        [SerializeField]
        private UIAbstractImage frame;

        [SerializeField]
        private UIImage picto;

        [SerializeField]
        private StyleAdditionalTagListeners styleTagsListeners;

        [SerializeField]
        private UITooltip tooltip;

        [Header("VFX - SFX")]
        [SerializeField]
        private UIFxRenderer empireEliminatedFx;

        /// <summary>
        /// Whether the eliminated effect is running; FXUtils reads and updates it by reference, and
        /// RefreshFx uses it so the audio event is posted only when the effect starts.
        /// </summary>
        private bool isPlayingEmpireEliminatedFx;

        [SerializeField]
        private AudioEventHandleReference empireEliminatedAudioReference;

        [SerializeField]
        private UIFxRenderer nearEndWarFx;

        /// <summary>
        /// The same running flag, kept for the near-end-war effect.
        /// </summary>
        private bool isPlayingNearEndWarFx;

        [Header("Vassalage")]
        [SerializeField]
        private UITransform vassalageGroup;

        [SerializeField]
        private UIAbstractImage liegeColor;

        [SerializeField]
        private UIImage vassalsPicto;

        [SerializeField]
        private MercuryTooltip vassalageTooltip;

        [SerializeField]
        private DiplomaticNotificationBlip notificationBlip;

        [SerializeField]
        private UIButton button;

        #endregion

        #endregion

        #region Public API

        public void Bind(
            int empireIndex)
        {
            this.EmpireIndex = empireIndex;
            // The snapshot's EmpireInfo array is indexed directly, so a negative index such as the
            // unbound -1 cannot be passed here.
            ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
            this.background.Color = empireInfo.PrimaryColor;
        }

        public void Unbind()
        {
            ClearFx();
            if (this.notificationBlip != null)
            {
                ClearNotification();
            }
            // -1 marks the portrait as unbound; RefreshFx would index the snapshot with it, so
            // Refresh needs a new Bind first.
            this.EmpireIndex = -1;
        }

        public void Refresh(ref DiplomaticRelationSummaryInfo relationSummary)
        {
            StateType = relationSummary.FeedbackedStateType;
            LiegeIndex = relationSummary.OtherEmpireLiegeIndex;

            this.picto.Texture = Utils.GameUtils.GetEmpireIcon(
                this.EmpireIndex);

            UIMapper stateImageMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(relationSummary.FeedbackedStateType);
            UITexture stateImageTexture = stateImageMapper?.GetImage(DataUtils.ImageSize.DiplomaticPortraitFrame) ?? UITexture.None;
            this.frame.Texture = stateImageTexture;
            // Unlike the battle portrait, the frame transform stays visible; only the image
            // component is turned off when the state has no frame texture.
            this.frame.enabled = stateImageTexture != UITexture.None;
            this.frame.UITransform.VisibleSelf = true;

            // Vassalage
            bool hasVassals = relationSummary.OtherEmpireVassalsCount > 0;
            bool hasLiege = relationSummary.OtherEmpireLiegeIndex >= 0;

            // Vassalage is revealed only when the owner knows this empire, even if the summary
            // lists vassals or a liege.
            var canDisplayVassalage = relationSummary.IsKnownByOwner() && (hasVassals || hasLiege);
            if (canDisplayVassalage)
            {
                this.vassalsPicto.UITransform.VisibleSelf = hasVassals;
                this.liegeColor.UITransform.VisibleSelf = hasLiege;

                // We use the liege faction color
                this.liegeColor.Color = hasLiege ? Utils.GameUtils.GetEmpireColor(relationSummary.OtherEmpireLiegeIndex, EmpireColor.Frame) : UnityEngine.Color.clear;

                // The shared StringBuilder is cleared first because RefreshTooltip fills it as
                // well.
                Utils.GameUtils.StringBuilder.Clear();
                if (hasVassals)
                {
                    int vassalCount = relationSummary.OtherEmpireVassalsCount;
                    // With vassals, the text is a localized header carrying the count, followed by
                    // one bulleted line per vassal read from OtherEmpireVassalsIndices; for
                    // example, 2 vassals give the header and two name lines. A liege is not
                    // mentioned in this branch.
                    Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.StartLocalize(Utils.TextUtils.DiplomaticBannerPortraitItemLiegeTooltipKey)
                        .AddParam(vassalCount.ToString(), (float)vassalCount, true)
                        .Translate());
                    for (int i = 0; i < vassalCount; i++)
                    {
                        Utils.GameUtils.StringBuilder.AppendLine();
                        Utils.GameUtils.StringBuilder.Append($"[bulletpoint]{Utils.GameUtils.GetEmpireName(relationSummary.OtherEmpireVassalsIndices[i], EmpireName.Ex)}");
                    }
                }
                else
                {
                    // Without vassals, the empire must have a liege, and its name fills the single
                    // parameter.
                    Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.StartLocalize(Utils.TextUtils.DiplomaticBannerPortraitItemVassalTooltipKey)
                        .AddParam(Utils.GameUtils.GetEmpireName(relationSummary.OtherEmpireLiegeIndex, EmpireName.Ex))
                        .Translate());
                }
                this.vassalageTooltip.Message = Utils.GameUtils.StringBuilder.ToString();
            }

            // While the group is hidden, the vassalage tooltip keeps its message from an earlier
            // refresh.
            this.vassalageGroup.VisibleSelf = canDisplayVassalage;

            // The portrait accepts input only when the relation is known and no empire involved is
            // eliminated; ResetStampTag uses the same test.
            this.UITransform.InteractiveSelf = relationSummary.IsKnownByOwner() && (!relationSummary.AnyEliminated());

            RefreshFx(ref relationSummary);
            RefreshTooltip(ref relationSummary);
            RefreshStyleTags(ref relationSummary);
            ResetStampTag(ref relationSummary);
        }

        public void RefreshNotification(DiplomaticNotificationType notificationType)
        {
            this.notificationBlip.Refresh(notificationType);
        }

        public void ClearNotification()
        {
            this.notificationBlip.Refresh(DiplomaticNotificationType.None);
        }

        #endregion

        #region Framework UI

        protected override void Load()
        {
            // The button is loaded before base.Load and before the click handler is attached;
            // Unload removes the handler before base.Unload.
            this.button?.LoadIfNecessary();

            base.Load();

            if (this.button != null)
            {
                this.button.LeftClick += this.Button_LeftClick;
            }

            this.styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagsListeners.Unload();
            if (this.button != null)
            {
                this.button.LeftClick -= this.Button_LeftClick;
            }
            base.Unload();
        }
        #endregion

        #region Private

        #region Visuals

        private void RefreshFx(ref DiplomaticRelationSummaryInfo relationSummary)
        {
            ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.EmpireIndex];
            // The eliminated effect needs the owner to know the empire and the snapshot to report
            // it dead; the near-end-war effect is suppressed while the eliminated effect applies.
            bool playEmpireEliminatedFx = relationSummary.IsKnownByOwner() && !empireInfo.IsAlive;
            bool playNearEndWarFx = !playEmpireEliminatedFx && relationSummary.IsNearEndWar();

            if (this.empireEliminatedFx != null)
            {

                // Checked before StartOrStopFX updates the flag, so the sound plays only on the
                // transition into the eliminated state and not on every refresh.
                if (playEmpireEliminatedFx && !this.isPlayingEmpireEliminatedFx)
                {
                    UIServiceAccessManager.AudioService.Post2DEvent(this.empireEliminatedAudioReference.Value);
                }
                FXUtils.StartOrStopFX(this.empireEliminatedFx, playEmpireEliminatedFx, ref this.isPlayingEmpireEliminatedFx);
            }

            // We avoid playing the red lightnings at the same time than the empire defeated fx
            if (this.nearEndWarFx != null)
            {
                FXUtils.StartOrStopFX(this.nearEndWarFx, playNearEndWarFx, ref this.isPlayingNearEndWarFx);
            }
        }


        private void ClearFx()
        {
            if (this.empireEliminatedFx != null)
            {
                // Stops both effects and resets their running flags, so the next refresh can start
                // them and post the audio again.
                FXUtils.StopFX(this.empireEliminatedFx, ref this.isPlayingEmpireEliminatedFx);
            }

            if (this.nearEndWarFx != null)
            {
                FXUtils.StopFX(this.nearEndWarFx, ref this.isPlayingNearEndWarFx);
            }
        }

        #endregion

        private void RefreshTooltip(ref DiplomaticRelationSummaryInfo info)
        {
            // Elimination takes precedence over the unknown case; either case sets a fixed message
            // string.
            if (info.OtherIsEliminated)
            {
                this.tooltip.Message = "%DiplomaticBannerPortraitItemTooltipEliminated";
            }
            else if (!info.IsKnownByOwner())
            {
                this.tooltip.Message = "%DiplomaticBannerPortraitItemTooltipUnknown";
            }
            else
            {
                Utils.GameUtils.StringBuilder.Clear();
                // Uses CurrentState here, while the frame and style tags use FeedbackedStateType;
                // a missing mapper produces error text in place of the description.
                UIMapper stateMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(info.CurrentState);
                Utils.GameUtils.StringBuilder.AppendLine(stateMapper != null ? Utils.TextUtils.Localize(stateMapper.Description) : Utils.TextUtils.ErrorText($"Missing UIMapper '{info.CurrentState.ToString()}'"));
                Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.Localize(Utils.TextUtils.DiplomaticBannerPortraitItemTooltipKey));
                this.tooltip.Message = Utils.GameUtils.StringBuilder.ToString();
            }
        }

        private void RefreshStyleTags(ref DiplomaticRelationSummaryInfo relationSummary)
        {
            // Tags are cleared and ApplyTags runs afterwards in every case, so a refresh that adds
            // no tag removes the previous one.
            this.styleTagsListeners.ClearTags();

            switch (relationSummary.FeedbackedStateType)
            {
                case DiplomaticStateType.Unknown:
                case DiplomaticStateType.Friendship:
                    // Unknown and Friendship get the Unknown tag only when the owner does not know
                    // the empire; otherwise they get no tag.
                    if (!relationSummary.IsKnownByOwner())
                    {
                        this.styleTagsListeners.AddTag(UnknownTag);
                    }
                    break;
                case DiplomaticStateType.Peace:
                case DiplomaticStateType.Nap:
                case DiplomaticStateType.Ceasefire:
                    this.styleTagsListeners.AddTag(PeaceTag);
                    break;
                case DiplomaticStateType.Alliance:
                    this.styleTagsListeners.AddTag(AllianceTag);
                    break;
                case DiplomaticStateType.War:
                    this.styleTagsListeners.AddTag(WarTag);
                    break;
                // The count marker and Dependency add no tag; any value not listed is logged as an
                // error.
                case DiplomaticStateType.DiplomaticStatesCount:
                    break;
                case DiplomaticStateType.Dependency:
                    break;
                default:
                    Cyrotor.Diagnostics.LogError($"DiplomaticStateType '{relationSummary.FeedbackedStateType}' is unknown");
                    break;
            }

            this.styleTagsListeners.ApplyTags();
        }
        private void Button_LeftClick(IUIButton source)
        {
            // The stamp is passed by reference to the tutorial controller before the cursor
            // changes to the diplomatic cursor for this portrait's empire.
            Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
            Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(this.EmpireIndex);
        }

        private void ResetStampTag(ref DiplomaticRelationSummaryInfo relationSummary)
        {
            // We need to disable it when relation is not known or one of the posessed posessed by this.EmpireIndex has been eliminated
            if (this.Stamp.IsLoaded)
            {
                // Tags are rebuilt on each refresh, so the enabled tag is dropped as soon as the
                // condition fails.
                this.Stamp.ClearTags();
                if (relationSummary.IsKnownByOwner() && !relationSummary.AnyEliminated())
                {
                    this.Stamp.AddTag(TutorialTags.EnabledTag);
                }
            }
        }

        #endregion
    }
}
