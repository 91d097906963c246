/*
 * Shows district placement evaluations in the generic effect-mapper debugger, supplying its entity
 * name, an on-screen view and a clipboard dump. Draw shows the replaced district name, if any, and
 * then the placement and special-effects texts under bold headers, skipping empty ones. Dump
 * writes the same two texts, separated by newLine.
 */
using System.Text;
using Cyrotor.Mercury.Interop;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_DistrictEvaluationDebugger : FloatingWindow_EffectMapperDebugger<DistrictEvaluation>
	{
		private const string DistrictPlacementEntityName = "District Placement";

		/// <summary>
		/// Created on the first Draw because GUI.skin can only be read during GUI calls; it is
		/// reused on later passes.
		/// </summary>
		private GUIStyle boldStyle;

		protected override string EntityName
		{
			get
			{
				return DistrictPlacementEntityName;
			}
		}

		protected override void Draw(DistrictEvaluation entity)
		{
			if (boldStyle == null)
			{
				boldStyle = new GUIStyle(GUI.skin.label);
				boldStyle.fontStyle = FontStyle.Bold;
			}
			using (new GUILayout.VerticalScope())
			{
				if (!StaticString.IsNullOrEmpty(entity.ReplacedDistrictDefinitionName))
				{
					using (new GUILayout.HorizontalScope())
					{
						GUILayout.Label("Replaces: ", boldStyle, GUILayout.Width(64f));
						GUILayout.Label(entity.ReplacedDistrictDefinitionName.ToString());
					}
				}

				if (!string.IsNullOrEmpty(entity.PlacementTranslationCache))
				{
					GUILayout.Label("Placement:", boldStyle);
					GUILayout.Label(entity.PlacementTranslationCache);
				}
				if (!string.IsNullOrEmpty(entity.SpecialEffectsTranslationCache))
				{
					GUILayout.Label("Specials:", boldStyle);
					GUILayout.Label(entity.SpecialEffectsTranslationCache);
				}
			}
		}

		protected override void Dump(StringBuilder clipBoardBuilder, DistrictEvaluation entity, string newLine)
		{
			bool hasPlacement = !string.IsNullOrEmpty(entity.PlacementTranslationCache);
			bool hasSpecials = !string.IsNullOrEmpty(entity.SpecialEffectsTranslationCache);
			if (hasPlacement)
			{
				clipBoardBuilder.Append(entity.PlacementTranslationCache);
			}
			// The separator is written only when both texts are present, so a single text gets no
			// leading or trailing newLine.
			if (hasPlacement && hasSpecials)
			{
				clipBoardBuilder.Append(newLine);
			}
			if (hasSpecials)
			{
				clipBoardBuilder.Append(entity.SpecialEffectsTranslationCache);
			}
		}
	}
}
