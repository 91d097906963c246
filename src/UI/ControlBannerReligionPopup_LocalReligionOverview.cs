/*
 * Shows the local empire's religion in the popup: its picto and name, the leading empire, the
 * holy-site count, the follower count, and a rename button with a tooltip listing failures.
 * Refresh reads the current empire's religion index. A negative index means no religion, which
 * hides the details and shows a no-religion title and, when present, the secularism text. Most
 * optional references are checked for null before use. PostLoad and PreUnload bind and unbind the
 * rename component and the button tooltip, while Load and Unload attach and detach the button's
 * click handler.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class ControlBannerReligionPopup_LocalReligionOverview : UIComponent
    {
        [UnityEngine.SerializeField]
        EmpireColor empireColor = EmpireColor.Secondary;

        [SerializeField]
        UILabel religionTitle;

        [SerializeField]
        UITransform religionPictoGroup;

        [SerializeField]
        UIImage religionPicto;

        [SerializeField]
        UITransform detailsGroup;

        [SerializeField]
        UILabel holySitesTitle;

        [SerializeField]
        UILabel holySitesCount;

        [SerializeField]
        UITransform leaderGroup;

        [SerializeField]
        UILabel leaderTitle;

        [SerializeField]
        UIImage leaderPicto;

        [Header("Optional")]
        [SerializeField]
        UITransform secularismDescription;

        [SerializeField]
        UITransform followersGroup;

        [SerializeField]
        UILabel followersLabel;

        [SerializeField]
        UILabel followersCountLabel;

        [SerializeField]
        UIButton renameButton;

        [SerializeField]
        UITooltip renameButtonTooltip;

        [SerializeField]
        RenameEntityComponent renameEntityComponent;

        /// <summary>
        /// One tooltip target is kept for the component's lifetime: PostLoad binds the tooltip to
        /// it once, and RefreshRename only updates its Failures.
        /// </summary>
        readonly TitleAndDescription renameButtonTooltipTarget = new TitleAndDescription();

        public RenameEntityComponent RenameEntityComponent => this.renameEntityComponent;

        /// <summary>
        /// Pairs with PreUnload, which undoes both bindings in reverse order.
        /// </summary>
        public void PostLoad()
        {
            if (this.renameEntityComponent != null)
            {
                this.renameEntityComponent.PostLoad(RenameEntityComponent.ReligionNameValidation);
            }

            if (renameButtonTooltip != null)
            {
                this.renameButtonTooltipTarget.Description = "%ControlBannerReligionPopupRenameButtonDescription";
                this.renameButtonTooltip.Bind(TooltipUtils.TitleAndDescription, this.renameButtonTooltipTarget);
            }
        }
        public void PreUnload()
        {
            if (this.renameButtonTooltip != null)
            {
                this.renameButtonTooltip.Unbind(true);
                this.renameButtonTooltipTarget.Clear();
            }

            this.renameEntityComponent?.PreUnload();
        }

        public void Refresh()
        {
            int currentEmpireReligion = GameUtils.GetCurrentEmpireInfo().ReligionIndex;
            // A negative religion index means the empire has no religion yet.
            bool isInitialized = currentEmpireReligion >= 0;

            religionPictoGroup.VisibleSelf = isInitialized;
            detailsGroup.VisibleSelf = isInitialized;

            if (this.followersGroup != null)
            {
                followersGroup.VisibleSelf = isInitialized;
            }

            if(this.secularismDescription != null)
            {
                secularismDescription.VisibleSelf = !isInitialized;
            }
            if (isInitialized)
            {
                ref var religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[currentEmpireReligion];

                this.RefreshReligionTitle(ref religionInfo);
                RefreshLeader(ref religionInfo);
                RefreshHolySitesCount(ref religionInfo);

                RefreshFollowers();
            }
            else
            {
                // Only the title changes here; the hidden groups keep their previous contents.
                religionTitle.Text = "%ControlBannerReligionPopupNoReligionStateTitle";
            }

            // This runs in both states, so the button is hidden and the text field closed when the
            // empire has no religion.
            if (this.renameButton != null)
            {
                this.RefreshRename();
            }
        }

        protected override void Load()
        {
            // The button is loaded before base.Load and the click handler is attached afterwards;
            // Unload detaches it before base.Unload.
            this.renameButton?.LoadIfNecessary();
            base.Load();

            if (this.renameButton != null)
            {
                this.renameButton.LeftClick += RenameButton_LeftClick;
            }
        }

        protected override void Unload()
        {
            if (this.renameButton != null)
            {
                this.renameButton.LeftClick -= RenameButton_LeftClick;
            }

            base.Unload();
        }

        /// <summary>
        /// Sets the picto, colour and name, then binds the rename component to the religion's
        /// simulation entity together with the button and the title label.
        /// </summary>
        private void RefreshReligionTitle(ref ReligionInfo localReligionInfo)
        {
            this.religionPicto.Texture = GameUtils.Religion.FindPicto(ref localReligionInfo);
            this.religionPicto.Color = GameUtils.Religion.FindColor(ref localReligionInfo, ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo, this.empireColor);

            string localizedReligionName = localReligionInfo.Name.ToString();
            this.religionTitle.Text = localizedReligionName;

            // Do not rebind rename entity if it's already in edition
            if (this.renameEntityComponent != null && !this.renameEntityComponent.IsBoundTo(localReligionInfo.SimulationEntityGUID))
            {
                this.renameEntityComponent.Bind(localReligionInfo.SimulationEntityGUID, this.renameButton, this.religionTitle);
            }
        }

        private void RefreshHolySitesCount(ref ReligionInfo localReligionInfo)
        {
            int empireIndex = GameUtils.GetCurrentEmpireInfo().EmpireIndex;
            // Falls back to 0 when the empire index is negative or the per-empire array is missing
            // or too short.
            FixedPoint count = (empireIndex >= 0
                                && localReligionInfo.HolySiteCountPerMajorEmpireIndex != null
                                && localReligionInfo.HolySiteCountPerMajorEmpireIndex.Length > empireIndex) ? localReligionInfo.HolySiteCountPerMajorEmpireIndex[empireIndex] : 0;

            // The title's localization takes the same count as a parameter, and the count label
            // shows it formatted.
            holySitesTitle.Text = TextUtils.StartLocalize("%ControlBannerReligionPopupLocalHolySiteCountTitle", 1)
                                           .AddParam("%HolySite", (float)count)
                                           .Translate(null);
            holySitesCount.Text = count.Format();
        }

        private void RefreshLeader(ref ReligionInfo localReligionInfo)
        {
            int currentEmpireIndex = GameUtils.GetCurrentEmpireInfo().EmpireIndex;
            int leaderEmpireIndex = localReligionInfo.LeaderEmpireIndex;

            // A negative leader index means no empire leads this religion, so the whole leader
            // block is hidden.
            leaderGroup.VisibleSelf = leaderEmpireIndex >= 0;
            if (leaderEmpireIndex >= 0)
            {
                // Chooses the "you" text when the local empire is the leader, otherwise the text
                // naming the other leading empire.
                leaderTitle.Text = TextUtils.Localize(leaderEmpireIndex == currentEmpireIndex ? "%ControlBannerReligionPopupLeaderYouTitle" : "%ControlBannerReligionPopupLeaderThemTitle", GameUtils.GetEmpireName(leaderEmpireIndex, empireColor, false, false));
                leaderPicto.Texture = GameUtils.GetEmpireIcon(leaderEmpireIndex);
                leaderPicto.Color = GameUtils.GetEmpireColor(leaderEmpireIndex, empireColor);
                leaderPicto.UITransform.VisibleSelf = true;
            }
        }

        private void RefreshFollowers()
        {
            // Both labels are optional; if either one is missing, the followers are not shown.
            if (this.followersCountLabel == null || this.followersLabel == null)
            {
                return;
            }

            FixedPoint followersCount = Snapshots.ReligionSnapshot.PresentationData.Local.FollowersCountInLocalEmpire;
            this.followersLabel.Text = TextUtils.StartLocalize("%ControlBannerReligionPopupFollowersTitle", 1).AddParam("%ControlBannerReligionFollowersLabel", (float)followersCount).Translate(null);
            this.followersCountLabel.Text = followersCount.Format();
        }

        /// <summary>
        /// Hides the rename button and closes the text field when there is no religion. Otherwise
        /// the button is clickable only when the rename failure flags equal Success, and the
        /// translated failures are written to the tooltip target.
        /// </summary>
        private void RefreshRename()
        {
            bool initialized = GameUtils.GetCurrentEmpireInfo().ReligionIndex >= 0;
            this.renameButton.UITransform.VisibleSelf = initialized;

            if(!initialized)
            {
                this.renameEntityComponent.UpdateTextFieldVisibilityAndFocus(false);
            }
            else
            {
                FailureFlags failureFlags = Snapshots.ReligionUISnapshot.PresentationData.RenameReligionFailureFlags;
                this.renameButton.UITransform.InteractiveSelf = failureFlags == FailureFlags.Success;
                this.renameButtonTooltipTarget.Failures = failureFlags.GenerateFailures().Translate();
            }
        }

        /// <summary>
        /// Opens the rename text field and gives it focus.
        /// </summary>
        private void RenameButton_LeftClick(IUIButton source)
        {
            this.renameEntityComponent?.UpdateTextFieldVisibilityAndFocus(true);
        }
    }
}
