/*
 * Supplies the descriptor view for the generic effect mapper debugger. Each property effect
 * evaluation's translated text is drawn as a label in a vertical group and dumped to the clipboard
 * builder, separated by the given newline.
 */
using System.Text;
using UnityEngine;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_DescriptorEvaluationDebugger : FloatingWindow_EffectMapperDebugger<DescriptorEvaluation>
	{
		protected override string EntityName => DescriptorEntityName;

		protected override void Draw(DescriptorEvaluation entity)
		{
			using (GUILayout.VerticalScope verticalScope = new GUILayout.VerticalScope())
			{
				foreach (PropertyEffectEvaluation evaluation in entity.PropertyEffectEvaluations)
				{
					GUILayout.Label(evaluation.TranslationCache);
				}
			}
		}

		protected override void Dump(StringBuilder clipBoardBuilder, DescriptorEvaluation entity, string newLine)
		{
			// The flag is cleared after the first append, so the separator only goes between
			// entries, leaving no leading or trailing newline.
			bool bFirst = true;

			foreach (PropertyEffectEvaluation evaluation in entity.PropertyEffectEvaluations)
			{
				if (!bFirst)
				{
					clipBoardBuilder.Append(newLine);
				}
				clipBoardBuilder.Append(evaluation.TranslationCache);
				bFirst = false;
			}
		}

		private const string DescriptorEntityName = "Descriptor";
	}
}
