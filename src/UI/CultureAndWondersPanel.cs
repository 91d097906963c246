/*
 * Drives a panel about artificial wonders: a status line about claiming the next wonder, and a
 * button that opens or closes the artificial wonders window. Refresh reads the current empire and
 * the wonders snapshot on each call. It then rewrites the title, tooltips, failure label, pip and
 * button state, and nothing is cached between calls. The debug button is optional and, in god
 * mode, posts an influence gain order.
 */
using System.Text;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.Text.Tags;
using Cyrotor.Graphics.UI.Mesh;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Steamworks;
using Cyrotor.UI;
using Cyrotor.UI.Event;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mesh;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Text;
using UnityEngine;
using UnityEngine.UI;
using Cyrotor.IO;


namespace Cyrotor.Mercury.UI
{
	using Presentation = Cyrotor.Mercury.Presentation.Presentation;
	using static Cyrotor.Mercury.UI.Utils;
    public class CultureAndWondersPanel : UIComponent
    {
        [SerializeField]
        private UIButton artificialWondersWindowButton;

        /// <summary>
        /// Marker shown when the local empire has the exotic ability flag for claiming wonders.
        /// </summary>
        [SerializeField]
        private UITransform artificialWondersWindowButtonPip;

        [SerializeField]
        private UITooltip artificialWondersWindowButtonTooltip;

        [SerializeField]
        private UILabel nextWonderTitle;

        /// <summary>
        /// Secondary line, revealed only when influence storage is short and another wonder is
        /// already being built.
        /// </summary>
        [SerializeField]
        private UILabel nextWonderFailures;

        [SerializeField]
        private UITooltip nextWonderTooltip;

        /// <summary>
        /// Optional; Load and Unload check it for null before touching it.
        /// </summary>
        [SerializeField]
        private UIButton debugNextWonderButton;


        /// <summary>
        /// The two parts write separate widgets, so their order does not matter.
        /// </summary>
        public void Refresh()
        {
            ref EmpireInfo empireInfo = ref GameUtils.GetCurrentEmpireInfo();
            RefreshNextWonder(ref empireInfo);
            RefreshArtificialWondersButton();
        }

        protected override void Load()
        {
            artificialWondersWindowButton.LoadIfNecessary();
            debugNextWonderButton?.LoadIfNecessary();
            base.Load();

            artificialWondersWindowButton.LeftClick += ArtificialWondersWindowButton_LeftClick;
            if (debugNextWonderButton != null)
            {
                debugNextWonderButton.LeftClick += DebugNextWonderButton_LeftClick;
            }
        }

        protected override void Unload()
        {
            artificialWondersWindowButton.LeftClick -= ArtificialWondersWindowButton_LeftClick;
            if (debugNextWonderButton != null)
            {
                debugNextWonderButton.LeftClick -= DebugNextWonderButton_LeftClick;
            }

            base.Unload();
        }

        /// <summary>
        /// Picks one message by priority from the claim-any failure flags: short influence storage
        /// first, then another wonder under construction (similar or different), then already
        /// claimed, otherwise the generic failure text. Example: short storage plus another wonder
        /// building shows the influence title and reveals the failure label, while another wonder
        /// alone only changes the title.
        /// </summary>
        private void RefreshNextWonder(ref EmpireInfo empireInfo)
        {
            bool nextWonderFailuresUIActive = false;

            ArtificialWondersSnapshot artificialWondersSnapshot = Snapshots.ArtificialWondersSnapshot;
            ArtificialWonderFailureFlags artificialWonderFailureFlags = artificialWondersSnapshot.PresentationData.ClaimAnyWonderFailures;
            bool otherWonderInConstruction = (artificialWonderFailureFlags & (ArtificialWonderFailureFlags.Failed_AlreadyBuildingSimilar | ArtificialWonderFailureFlags.Failed_AlreadyBuildingAnother)) != ArtificialWonderFailureFlags.None;

            if ((artificialWonderFailureFlags & ArtificialWonderFailureFlags.Failed_NotEnoughInfluenceStorage) != ArtificialWonderFailureFlags.None)
            {
                // The title receives the current influence stock and the empire's wonder cultural
                // threshold as parameters.
                nextWonderTitle.Text = TextUtils.StartLocalize("%SocietyPopupNextWonderTitle").AddParam(FormatUtils.FormatAmount(empireInfo.InfluenceStock)).AddParam(FormatUtils.FormatAmount(empireInfo.WonderCulturalThreshold, true, Rounding.DecimalOnly)).Translate();
                nextWonderTooltip.Message = "%SocietyPopupNextWonderDescription";

                if (otherWonderInConstruction)
                {
                    nextWonderFailures.Text = "%SocietyPopupNextWonder_OtherArtificialWonderInConstructionTitle";
                    nextWonderFailuresUIActive = true;
                }
            }
            else if (otherWonderInConstruction)
            {
                nextWonderTitle.Text = "%SocietyPopupNextWonder_OtherArtificialWonderInConstructionTitle";
                nextWonderTooltip.Message = "%SocietyPopupNextWonder_OtherArtificialWonderInConstructionDescription";
            }
            else if ((artificialWonderFailureFlags & Cyrotor.Mercury.Simulation.ArtificialWonderFailureFlags.Failed_AlreadyClaimed) != 0)
            {
                nextWonderTitle.Text = "%SocietyPopupNextWonder_AlreadyClaimedTitle";
                nextWonderTooltip.Message = "%SocietyPopupNextWonder_AlreadyClaimedDescription";
            }
            else
            {
                // Also reached when no flag is set; then the text comes from GenerateFailures with
                // empty flags and the tooltip is cleared.
                nextWonderTitle.Text = FailureUtils.GenerateFailures(artificialWonderFailureFlags).Translate();
                nextWonderTooltip.Message = string.Empty;
            }



            nextWonderFailures.UITransform.VisibleSelf = nextWonderFailuresUIActive;
        }

