/*
 * Hashes a fixed set of animator parameter, state tag and state names into Unity integer ids once,
 * stores each id in a public static field, and keeps a map from each hash back to its name. The
 * static constructor creates that map. SetupAnimationVariableIDs fills every field by passing each
 * name through StringToHash, which also records the name, and then calls
 * PresentationPawn.InitializeAnimationIDPairs. Until setup has run, every int field is 0 and
 * RLUDSDefenseStartStates is null, so readers need SetupAnimationVariableIDs to have been called
 * first. The IsLoaded flag turns later calls into no-ops.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury {
	public static class AnimationVariableNames
	{
		static AnimationVariableNames()
		{
			// The map is created here rather than in setup so that StringToHash can add to it on
			// its first call. Nothing in this class clears it, so entries persist across repeated
			// setups.
			AnimationVariableNames.ParametersNameByHash = new Dictionary<int, string>();
			// TPoseName is the only name kept as a string. It is never hashed, so it does not
			// appear in ParametersNameByHash.
			AnimationVariableNames.TPoseName = "T_Pose";
		}

		/// <summary>
		/// Returns the same id that Animator uses for a parameter, state or tag with this exact
		/// string, and remembers the string so the id can be turned back into text.
		/// </summary>
		static int StringToHash(string name)
		{
			int hash = Animator.StringToHash(name);
			// Checking before adding keeps Add from throwing when a name is hashed again, as in a
			// second full setup after IsLoaded was reset. It also covers two different names
			// sharing one hash; in that case the first name added stays in the map.
			if (!AnimationVariableNames.ParametersNameByHash.ContainsKey(hash))
			{
				AnimationVariableNames.ParametersNameByHash.Add(hash, name);
			}
			return hash;
		}

		public static void SetupAnimationVariableIDs()
		{
			// Makes repeat calls cheap. The flag is set only at the very end, so a setup that
			// failed partway is redone in full on the next call.
			if (AnimationVariableNames.IsLoaded)
			{
				return;
			}
			// Parameter names come first. Prefixes such as Bool_, Trigger_ and Pawn_ are part of
			// the hashed string, and only the int is stored, so nothing here checks the
			// parameter's kind.
			AnimationVariableNames.Moving = AnimationVariableNames.StringToHash("Bool_Moving");
			AnimationVariableNames.Turning = AnimationVariableNames.StringToHash("Bool_Turning");
			AnimationVariableNames.MoveX = AnimationVariableNames.StringToHash("Pawn_MovingType_X");
			AnimationVariableNames.MoveY = AnimationVariableNames.StringToHash("Pawn_MovingType_Y");
			AnimationVariableNames.Banking = AnimationVariableNames.StringToHash("Pawn_MovingBanking");
			AnimationVariableNames.Turn = AnimationVariableNames.StringToHash("Pawn_Turn");
			AnimationVariableNames.StopTurning = AnimationVariableNames.StringToHash("Bool_StopTurning");
			// The field names differ from the strings: VariationIdle hashes "Pawn_VariationType"
			// and VariationMovement hashes "Pawn_VariationType2". Search by the string when
			// matching these ids to the animator.
			AnimationVariableNames.VariationIdle = AnimationVariableNames.StringToHash("Pawn_VariationType");
			AnimationVariableNames.VariationMovement = AnimationVariableNames.StringToHash("Pawn_VariationType2");
			AnimationVariableNames.Clash = AnimationVariableNames.StringToHash("Bool_Clash");
			AnimationVariableNames.Prepared = AnimationVariableNames.StringToHash("Bool_Prepared");
			AnimationVariableNames.Safe = AnimationVariableNames.StringToHash("Bool_Safe");
			AnimationVariableNames.CounterRLUDS = AnimationVariableNames.StringToHash("Bool_CounterRLUDS");
			AnimationVariableNames.RestartAttack = AnimationVariableNames.StringToHash("Trigger_RestartAttack");
			AnimationVariableNames.Choice = AnimationVariableNames.StringToHash("Choice");
			AnimationVariableNames.ChoiceProtect = AnimationVariableNames.StringToHash("Choice_Protect");
			AnimationVariableNames.DefenseChoice = AnimationVariableNames.StringToHash("Defense_Choice");
			AnimationVariableNames.AttackRLUDS = AnimationVariableNames.StringToHash("Bool_AttackRLUDS");
			AnimationVariableNames.DefenseRLUDS = AnimationVariableNames.StringToHash("Trigger_Defense");
			AnimationVariableNames.Fighting = AnimationVariableNames.StringToHash("Bool_Fighting");
			AnimationVariableNames.Hit = AnimationVariableNames.StringToHash("Trigger_Hit");
			AnimationVariableNames.SimpleAttack = AnimationVariableNames.StringToHash("Bool_SimpleAttack");
			AnimationVariableNames.SimpleAttackAlt = AnimationVariableNames.StringToHash("Bool_SimpleAttackAlt");
			AnimationVariableNames.PreparedAttack = AnimationVariableNames.StringToHash("Bool_PreparedAttack");
			AnimationVariableNames.PreparedAttackLoop = AnimationVariableNames.StringToHash("Bool_PreparedAttackLoop");
			AnimationVariableNames.FastPrepared = AnimationVariableNames.StringToHash("Bool_FastPrepared");
			AnimationVariableNames.TriggerAttack = AnimationVariableNames.StringToHash("Trigger_Attack");
			AnimationVariableNames.Death = AnimationVariableNames.StringToHash("Trigger_Death");
			AnimationVariableNames.DeathAny = AnimationVariableNames.StringToHash("Trigger_Death_Any");
			AnimationVariableNames.DeathBlast = AnimationVariableNames.StringToHash("Trigger_DeathBlast");
			AnimationVariableNames.Resurrection = AnimationVariableNames.StringToHash("Trigger_Resurrection");
			AnimationVariableNames.IdleAlt = AnimationVariableNames.StringToHash("Trigger_Idle_Alt");
			AnimationVariableNames.Interrupt = AnimationVariableNames.StringToHash("Trigger_Interrupt");
			AnimationVariableNames.Charge = AnimationVariableNames.StringToHash("Trigger_Charge");
			AnimationVariableNames.Evolving = AnimationVariableNames.StringToHash("Trigger_Evolving");
			AnimationVariableNames.SpeedMultiplier = AnimationVariableNames.StringToHash("SpeedMultiplier");
			// From here to TagWalkStop the names are state tags. Several share a word with a
			// parameter ("Clash" and "Bool_Clash"), but they are different strings and get
			// separate ids.
			AnimationVariableNames.TagStart = AnimationVariableNames.StringToHash("Start");
			AnimationVariableNames.TagAttackEnd = AnimationVariableNames.StringToHash("AttackEnd");
			AnimationVariableNames.TagDefenseEnd = AnimationVariableNames.StringToHash("DefenseEnd");
			AnimationVariableNames.TagInterrupt = AnimationVariableNames.StringToHash("Interrupt");
			AnimationVariableNames.TagClash = AnimationVariableNames.StringToHash("Clash");
			AnimationVariableNames.TagClashMove = AnimationVariableNames.StringToHash("ClashMove");
			AnimationVariableNames.TagClashTurn = AnimationVariableNames.StringToHash("ClashTurn");
			AnimationVariableNames.TagIdleToStart = AnimationVariableNames.StringToHash("IdleToStart");
			AnimationVariableNames.TagRestart = AnimationVariableNames.StringToHash("Restart");
			AnimationVariableNames.TagSafe = AnimationVariableNames.StringToHash("Safe");
			AnimationVariableNames.TagSafeMove = AnimationVariableNames.StringToHash("SafeMove");
			AnimationVariableNames.TagSafeTurn = AnimationVariableNames.StringToHash("SafeTurn");
			AnimationVariableNames.TagSafeAttack = AnimationVariableNames.StringToHash("SafeAttack");
			AnimationVariableNames.TagCharge = AnimationVariableNames.StringToHash("Charge");
			AnimationVariableNames.TagHit = AnimationVariableNames.StringToHash("Hit");
			AnimationVariableNames.TagIdleAlt = AnimationVariableNames.StringToHash("IdleAlt");
			AnimationVariableNames.TagProtect = AnimationVariableNames.StringToHash("Protect");
			AnimationVariableNames.TagPreProtect = AnimationVariableNames.StringToHash("PreProtect");
			AnimationVariableNames.TagDeath = AnimationVariableNames.StringToHash("Death");
			AnimationVariableNames.TagPrepared = AnimationVariableNames.StringToHash("Prepared");
			AnimationVariableNames.TagPreparedMove = AnimationVariableNames.StringToHash("PreparedMove");
			AnimationVariableNames.TagPreparedTurn = AnimationVariableNames.StringToHash("PreparedTurn");
			AnimationVariableNames.TagSimpleAttack = AnimationVariableNames.StringToHash("SimpleAttack");
			AnimationVariableNames.TagAttackLoop = AnimationVariableNames.StringToHash("AttackLoop");
			AnimationVariableNames.TagAttackIdle = AnimationVariableNames.StringToHash("AttackIdle");
			AnimationVariableNames.TagAttackExit = AnimationVariableNames.StringToHash("AttackExit");
			AnimationVariableNames.TagMetaStateTransition = AnimationVariableNames.StringToHash("MetaStateTransition");
			AnimationVariableNames.TagWalkStop = AnimationVariableNames.StringToHash("WalkStop");
			// The rest are state names. Hashing is exact, so each string must match the state's
			// name in the controller character for character, for example "[BT]PR_P_Idle" exactly
			// as written.
			AnimationVariableNames.SafeMoveState = AnimationVariableNames.StringToHash("[BT]_Safe_Move");
			AnimationVariableNames.ClashMoveState = AnimationVariableNames.StringToHash("[BT]_CL_C_Move");
			AnimationVariableNames.PreparedProtectMoveState = AnimationVariableNames.StringToHash("[BT]_PR_P_Move");
			AnimationVariableNames.PreparedFightMoveState = AnimationVariableNames.StringToHash("[BT]_PR_F_Move");
			AnimationVariableNames.ClashIdleState = AnimationVariableNames.StringToHash("[BT]_CL_F_Idle");
			AnimationVariableNames.ClashPendingIdleState = AnimationVariableNames.StringToHash("[BT]_CL_P_Idle");
			AnimationVariableNames.SafeIdleState = AnimationVariableNames.StringToHash("[BT]_Safe_Idle");
			AnimationVariableNames.PreparedIdleState = AnimationVariableNames.StringToHash("[BT]_PR_F_Idle");
			AnimationVariableNames.PreparedPendingIdleState = AnimationVariableNames.StringToHash("[BT]PR_P_Idle");
			AnimationVariableNames.PreparedAttackIdleState = AnimationVariableNames.StringToHash("Prepared Attack Idle");
			AnimationVariableNames.ProtectFrontState = AnimationVariableNames.StringToHash("CL_C_Protect_Front");
			AnimationVariableNames.ProtectUpState = AnimationVariableNames.StringToHash("CL_C_Protect_Up");
			AnimationVariableNames.SimpleAttackState = AnimationVariableNames.StringToHash("Simple Attack");
			// Index order is Left, Right, Down, Up, Front (0 to 4), and any code indexing by
			// position relies on it. Each full setup assigns a new array rather than reusing the
			// old one.
			AnimationVariableNames.RLUDSDefenseStartStates = new int[]
            {
				// ReSharper disable once StringLiteralTypo
				AnimationVariableNames.StringToHash("CL_F_Idle_01_To_CL_F_Defense_Left_00"),
                AnimationVariableNames.StringToHash("CL_F_Idle_01_To_CL_F_Defense_Right_00"),
                AnimationVariableNames.StringToHash("CL_F_Idle_01_To_CL_F_Defense_Down_00"),
                AnimationVariableNames.StringToHash("CL_F_Idle_01_To_CL_F_Defense_Up_00"),
                AnimationVariableNames.StringToHash("CL_F_Idle_01_To_CL_F_Defense_Front_00")
            };
			// This runs after every id above is assigned, so the call can read them. It also runs
			// before IsLoaded is set, so if it throws, IsLoaded stays false and the next call
			// repeats the whole setup, which the ContainsKey check in StringToHash tolerates.
			PresentationPawn.InitializeAnimationIDPairs();
			AnimationVariableNames.IsLoaded = true;
		}

		/// <summary>
		/// Assigned once by the static constructor, and the only readonly field in the class.
		/// </summary>
		public static readonly string TPoseName;

		/// <summary>
		/// Public and writable: setting it back to false makes the next SetupAnimationVariableIDs
		/// call reassign every id and array.
		/// </summary>
		public static bool IsLoaded;

		public static Dictionary<int, string> AnimatorStatesNameByHash;

		/// <summary>
		/// Despite its name, this holds the name for every hash made through StringToHash,
		/// including tags and state names.
		/// </summary>
		public static Dictionary<int, string> ParametersNameByHash;

		/// <summary>
		/// Each int field below stays 0 until SetupAnimationVariableIDs runs, and then holds the
		/// hash of the string assigned to it there.
		/// </summary>
		public static int Moving;

		public static int Turning;

		public static int MoveX;

		public static int MoveY;

		public static int Banking;

		public static int Turn;

		public static int StopTurning;

		public static int VariationIdle;

		public static int VariationMovement;

		public static int Clash;

		public static int Prepared;

		public static int Safe;

		public static int CounterRLUDS;

		public static int RestartAttack;

		public static int Choice;

		public static int ChoiceProtect;

		public static int DefenseChoice;

		public static int AttackRLUDS;

		/// <summary>
		/// This field hashes "Trigger_Defense"; the string contains no RLUDS part.
		/// </summary>
		public static int DefenseRLUDS;

		public static int Fighting;

		public static int Hit;

		public static int SimpleAttack;

		public static int SimpleAttackAlt;

		public static int PreparedAttack;

		public static int PreparedAttackLoop;

		public static int TriggerAttack;

		public static int Death;

		public static int DeathAny;

		public static int DeathBlast;

		public static int Resurrection;

		public static int IdleAlt;

		public static int Interrupt;

		public static int Charge;

		public static int FastPrepared;

		public static int Evolving;

		public static int SpeedMultiplier;

		/// <summary>
		/// Tag fields hash the bare tag text; for example, TagClash is the hash of "Clash".
		/// </summary>
		public static int TagStart;

		public static int TagAttackEnd;

		public static int TagDefenseEnd;

		public static int TagInterrupt;

		public static int TagClash;

		public static int TagClashMove;

		public static int TagClashTurn;

		public static int TagIdleToStart;

		public static int TagRestart;

		public static int TagSafe;

		public static int TagSafeMove;

		public static int TagSafeTurn;

		public static int TagSafeAttack;

		public static int TagCharge;

		public static int TagHit;

		public static int TagIdleAlt;

		public static int TagProtect;

		public static int TagPreProtect;

		public static int TagDeath;

		public static int TagPrepared;

		public static int TagPreparedMove;

		public static int TagPreparedTurn;

		public static int TagSimpleAttack;

		public static int TagAttackLoop;

		public static int TagAttackIdle;

		public static int TagAttackExit;

		public static int TagMetaStateTransition;

		public static int TagWalkStop;

		/// <summary>
		/// State fields hold hashes of the state names assigned in the last block of setup.
		/// </summary>
		public static int SafeMoveState;

		public static int ClashMoveState;

		public static int PreparedProtectMoveState;

		public static int PreparedFightMoveState;

		public static int ClashIdleState;

		public static int ClashPendingIdleState;

		public static int SafeIdleState;

		public static int PreparedIdleState;

		public static int PreparedPendingIdleState;

		public static int ProtectFrontState;

		public static int ProtectUpState;

		public static int SimpleAttackState;

		public static int PreparedAttackIdleState;

		/// <summary>
		/// Null before setup, then five ids in the order documented where the array is built.
		/// </summary>
		public static int[] RLUDSDefenseStartStates;
	}
}
