/*
 * Picks a skin color and two hair colors for an empire's pawns, taken either from the empire's
 * avatar or from one of the factions tied to its eras. DoStart sizes a per-major-empire avatar
 * cache. It also resolves each faction's color references into its SkinColors and HairColors
 * arrays and registers the singleton; GetPawnColors relies on both. GetPawnColors rolls one random
 * number to choose between the avatar, an earlier era's faction and the current era's faction. It
 * then picks a random matching skin and hair pair from that faction. DoShutdown drops the cache,
 * database and generator.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain.Avatar;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Cyrotor.Framework.Extensions.DatatableElementReferenceExtension;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationPawnColorController : PresentationController
    {
        /// <summary>
        /// Hair colors used instead of the avatar's own hair colors when the avatar is chosen in
        /// era 0.
        /// </summary>
        [SerializeField]
        public Color HairFirstColorEra0;

        [SerializeField]
        public Color HairSecondColorEra0;

        /// <summary>
        /// One slot per major empire, filled lazily by GetPawnColors with the avatar controller's
        /// depiction.
        /// </summary>
        private AvatarDepiction[] avatarDepictions;
        private IDatabase<FactionDefinition> factionDefinitionDatabase;

        /// <summary>
        /// Starts the PawnColorController
        /// </summary>
        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();

            // Sized to the major-empire count, which also decides which indices GetPawnColors
            // treats as major.
            this.avatarDepictions = new AvatarDepiction[Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires];
            factionDefinitionDatabase = Databases.GetDatabase<FactionDefinition>();
            this.random = new System.Random();

            FactionDefinition[] factionDefinitions = factionDefinitionDatabase.GetValues();
            for (int i = 0, c = factionDefinitions.Length; i < c; i++)
            {
                FactionDefinition factionDefinition = factionDefinitions[i];
                // References are resolved into the arrays in place through ref; a faction without
                // references keeps whatever arrays it already has.
                if (factionDefinition.SkinColorReferences != null)
                {
                    factionDefinition.SkinColorReferences.GetDatatableElements<FactionPawnColor>(ref factionDefinition.SkinColors);
                }
                if (factionDefinition.HairColorReferences != null)
                {
                    factionDefinition.HairColorReferences.GetDatatableElements<FactionPawnDoubleColor>(ref factionDefinition.HairColors);
                }
            }

            // Ensure singleton has been assigned.
            Presentation.PresentationPawnColorController = this;

            this.OnPresentationControllerStarted();
            yield break;
        }

        /// <summary>
        /// Shutdown the PawnColorController
        /// </summary>
        public override IEnumerator DoShutdown()
        {
            this.avatarDepictions = null;
            this.factionDefinitionDatabase = null;
            this.random = null;

            Presentation.PresentationPawnColorController = null;
            this.OnPresentationControllerShutdown();

            yield break;
        }


        #region Public API

        public void GetPawnColors(int empireIndex, out Color skinColor, out Color hairFirstColor, out Color hairSecondColor)
        {
            // White is the result whenever a lookup below fails or returns early.
            skinColor = Color.white;
            hairFirstColor = Color.white;
            hairSecondColor = Color.white;

            // An index of -1 or past the major empires skips the random roll and uses the empire's
            // current faction.
            bool useAvatarProfile = (empireIndex == -1) || (empireIndex >= this.avatarDepictions.Length);

            ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
            bool isEra0 = empireInfo.EraIndex == 0;

            StaticString factionDefinitionName;
            if (useAvatarProfile)
            {
                factionDefinitionName = empireInfo.CurrentFactionDefinitionName;
            }
            else
            {
                // One roll in [0, 1) decides the source. With EraIndex 4, era0Chance is 0.125. A
                // roll of 0.6 keeps index 3, the current era's faction, and 0.1 forces the avatar.
                // A roll of 0.3 gives (int)(0.3 / 0.125) - 1 = 1. With EraIndex 1, every roll
                // below 0.5 forces the avatar.
                double result = random.NextDouble();
                float era0Chance = 0.5f / empireInfo.EraIndex;

                int index = empireInfo.EraIndex - 1;
                bool forceAvatar = false;
                // Era 0 always uses the avatar, ahead of the division-based branches.
                if (isEra0)
                {
                    forceAvatar = true;
                }
                else if (result >= 0.5)
                {
                    index = empireInfo.EraIndex - 1;
                }
                else if (result < era0Chance)
                {
                    forceAvatar = true;
                }
                else
                {
                    index = (int)(result / era0Chance) - 1;
                }

                if (forceAvatar)
                {
                    // The depiction is fetched once per empire and cached; when none is returned,
                    // the code falls through to the faction-based colors.
                    if (this.avatarDepictions[empireIndex] == null)
                    {
                        this.avatarDepictions[empireIndex] = Presentation.PresentationAvatarController.GetOrCreateAvatarDepiction(empireIndex);
                    }
                    if (this.avatarDepictions[empireIndex] != null)
                    {
                        skinColor = this.avatarDepictions[empireIndex].AlbedoSkinColor;
                        hairFirstColor = isEra0 ? HairFirstColorEra0 : this.avatarDepictions[empireIndex].HairMainColor;
                        hairSecondColor = isEra0 ? HairSecondColorEra0 : this.avatarDepictions[empireIndex].HairSecondaryColor;
                        return;
                    }
                }

                factionDefinitionName = empireInfo.FactionDefinitionNames[index];
            }

            if (StaticString.IsNullOrEmpty(factionDefinitionName))
            {
                return;
            }
            FactionDefinition factionDefinition = null;
            if (!this.factionDefinitionDatabase.TryGetValue(factionDefinitionName, out factionDefinition))
            {
                Diagnostics.LogError("Unknown FactionName: " + factionDefinitionName.ToString());
                return;
            }

            FactionPawnColor[] skinColors = factionDefinition.SkinColors;
            FactionPawnDoubleColor[] hairColors = factionDefinition.HairColors;
            // Skin and hair arrays are parallel: one index picks from both, so their lengths must
            // match.
            if ((skinColors == null) || (hairColors == null) || (skinColors.Length != hairColors.Length))
            {
                Diagnostics.LogError(string.Format("FactionDefinition '{0} mismatch between SkinColors & HairColors", factionDefinition.Name));
                return;
            }

            if (skinColors.Length == 0)
            {
                return;
            }

            // The upper bound is exclusive, so the index always names a valid pair; with three
            // pairs it is 0, 1 or 2.
            int colorPairIndex = random.Next(0, skinColors.Length);
            skinColor = skinColors[colorPairIndex].Color;
            hairFirstColor = hairColors[colorPairIndex].FirstColor;
            hairSecondColor = hairColors[colorPairIndex].SecondColor;
        }

        #endregion Public API


        #region Internals

        /// <summary>
        /// Shared by the era roll and the pair pick; DoStart replaces it and DoShutdown clears it.
        /// </summary>
        private System.Random random = new System.Random();
        #endregion Internals
    }
}
