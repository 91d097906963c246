using System.Collections.Generic;

namespace Cyrotor.Mercury.Animation
{
	/// <summary>
	/// The bones of a pawn's model, by name. Skeletons are numbered in the order they are created;
	/// a bone's index is its position in the skeleton.
	/// </summary>
	public class PawnSkeleton
	{
		private static int nextSkeletonId;

		private readonly List<string> boneNames = new List<string>();

		public PawnSkeleton(IEnumerable<string> boneNames = null)
		{
			this.SkeletonId = PawnSkeleton.nextSkeletonId++;
			if (boneNames != null)
			{
				this.boneNames.AddRange(boneNames);
			}
		}

		public int SkeletonId { get; private set; }

		public int BoneCount
		{
			get
			{
				return this.boneNames.Count;
			}
		}

		/// <summary>
		/// The index of the bone named boneName, or -1 when the skeleton has no such bone.
		/// </summary>
		public int GetBoneIndex(string boneName)
		{
			return string.IsNullOrEmpty(boneName) ? -1 : this.boneNames.IndexOf(boneName);
		}

		public string GetBoneName(int boneIndex)
		{
			return boneIndex >= 0 && boneIndex < this.boneNames.Count ? this.boneNames[boneIndex] : null;
		}
	}
}
