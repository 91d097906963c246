/*
 * Paints a settlement shield in an empire's colours and icon, using either a custom or a round
 * pair of background widgets. Load picks the pair and must run before Refresh, which reads outer
 * and inner; Unload drops them.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class SettlementShield : UIComponent
	{
		[Header("Custom Shape")]
		[SerializeField]
		[FormerlySerializedAs("outer")]
		private CustomBackgroundWidget customOuter;

		[SerializeField]
		[FormerlySerializedAs("inner")]
		private CustomBackgroundWidget customInner;

		[Header("Round Shape")]
		[SerializeField]
		private RoundBackgroundWidget roundOuter;

		[SerializeField]
		private RoundBackgroundWidget roundInner;

		private IBackgroundWidget outer;

		private IBackgroundWidget inner;

		[SerializeField]
		private UIImage picto;

		[System.NonSerialized]
		private UIGradient innerBackgroundGradient = new UIGradient();

		public void Refresh(int empireIndex)
		{
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			outer.BorderColor = empireInfo.PrimaryColor;
			// Refilled on each call into the one cached gradient, whose line angle was set in
			// Load.
			GameUtils.FillGradient(empireInfo.TertiaryColor, empireInfo.SecondaryColor, innerBackgroundGradient);
			inner.BackgroundGradient = innerBackgroundGradient;
			((UIAbstractImage)picto).Texture = GameUtils.GetEmpireIcon(empireIndex, (ArmyFlags)0, isForEmblem: false);
		}

		protected override void Load()
		{
			base.Load();
			FindWidgets();
			// Copies the line angle set on the inner widget into the cached gradient, so each
			// refresh keeps that angle.
			innerBackgroundGradient.LineAngle = inner.BackgroundGradient.LineAngle;
		}

		protected override void Unload()
		{
			outer = null;
			inner = null;
			base.Unload();
		}

		private void FindWidgets()
		{
			// For outer and for inner separately, an assigned custom widget takes priority over
			// the round one.
			outer = customOuter ?? ((IBackgroundWidget)roundOuter);
			inner = customInner ?? ((IBackgroundWidget)roundInner);
		}
	}
}
