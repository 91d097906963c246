/*
 * Serializable asset holding settings for checking animator state machines. It stores groups of
 * names, pose-comparison thresholds for transitions with and without blending, an output file-name
 * format, terminal state names and an always-true boolean name. The asset can be created from the
 * Create menu, and no checking logic is defined here.
 */
using Cyrotor.Mercury.Presentation;
using Cyrotor.Graphics.Rendering;
using UnityEngine;
using UnityEngine.Assertions;

namespace Cyrotor.Mercury.Animation
{
	[CreateAssetMenu(fileName = "new MecanimStateMachineChecker", menuName = "Cyrotor/MecanimStateMachineChecker", order = 30)]
	public class MecanimStateMachineChecker : ScriptableObject
	{
		/// <summary>
		/// Each entry groups a set of names.
		/// </summary>
		[SerializeField] private ExclusiveBooleansEntry[] exclusiveBooleans;
		[System.Serializable]
		public struct PoseComparisonThreshold
		{
			[SerializeField] public float WarningMinDistance;
			[SerializeField] public float ErrorMinDistance;
			[SerializeField] public float WarningMinAngle;
			[SerializeField] public float ErrorMinAngle;

			/// <summary>
			/// Strict defaults, each warning value below its error value.
			/// </summary>
			public static PoseComparisonThreshold DefaultValueNoBlend()
			{
				PoseComparisonThreshold result;

				result.WarningMinDistance	= 0.03f;
				result.ErrorMinDistance		= 0.1f;
				result.WarningMinAngle		= 8.0f;
				result.ErrorMinAngle		= 15.0f;

				return(result);
			}

			/// <summary>
			/// Much looser defaults, with equal warning and error distances.
			/// </summary>
			public static PoseComparisonThreshold DefaultValueBlend()
			{
				PoseComparisonThreshold result;

				result.WarningMinDistance	= 100f;
				result.ErrorMinDistance		= 100f;
				result.WarningMinAngle		= 60f;
				result.ErrorMinAngle		= 120f;

				return(result);
			}
		}
		/// <summary>
		/// The initializers give new assets these defaults, and saved asset values override them.
		/// </summary>
		[SerializeField] private PoseComparisonThreshold noBlendComparisonThreshold = PoseComparisonThreshold.DefaultValueNoBlend();
		[SerializeField] private PoseComparisonThreshold blendComparisonThreshold = PoseComparisonThreshold.DefaultValueBlend();
		/// <summary>
		/// {0} is a composite-format placeholder.
		/// </summary>
		[SerializeField] private string stateMachineContentOutputFormat = "MecanimStateMachineContent_{0}.txt";
		/// <summary>
		/// Default list only. Since the field is serialized, the asset's saved list replaces it.
		/// </summary>
		[SerializeField] private string[] terminalStates = new string[]{"CL_F_Defense_Right_To_CL_F_Death", "CL_F_Defense_Up_To_CL_F_Death", "CL_F_Defense_Down_To_CL_F_Death", "CL_F_Defense_Left_To_CL_F_Death", "CL_F_Defense_Front_To_CL_F_Death", "Death 0", "Death 1", "Death 2", "Death 3", "Death 4"};
		[SerializeField] private string alwaysTrueBoolean = "Bool_AlwaysTrue";
		[System.Serializable]
		public struct ExclusiveBooleansEntry
		{
			public string[] Names;
		}
	}
}
