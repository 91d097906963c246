// Stand-in for the maker's UI blur renderer.
using System;
using UnityEngine;

namespace Cyrotor.UI.Renderers
{
	public class UIBlur : UIRenderer
	{
		public enum PreserveAlphaPolicyEnum
		{
			Auto,
			Always,
			Preserve,
			CombinedWithSiblingRequirement,
		}

		public PreserveAlphaPolicyEnum PreserveAlphaPolicy { get; set; }
	}
}
