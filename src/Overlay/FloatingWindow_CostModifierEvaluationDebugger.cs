/*
 * Supplies the cost modifier view for the generic effect mapper debugger. It gives a display name,
 * draws one label per string in the entity's translation cache, and dumps the same strings to a
 * clipboard builder.
 */
using System.Text;
using UnityEngine;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_CostModifierEvaluationDebugger : FloatingWindow_EffectMapperDebugger<CostModifierEvaluation>
	{
		protected override string EntityName => CostModifierEntityName;

		protected override void Draw(CostModifierEvaluation entity)
		{
			for (int propertyIndex = 0; propertyIndex < entity.TranslationCache.Length; ++propertyIndex)
			{
				GUILayout.Label(entity.TranslationCache[propertyIndex]);
			}
		}

		protected override void Dump(StringBuilder clipBoardBuilder, CostModifierEvaluation entity, string newLine)
		{
			if (entity.TranslationCache == null)
			{
				return;
			}

			// A separator goes before every string but the first, so n strings append n-1
			// separators and no trailing one; a null cache appends nothing.
			for (int propertyIndex = 0; propertyIndex < entity.TranslationCache.Length; ++propertyIndex)
			{
				if (propertyIndex > 0)
				{
					clipBoardBuilder.Append(newLine);
				}
				clipBoardBuilder.Append(entity.TranslationCache[propertyIndex]);
			}
		}

		private const string CostModifierEntityName = "Cost Modifier";
	}
}
