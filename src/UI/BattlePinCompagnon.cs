/*
 * Draws the companion panel of a battle pin: both contenders' icons tinted in their empire colour,
 * the battle state icon and title, and a strength gauge. Bind caches the two leader empire indices
 * and sets the icons and colours. Refresh takes the same BattlePinCompagnonInfo, logs an error and
 * stops if its leader indices differ from the cached ones, and otherwise updates the state and the
 * gauge. RefreshPinState does not depend on binding; it only switches animator pairs according to
 * pin config flags.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.Graphics.Colors;
    using Cyrotor.Mercury.Data.UI;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.UI;
    using Cyrotor.UI.Animations;
    using Cyrotor.UI.Animations.Scene;
    using Cyrotor.UI.Renderers;
    using System;
    using UnityEngine;

    public class BattlePinCompagnon : UIComponent
    {
        [SerializeField]
        private BlurBackgroundWidget blurBackgroundWidget = null;

        [SerializeField]
        private UIAbstractImage leftContenderFactionIcon = null;

        [SerializeField]
        private UIAbstractImage rightContenderFactionIcon = null;

        [SerializeField]
        private UIAbstractImage stateIcon = null;

        [SerializeField]
        private UILabel stateLabel = null;

        /// <summary>
        /// Selects which empire colour variant tints both faction icons.
        /// </summary>
        [SerializeField]
        private EmpireColor empireColor = EmpireColor.Contender;

        [SerializeField]
        private BattleScreen_StrengthGauge strengthGauge = null;

        #region Animations
        [SerializeField, Header("Animations")]
        private UIAnimatorComponent stateLabelShowAnimator = null;

        [SerializeField]
        private UIAnimatorComponent stateLabelHideAnimator = null;

        [SerializeField]
        private UIAnimatorComponent strengthExpandGaugeAnimator = null;

        [SerializeField]
        private UIAnimatorComponent strengthReduceGaugeAnimator = null;
        #endregion

        /// <summary>
        /// Leader indices from the last Bind, or -1 when unbound; Refresh compares against them and
        /// the gauge uses them instead of the info's values.
        /// </summary>
        int leftLeaderEmpireIndex = -1;
        int rightLeaderEmpireIndex = -1;

        public void Bind(ref BattlePinCompagnonInfo battlePinCompagnonInfo)
        {
            leftLeaderEmpireIndex = battlePinCompagnonInfo.LeftLeaderEmpireIndex;
            rightLeaderEmpireIndex = battlePinCompagnonInfo.RightLeaderEmpireIndex;

            leftContenderFactionIcon.Texture = GameUtils.GetEmpireIcon(battlePinCompagnonInfo.LeftLeaderEmpireIndex, battlePinCompagnonInfo.LeftLeaderArmyFlags);
            rightContenderFactionIcon.Texture = GameUtils.GetEmpireIcon(battlePinCompagnonInfo.RightLeaderEmpireIndex, battlePinCompagnonInfo.RightLeaderArmyFlags);

            leftContenderFactionIcon.Color = GameUtils.GetEmpireColor(battlePinCompagnonInfo.LeftLeaderEmpireIndex, empireColor);
            rightContenderFactionIcon.Color = GameUtils.GetEmpireColor(battlePinCompagnonInfo.RightLeaderEmpireIndex, empireColor);
        }

        /// <summary>
        /// Icons go back to no texture and a white tint, so a reused companion keeps nothing from
        /// the previous battle.
        /// </summary>
        public void Unbind()
        {
            leftLeaderEmpireIndex = -1;
            rightLeaderEmpireIndex = -1;

            leftContenderFactionIcon.Texture = UITexture.None;
            rightContenderFactionIcon.Texture = UITexture.None;

            leftContenderFactionIcon.Color = Color.white;
            rightContenderFactionIcon.Color = Color.white;
        }

        public void Refresh(ref BattlePinCompagnonInfo battlePinCompagnonInfo)
        {
            if (leftLeaderEmpireIndex != battlePinCompagnonInfo.LeftLeaderEmpireIndex ||
                rightLeaderEmpireIndex != battlePinCompagnonInfo.RightLeaderEmpireIndex)
            {
                Diagnostics.LogError("Trying to refresh a BattlePinCompagnon without properly binding it first !");
                return;
            }

            // A null mapper gives no texture, and the image component is disabled whenever no
            // texture is defined.
            stateIcon.Texture = battlePinCompagnonInfo.StateUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
            stateIcon.enabled = stateIcon.TextureRef.IsDefined;
            stateLabel.Text = battlePinCompagnonInfo.StateUIMapper?.Title ?? TextUtils.ErrorText("Missing UIMapper");

            this.RefreshGauge(ref battlePinCompagnonInfo);
        }

        /// <summary>
        /// Each flag picks one animator from a pair, reduce or expand for the gauge and show or
        /// hide for the state label; the instant flag is passed on unchanged.
        /// </summary>
        public void RefreshPinState(BattlePinsConfig.Flags configFlags, bool instant = false)
        {
            bool animateReduce = BattlePinsConfig.ContainsFlags(configFlags, BattlePinsConfig.Flags.AnimateStrengthGaugeReduce);
            AnimationUtils.PlayAnimatorIfNecessary(this.strengthReduceGaugeAnimator, this.strengthExpandGaugeAnimator, animateReduce, instant);

            bool animateCompagnon = BattlePinsConfig.ContainsFlags(configFlags, BattlePinsConfig.Flags.AnimateCompagnonLabelShow);
            AnimationUtils.PlayAnimatorIfNecessary(this.stateLabelShowAnimator, this.stateLabelHideAnimator, animateCompagnon, instant);
        }

        private void RefreshGauge(ref BattlePinCompagnonInfo battlePinCompagnonInfo)
        {
            strengthGauge.Refresh(leftLeaderEmpireIndex, battlePinCompagnonInfo.LeftGroupCombatStrength, 
                                  rightLeaderEmpireIndex, battlePinCompagnonInfo.RightGroupCombatStrength);

            // Bottom corner radii are recomputed only when the blur background has a positive
            // bottom-left or bottom-right radius; with both at zero or below, the gauge refresh
            // alone is used.
            if (blurBackgroundWidget.BottomLeftCornerRadius <= 0f &&
                blurBackgroundWidget.BottomRightCornerRadius <= 0f)
            {
                return;
            }

            strengthGauge.RefreshBottomCornerRadius(battlePinCompagnonInfo.LeftGroupCombatStrength, battlePinCompagnonInfo.RightGroupCombatStrength, 
                                                    blurBackgroundWidget.BottomLeftCornerRadius, blurBackgroundWidget.BottomRightCornerRadius);
        }
    }

    /// <summary>
    /// Data passed by ref between BattlePin and its companion; BattlePin keeps one copy, filling
    /// the leader fields at bind time and the strengths and state on each refresh.
    /// </summary>
    public struct BattlePinCompagnonInfo
    {
        /// <summary>
        /// Unbound value: both indices are -1 so IsValid is false, both flags are Invalid and there
        /// is no state mapper.
        /// </summary>
        public static readonly BattlePinCompagnonInfo Invalid = new BattlePinCompagnonInfo()
        {
            LeftLeaderEmpireIndex = -1,
            RightLeaderEmpireIndex = -1,
            LeftLeaderArmyFlags = ArmyFlags.Invalid,
            RightLeaderArmyFlags = ArmyFlags.Invalid,
            LeftGroupCombatStrength = FixedPoint.NegativeOne,
            RightGroupCombatStrength = FixedPoint.PositiveOne,
            StateUIMapper = null,
        };

        public int LeftLeaderEmpireIndex;
        public int RightLeaderEmpireIndex;
        public ArmyFlags LeftLeaderArmyFlags;
        public ArmyFlags RightLeaderArmyFlags;
        public FixedPoint LeftGroupCombatStrength;
        public FixedPoint RightGroupCombatStrength;
        public UIMapper StateUIMapper;
        /// <summary>
        /// Valid once both leader indices are zero or greater.
        /// </summary>
        public bool IsValid => LeftLeaderEmpireIndex >= 0 && RightLeaderEmpireIndex >= 0;
    }
}