        /// <summary>
        /// The button stays clickable when no failure flag is set or god mode is on. Its tooltip is
        /// built in the shared StringBuilder, cleared first, and gets a blank line plus the
        /// translated failures only when the button is not interactive.
        /// </summary>
        private void RefreshArtificialWondersButton()
        {
            RefreshCanClaimWonderPip();

            UIFailureFlags failureFlags = 0L;
            FillUnclaimedWondersButtonFailureFlags(ref failureFlags);

            artificialWondersWindowButton.UITransform.InteractiveSelf = failureFlags == UIFailureFlags.None || GodMode.Enabled;
            GameUtils.StringBuilder.Clear();
            GameUtils.StringBuilder.AppendInNewLine(TextUtils.Localize("%SocietyPopupArtificialWondersWindowButtonDescription"), "\n");

            if (!artificialWondersWindowButton.UITransform.InteractiveSelf)
            {
                GameUtils.StringBuilder.AppendLine();
                GameUtils.StringBuilder.AppendInNewLine(FailureUtils.GenerateFailures(failureFlags).Translate(), "\n");
            }

            artificialWondersWindowButtonTooltip.Message = GameUtils.StringBuilder.ToString();
        }

        private void RefreshCanClaimWonderPip()
        {
            // Reads the local empire's entry from the game snapshot rather than the entry returned
            // by GetCurrentEmpireInfo.
            bool visible = (Snapshots.GameSnapshot.PresentationData.EmpireInfo[Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex].ExoticAbilityFlags & EmpireExoticAbilityFlags.CanClaimWonders) != 0;

            artificialWondersWindowButtonPip.VisibleSelf = visible;
        }

        /// <summary>
        /// Adds AllArtificialWondersClaimed unless some wonder lacks the already-claimed flag,
        /// stopping at the first such wonder. A null or empty wonder array counts as all claimed,
        /// which disables the button outside god mode.
        /// </summary>
        private void FillUnclaimedWondersButtonFailureFlags(ref UIFailureFlags failureFlags)
        {
            bool hasClaimableWonder = false;
            int artificialWondersCount = Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo?.Length ?? 0;
            for (int index_artificialWonder = 0; index_artificialWonder < artificialWondersCount; index_artificialWonder++)
            {
                ref ArtificialWonderInfo artificialWonderInfo = ref Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[index_artificialWonder];

                if ((artificialWonderInfo.FailureFlags & global::Cyrotor.Mercury.Simulation.ArtificialWonderFailureFlags.Failed_AlreadyClaimed) == 0)
                {
                    hasClaimableWonder = true;
                    break;
                }
            }

            if (!hasClaimableWonder)
            {
                failureFlags |= UIFailureFlags.AllArtificialWondersClaimed;
            }


        }

        private void ArtificialWondersWindowButton_LeftClick(IUIButton button)
        {
            // Backs out of the cultural affinity society cursor first, so that cursor mode ends
            // whenever the window is toggled.
            if (Presentation.PresentationCursorController.CurrentCursor is CulturalAffinityAbilitySocietyCursor)
            {
                Presentation.PresentationCursorController.CurrentCursor.Back();
            }

            ArtificialWondersWindow window = WindowsUtils.GetWindow<ArtificialWondersWindow>();
            // Toggles: a shown window is hidden and a hidden one is shown.
            WindowsUtils.UpdateWindowVisibility(window, !window.Shown);
        }

        private void DebugNextWonderButton_LeftClick(IUIButton button)
        {
            if (GodMode.Enabled)
            {
                ref EmpireInfo empireInfo = ref GameUtils.GetCurrentEmpireInfo();
                // The casts truncate toward zero. Example: stock 300.7 and threshold 1000 pass
                // 100, -300 and 700 to GetCheatAmount.
                int influenceStock = (int)empireInfo.InfluenceStock;
                int wonderThreshold = (int)empireInfo.WonderCulturalThreshold;

                SandboxManager.PostOrder(new OrderGainInfluence()
                {
                    Gain = CheatUtils.GetCheatAmount(wonderThreshold / 10, -influenceStock, wonderThreshold - influenceStock),
                });
            }
        }
    }
}
