/*
 * Declares the interfaces through which presentation code reaches view objects: a cursor that
 * sends, dismisses and resets a bombard preview request, providers of empire info, world position
 * and transform, attackable battle entities with hover feedback, a presentation controller with
 * started and shutdown flags and loading part counts, and a source of position and empire colors
 * for entity feedback.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.Presentation
{
	public interface ICursorWithBombardPreview
	{
		event System.Action<BombardPreviewInfo> RequestBombardPreviewChanged;

		ref BombardPreviewInfo BombardPreviewInfo
		{
			get;
		}

		void SendRequestBombardPreview(Cyrotor.Mercury.Simulation.SimulationEntityGUID attackerCollectionGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] attackerInvolvedUnitGUIDs, Cyrotor.Mercury.Interop.DamageActionType damageActionType, int centerTileIndex);

		void DismissRequestBombardPreview();

		void ResetBombardPreviewRequest();
	}

	public interface IEmpireInfoProvider
	{
		EmpireInfo EmpireInfo
		{
			get;
		}
	}

	public interface IPresentationBattleEntityAttackable
	{
		Cyrotor.Mercury.Interop.BattleGroupRoleType BattleGroupRole
		{
			get;
		}

		/// <summary>
		/// The entity id is a raw ulong here, unlike the SimulationEntityGUID values the bombard
		/// preview request takes.
		/// </summary>
		ulong SimulationEntityGuid
		{
			get;
		}

		int EmpireIndex
		{
			get;
		}

		Cyrotor.Mercury.WorldPosition WorldPosition
		{
			get;
		}

		PresentationEntityFeedback PresentationEntityFeedback
		{
			get;
		}

		bool IsAttackable();

		void DisplayHoveredFeedback(bool on);
	}

	public interface IPresentationController : Cyrotor.Framework.IAsynchronousBehaviour
	{
		bool HasBeenShutdown
		{
			get;
		}

		bool HasBeenStarted
		{
			get;
		}

		int LoadingPartCount();

		int PartLoaded();
	}

	public interface IPresentationEntityFeedbackProvider
	{
		UnityEngine.Transform Transform
		{
			get;
		}

		int RevisionIndex
		{
			get;
		}

		bool IsMoving();

		void GetPositionInformation(out UnityEngine.Vector3 pos, out UnityEngine.Vector3 direction, out UnityEngine.Vector3 hexagonCenter, out bool hasPawn);

		/// <summary>
		/// The colors are out parameters, so every implementation must assign all three on every
		/// return path, including one that returns false.
		/// </summary>
		bool GetEmpireColors(out UnityEngine.Color primary, out UnityEngine.Color secondary, out UnityEngine.Color tertiary);
	}

	public interface IWorldPosition
	{
		Cyrotor.Mercury.WorldPosition WorldPosition
		{
			get;
		}
	}

	public interface IWorldPositionable
	{
		UnityEngine.Transform Transform
		{
			get;
		}
	}
}
