/*
 * Drives a map pin for an army or squadron from one Args snapshot. It colours the pin from the
 * owning empire's data, shows the unit count, fills a health gauge and shows or hides a
 * combat-strength ornament. Refresh is the single entry point and calls four private steps in a
 * fixed sequence, each touching its own widgets. A cached gradient object is refilled on each
 * refresh rather than allocated. A static table maps each force type to the picto key used to
 * choose the ornament image.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using GameUtils = Cyrotor.Mercury.UI.Helpers.GameUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class MilitaryForcePin_Core : UIComponent
	{
		public enum MilitaryForceTypes
		{
			Army,
			Squadron
		}

		/// <summary>
		/// Per-refresh input. EmpireIndex must be a valid index into the snapshot's empire info
		/// array.
		/// </summary>
		public struct Args
		{
			public int EmpireIndex;

			public MilitaryForceTypes MilitaryForceType;

			public FixedPoint CombatStrength;

			public int NumberOfUnits;

			public float Health;

			public float HealthRegen;

			public bool IsDying;

			public ArmyFlags ArmyFlags;

			public bool IsStrengthOrnamentShown;
		}

		private static readonly StaticString[] PictoKeyPerMilitaryForceType;

		[SerializeField]
		private DynamicColorMixerComponent pinLineColorMixer;

		[SerializeField]
		private CustomBackgroundWidget innerShield;

		[SerializeField]
		private UIImage factionIcon;

		[SerializeField]
		private CustomBackgroundWidget strengthOrnament;

		[SerializeField]
		private DynamicColorMixerComponent[] strengthOrnamentColorMixers;

		[SerializeField]
		private UIAnimatorComponent strengthOrnamentAnimator;

		[SerializeField]
		private EllipticGauge healthGauge;

		[SerializeField]
		[Header("Optional")]
		private UIShowable deadShowable;

		[SerializeField]
		private UIShowable numberOfUnitsShowable;

		[SerializeField]
		private UILabel numberOfUnitsLabel;

		[NonSerialized]
		private UIGradient empireGradientCache = new UIGradient();

		static MilitaryForcePin_Core()
		{
			// Sized from the enum's value count and indexed by casting the enum to int, so each
			// force type needs its own entry here.
			PictoKeyPerMilitaryForceType = new StaticString[Enum.GetValues(typeof(MilitaryForceTypes)).Length];
			PictoKeyPerMilitaryForceType[(int)MilitaryForceTypes.Army] = new StaticString("Picto_Army");
			PictoKeyPerMilitaryForceType[(int)MilitaryForceTypes.Squadron] = new StaticString("Picto_Squadron");
		}

		/// <summary>
		/// Forwards subscriptions to the optional dead showable. When it is not assigned, adding or
		/// removing only logs a warning and the handler is never attached.
		/// </summary>
		public event Action<UIAbstractShowable, UIAbstractShowable.VisibilityState, UIAbstractShowable.VisibilityState> DeadShowableVisibilityChange
		{
			add
			{
				if ((UnityEngine.Object)deadShowable == (UnityEngine.Object)null)
				{
					Diagnostics.LogWarning("DeadShowable does not exist on this instance.");
				}
				else
				{
					((UIAbstractShowable)deadShowable).VisibilityChange += value;
				}
			}
			remove
			{
				if ((UnityEngine.Object)deadShowable == (UnityEngine.Object)null)
				{
					Diagnostics.LogWarning("DeadShowable does not exist on this instance.");
				}
				else
				{
					((UIAbstractShowable)deadShowable).VisibilityChange -= value;
				}
			}
		}

		public void Refresh(ref Args args, bool instant)
		{
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[args.EmpireIndex];
			RefreshEmpire(ref empireInfo, args.ArmyFlags);
			RefreshNumberOfUnits(args.NumberOfUnits, instant);
			RefreshHealth(args.Health, args.HealthRegen, args.IsDying);
			RefreshOrnaments(args.MilitaryForceType, args.CombatStrength, args.IsStrengthOrnamentShown, instant);
		}

		private void RefreshEmpire(ref EmpireInfo empireInfo, ArmyFlags armyFlags)
		{
			((UIAbstractImage)factionIcon).Texture = GameUtils.MilitaryForce.GetArmyIcon(empireInfo.EmpireIndex, armyFlags);
			GameUtils.FillGradient(empireInfo.PrimaryColor, empireInfo.SecondaryColor, empireGradientCache);
			// The fixed line angle is written after every fill, onto the same cached gradient
			// object the inner shield receives.
			empireGradientCache.LineAngle = 4.712389f;
			innerShield.BackgroundGradient = empireGradientCache;
			pinLineColorMixer.DynamicColor = empireInfo.PrimaryColor;
			// The mixer array may be absent or contain empty entries; both cases are skipped.
			int mixerCount = strengthOrnamentColorMixers?.Length ?? 0;
			for (int i = 0; i < mixerCount; i++)
			{
				DynamicColorMixerComponent dynamicColorMixerComponent = strengthOrnamentColorMixers[i];
				if ((UnityEngine.Object)dynamicColorMixerComponent != (UnityEngine.Object)null)
				{
					dynamicColorMixerComponent.DynamicColor = empireInfo.PrimaryColor;
				}
			}
		}

		private void RefreshNumberOfUnits(int numberOfUnits, bool instant)
		{
			// Hidden when the count is 0 or below, but the label text is still updated.
			numberOfUnitsShowable.UpdateVisibility(numberOfUnits >= 1, instant);
			numberOfUnitsLabel.Text = Utils.FormatUtils.FormatAmount(numberOfUnits, false);
		}

		private void RefreshHealth(float health, float healthRegen, bool isDying)
		{
			healthGauge.MainValue = health;
			// The next-value marker shows health after regen. For example, health 0.6 with regen
			// 0.1 gives 0.7.
			healthGauge.NextValue = health + healthRegen;
			healthGauge.MainBarColor = Utils.DataUtils.UIMappers.Health.FindColor(health);
			// The dead showable is optional and always animates, ignoring the instant flag.
			deadShowable?.UpdateVisibility(isDying, false);
		}

		private void RefreshOrnaments(MilitaryForceTypes militaryForceType, FixedPoint combatStrength, bool isShown, bool instant)
		{
			// The ornament image is chosen only while shown. When hiding, the last chosen image is
			// left in place while the animation runs backward.
			if (isShown)
			{
				StripesPower value = GameUtils.MilitaryForce.ComputeStripesPower(combatStrength);
				StaticString key = PictoKeyPerMilitaryForceType[(int)militaryForceType];
				strengthOrnament.Shape = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(value)?.GetImage(key) ?? UITexture.None;
			}
			if (instant)
			{
				// An instant refresh snaps the animator to its end ratio instead of playing: 1
				// when shown, 0 when hidden.
				strengthOrnamentAnimator.ResetAtRatio(isShown ? 1f : 0f, true);
				return;
			}
			// Otherwise the same animation plays forward to show and reversed to hide.
			strengthOrnamentAnimator.IsReversed = !isShown;
			strengthOrnamentAnimator.Play();
		}
	}
}
