/*
 * Describes one patronage level of a minor faction: which permissions it grants, whether the local
 * empire has reached it, and which other major empires have. Permission rows are created once in
 * PostLoad, one per flag, and released in PreUnload, and each Bind only toggles their visibility
 * against the level's permission mask. Empire portraits are grown on demand in RefreshPortraits
 * and hidden in Unbind. Bind needs a target that provides both the level and the per-major scores,
 * and reads the local empire index from the game snapshot.
 */
using System;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using static Cyrotor.Mercury.Data.Simulation.MinorPatronageGaugeLevel;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class MinorFactionRelationLevelTooltipBrick : TooltipBrick
    {
        /// <summary>
        /// Localization keys for the lock state and the other-empires summary; only the two Other…
        /// keys are localized with the count of other empires.
        /// </summary>
        private const string KeyLocked = "%PatronageLevelLocked";
        private const string KeyUnlocked = "%PatronageLevelUnlocked";
        private const string KeyOnlyYou = "%PatronageLevelReachedOnlyYou";
        private const string KeyOtherEmpiresAndYou = "%PatronageLevelReachedOtherEmpiresAndYou";
        private const string KeyOtherEmpiresWithoutYou = "%PatronageLevelReachedOtherEmpiresWithoutYou";
        private const string KeyNoEmpires = "%PatronageLevelReachedNoEmpires";

        [SerializeField]
        private UITransform permissionsTitle = null;

        [SerializeField]
        private Cyrotor.UI.UITransform permissionTable = null;

        [SerializeField]
        private DiplomaticAgreementsTooltipBrick_Item permissionSample = null;

        /// <summary>
        /// One entry per permission flag, filled by BindPermissions; the elements are structs, so
        /// they are changed in place through the array index.
        /// </summary>
        private PermissionPair[] allPermissionItems = null;

        // Level
        [SerializeField]
        private UILabel lockLabel = null;

        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel scoreLabel = null;

        // Other empires
        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel otherEmpiresLabel = null;

        [SerializeField]
        private Cyrotor.UI.UITransform otherEmpireTable = null;

        [SerializeField]
        private EmpirePortrait otherEmpireSample = null;

        /// <summary>
        /// Portraits read from otherEmpireTable; null until the first RefreshPortraits, and may
        /// hold more entries than the current bind uses.
        /// </summary>
        private EmpirePortrait[] allEmpirePortraits = null;

        public override void PostLoad()
        {
            base.PostLoad();

            BindPermissions();
        }

        public override void PreUnload()
        {
            UnbindPermissions();
            base.PreUnload();
        }

        public override void Unbind()
        {
            UnbindPortraits();
            base.Unbind();
        }

        protected override bool Bind(string message, object target, object context)
        {
            if (!base.Bind(message, target, context))
            {
                return false;
            }

            var levelProvider = target as IMinorPatronageLevelProvider;
            var scoreProvider = target as IMinorPatronageScoresProvider;
            if (levelProvider == null || scoreProvider == null)
            {
                return false;
            }

            RefreshPermissions(levelProvider.MinorPatronageGaugeLevel.Permission);

            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            FixedPoint patronageScore = scoreProvider.PatronageRelationWithMajors[localEmpireIndex].PatronageStock;
            FixedPoint pointRequired = levelProvider.MinorPatronageGaugeLevel.GaugePointToUnlock;
            // Reached when the local stock equals or exceeds the threshold, e.g. 120 against 100.
            // When reached, the score label is hidden; otherwise it shows the stock as a ratio of
            // the requirement.
            var reachedTarget = patronageScore >= pointRequired;
            if (reachedTarget)
            {
                lockLabel.Text = KeyUnlocked;
                lockLabel.Color = TextUtils.GetColorFromString(TextUtils.PositiveColorHexa);
                scoreLabel.UITransform.VisibleSelf = false;
            }
            else
            {
                lockLabel.Text = KeyLocked;
                lockLabel.Color = Cyrotor.Mercury.UI.Helpers.TextUtils.GetColorFromString(Cyrotor.Mercury.UI.Helpers.TextUtils.NegativeColorHexa);
                scoreLabel.UITransform.VisibleSelf = true;
                scoreLabel.Text = Utils.FormatUtils.FormatRatio(patronageScore, pointRequired, Rounding.Zero);
            }

            // Find all other major empires that have reached the target level
            RefreshPortraits(localEmpireIndex, pointRequired, scoreProvider, out int concurrentsCount);

            // Four outcomes: with zero other empires the text is "only you" or "no empires"
            // depending on the local result; otherwise the count is passed to the localized text.
            if (concurrentsCount <= 0)
            {
                var otherMessage = reachedTarget ? KeyOnlyYou : KeyNoEmpires;
                otherEmpiresLabel.Text = otherMessage;
            }
            else
            {
                var otherMessage = reachedTarget ? KeyOtherEmpiresAndYou : KeyOtherEmpiresWithoutYou;
                otherEmpiresLabel.Text = Utils.TextUtils.Localize(otherMessage, concurrentsCount, false);
            }

            return true;
        }

        private void BindPermissions()
        {
            // One less than the number of enum values, and row i gets flag 1 << i; e.g. an enum
            // with four values gives three rows for flags 1, 2 and 4.
            int permissionsCount = typeof(MinorGaugePermission).GetEnumValues().Length - 1;

            this.permissionTable.ReserveChildren(permissionsCount, this.permissionSample.transform, "Item");
            Array.Resize(ref this.allPermissionItems, permissionsCount);
            // Rows are then matched to permissions by their index in the order
            // GetComponentsInChildren returns them.
            var children = this.permissionTable.GetComponentsInChildren<DiplomaticAgreementsTooltipBrick_Item>();

            for (int i = 0; i < permissionsCount; i++)
            {
                var permission = (MinorGaugePermission)(1 << i);
                // Calling through the array element updates the stored struct, not a copy.
                this.allPermissionItems[i].Bind(children[i], permission);
            }
        }

        private void UnbindPermissions()
        {
            var count = this.allPermissionItems.Length;
            for (int i = 0; i < count; ++i)
            {
                this.allPermissionItems[i].Unbind();
            }
        }

        private void RefreshPermissions(MinorGaugePermission currentPermissions)
        {
            bool anyVisible = false;
            var count = this.allPermissionItems.Length;
            for (int i = 0; i < count; i++)
            {
                // Every row is refreshed because |= does not short-circuit. The title and table
                // show only if the mask shares a bit with at least one row.
                anyVisible |= this.allPermissionItems[i].Refresh(currentPermissions);
            }

            this.permissionsTitle.VisibleSelf = anyVisible;
            this.permissionTable.VisibleSelf = anyVisible;
        }

        private void UnbindPortraits(int startingIndex = 0)
        {
            // The loop advances startingIndex itself, hiding and unbinding every portrait from
            // there to the end. The default 0 clears them all, and a null array does nothing.
            for (int i = this.allEmpirePortraits?.Length ?? 0; startingIndex < i; ++startingIndex)
            {
                this.allEmpirePortraits[startingIndex].UITransform.VisibleSelf = false;
                this.allEmpirePortraits[startingIndex].Unbind();
            }
        }

        private void RefreshPortraits(int localEmpireIndex, FixedPoint targetScore, IMinorPatronageScoresProvider patronageScoresProvider, out int concurrentsCount)
        {
            int portraitItemsSize = this.allEmpirePortraits?.Length ?? 0;
            int scoreLength = patronageScoresProvider.PatronageRelationWithMajors.Length;
            // One portrait per major empire except the local one; e.g. 6 majors need 5 portraits.
            // The array is re-read only when it is too small, so it never shrinks.
            int requiredSize = scoreLength - 1;
            if (portraitItemsSize < requiredSize)
            {
                otherEmpireTable.ReserveChildren(requiredSize, otherEmpireSample.transform, "Item");
                this.allEmpirePortraits = otherEmpireTable.GetComponentsInChildren<EmpirePortrait>();
            }

            int firstUnusedPortrait = 0;
            // Walks the ranking from its last entry. It skips the local empire and stops at the
            // first other empire below the target, because the ranking is in score order and no
            // later entry can qualify.
            for (int i = scoreLength - 1; i >= 0; --i)
            {
                // We need to use the score order because locals can have the same amount of points.
                int empireIndex = patronageScoresProvider.RankedMajorEmpirePatrons[i];
                if (empireIndex == localEmpireIndex)
                {
                    continue;
                }

                if (patronageScoresProvider.PatronageRelationWithMajors[empireIndex].PatronageStock < targetScore)
                {
                    break;
                }

                // Portraits are filled from index 0, so the used slots stay contiguous and
                // firstUnusedPortrait equals their count.
                allEmpirePortraits[firstUnusedPortrait].Bind(empireIndex);
                allEmpirePortraits[firstUnusedPortrait].Refresh(false);
                allEmpirePortraits[firstUnusedPortrait].UITransform.VisibleSelf = true;
                firstUnusedPortrait++;
            }

            concurrentsCount = firstUnusedPortrait;

            // Hides portraits left over from an earlier bind that had more qualifying empires.
            UnbindPortraits(firstUnusedPortrait);
        }

        /// <summary>
        /// Pairs a permission flag with its row item. Bind takes the label and picto from the enum
        /// UI mapper, falling back to an error text and no texture.
        /// </summary>
        private struct PermissionPair
        {
            private MinorGaugePermission permission;
            private DiplomaticAgreementsTooltipBrick_Item item;
            public void Bind(DiplomaticAgreementsTooltipBrick_Item item, MinorGaugePermission permission)
            {
                this.item = item;
                this.permission = permission;
                var mapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(permission);
                this.item.Label.Text = mapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper for MinorGaugePermission: " + permission.ToString());
                this.item.Picto.Texture = mapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
                // The picto is shown only when a texture was found.
                this.item.Picto.UITransform.VisibleSelf = this.item.Picto.TextureRef.IsDefined;
            }

            public void Unbind()
            {
                this.item.UITransform.VisibleSelf = false;
                this.permission = 0;
                this.item = null;
            }

            public bool Refresh(MinorGaugePermission currentPermissions)
            {
                // The row is visible when its flag is set in the mask; e.g. flag 2 shows against
                // mask 3 and hides against mask 4.
                bool visible = (this.permission & currentPermissions) != 0;
                this.item.UITransform.VisibleSelf = visible;
                return visible;
            }
        }
    }
}
