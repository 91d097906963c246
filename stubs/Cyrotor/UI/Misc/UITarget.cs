// Stand-in for the maker's UI target: the stamp and tags that point at components, with highlight settings.
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.HelpLayer;
using UnityEngine;

namespace Cyrotor.UI
{
	[Serializable]
	public struct UITarget
	{
		public StaticString Stamp;

		public StaticString[] GUITags;

		public StaticString[] GUITagsBlacklist;

		public DatatableElementReference HighlightDefinition;

		public bool Highlight;

		public bool HighlightMandatory;

		public bool IsSingleHighlight;

		public HelpLayerAnchorSpecific SingleHighlightReferenceAnchorForSelection;

		public bool TextAnchor;

		public bool UseAdaptativeTextAnchor;

		public HelpLayerAnchor TextPrimaryAnchor;

		public HelpLayerAnchor TextSecondaryAnchor;

		public bool DefineMainAnchorAxis;

		public HelpLayerAnchorAxis MainAnchorAxis;

		public bool UseCustomOffset;

		public Vector2 PositionOffset;

		public Vector2 SizeOffset;

		public HelpLayerPriorityLayer PriorityLayer;

		public bool CompleteOnInteraction;

		public DatatableElementReference[] SkipOnCompletion;
	}
}
