/*
 * Serializable blend tree; the ChildBlendTrees array lets trees nest, which a struct field of its
 * own type could not.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct BlendTree
	{
		public BlendTreeType BlendType;

		public string BlendParameterName;

		/// <summary>
		/// Like BlendParameterY and BlendTreeParameterIndexDefined, this field is NonSerialized, so
		/// of the parameter data only the names survive serialization.
		/// </summary>
		[NonSerialized]
		public int BlendParameter;

		public string BlendParameterYName;

		[NonSerialized]
		public int BlendParameterY;

		public BlendChildMotion[] ChildMotions;

		public BlendTree[] ChildBlendTrees;

		public int[] ChildAnimationIndexes;

		[NonSerialized]
		public bool BlendTreeParameterIndexDefined;
	}
}
