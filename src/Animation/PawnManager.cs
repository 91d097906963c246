using System.Collections.Generic;
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
	/// <summary>
	/// Gathers, each frame, the pawn entries that the visible sub-pawns hand over (their pose, their
	/// colours and their bone rotations), for the pawns' renderer. The pawn definitions are
	/// registered once and referred to by descriptor id. There is one manager, next to the camera
	/// that the pawns are culled against.
	/// </summary>
	public class PawnManager : MonoBehaviour
	{
		/// <summary>
		/// One animation clip played at a normalised time with a weight.
		/// </summary>
		public struct PawnEntryPose
		{
			public uint AnimationId;

			public float Time;

			public float Weight;
		}

		/// <summary>
		/// An extra rotation of one bone around one of its axes (a turret, a wheel). A bone index of
		/// ushort.MaxValue marks an unused slot.
		/// </summary>
		public struct PawnBoneRotation
		{
			public float Angle;

			public uint AxisIndex;

			public uint SkeletonBoneIndex;
		}

		/// <summary>
		/// Everything the renderer needs to draw one sub-pawn. The layout follows the shader: nine
		/// poses and four bone rotations.
		/// </summary>
		public struct PawnEntry
		{
			public const int PoseCount = 9;

			public const int BoneRotationCount = 4;

			public TRS ObjectSpace;

			public int SkeletonId;

			public int PawnDescriptorId;

			public int TerrainElevationResolverRequestIndex;

			public uint SkinColor;

			public uint MainHairColor;

			public uint SecondaryHairColor;

			public uint PrimaryEmpireColor;

			public uint SecondaryEmpireColor;

			public uint ThirdEmpireColor;

			public uint AdditiveColor;

			public float AdditiveFactor;

			public float PulseAdditiveFactor;

			public float HideFactor;

			public Vector2Int PalettePixels;

			public PawnBoneRotation BoneRotation0;

			public PawnBoneRotation BoneRotation1;

			public PawnBoneRotation BoneRotation2;

			public PawnBoneRotation BoneRotation3;

			public PawnEntryPose Pose0;

			public PawnEntryPose Pose1;

			public PawnEntryPose Pose2;

			public PawnEntryPose Pose3;

			public PawnEntryPose Pose4;

			public PawnEntryPose Pose5;

			public PawnEntryPose Pose6;

			public PawnEntryPose Pose7;

			public PawnEntryPose Pose8;

			/// <summary>
			/// Packs a colour in one uint, 8 bits a channel: red in the lowest byte, then green,
			/// blue and alpha.
			/// </summary>
			public static uint EncodeColorUint(Color color)
			{
				uint red = (uint)Mathf.Clamp(Mathf.RoundToInt(color.r * 255f), 0, 255);
				uint green = (uint)Mathf.Clamp(Mathf.RoundToInt(color.g * 255f), 0, 255);
				uint blue = (uint)Mathf.Clamp(Mathf.RoundToInt(color.b * 255f), 0, 255);
				uint alpha = (uint)Mathf.Clamp(Mathf.RoundToInt(color.a * 255f), 0, 255);
				return red | (green << 8) | (blue << 16) | (alpha << 24);
			}

			/// <summary>
			/// The reverse of <see cref="EncodeColorUint"/>.
			/// </summary>
			public static Color DecodeColorUint(uint value)
			{
				return new Color((value & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 24) & 0xFF) / 255f);
			}
		}

		/// <summary>
		/// The camera the sub-pawns are culled against.
		/// </summary>
		public Camera Camera;

		private readonly List<PresentationPawnAbstractDefinition> pawnDescriptors = new List<PresentationPawnAbstractDefinition>();

		private readonly List<PawnEntry> pawnEntries = new List<PawnEntry>();

		private int pawnEntriesFrame = -1;

		/// <summary>
		/// The manager of the running scene, or null when there is none.
		/// </summary>
		public static PawnManager Instance { get; private set; }

		/// <summary>
		/// The number of entries handed over this frame.
		/// </summary>
		public int PawnEntryCount
		{
			get
			{
				this.ClearIfNewFrame();
				return this.pawnEntries.Count;
			}
		}

		public int PawnDescriptorCount
		{
			get
			{
				return this.pawnDescriptors.Count;
			}
		}

		/// <summary>
		/// Registers a pawn definition (once) and returns its descriptor id.
		/// </summary>
		public int RegisterPawnDefinition(PresentationPawnAbstractDefinition pawnDefinition, AnimationManager animationManager)
		{
			if (pawnDefinition == null)
			{
				return -1;
			}

			int descriptorId = this.pawnDescriptors.IndexOf(pawnDefinition);
			if (descriptorId < 0)
			{
				descriptorId = this.pawnDescriptors.Count;
				this.pawnDescriptors.Add(pawnDefinition);
				PresentationPawnDefinitionAddOn addOn = PresentationPawnDefinitionAddOn.GetOrCreateAddOn(pawnDefinition);
				if (addOn.LoadingStatus != LoadingStatusEnum.Loaded)
				{
					addOn.Load(animationManager);
				}
			}

			return descriptorId;
		}

		/// <summary>
		/// Hands over a sub-pawn's entry for this frame.
		/// </summary>
		public void AddPawnEntry(ref PawnEntry pawnEntry)
		{
			this.ClearIfNewFrame();
			this.pawnEntries.Add(pawnEntry);
		}

		/// <summary>
		/// The entry handed over at index this frame.
		/// </summary>
		public PawnEntry GetPawnEntry(int index)
		{
			this.ClearIfNewFrame();
			return this.pawnEntries[index];
		}

		protected virtual void Awake()
		{
			PawnManager.Instance = this;
			if (this.Camera == null)
			{
				this.Camera = this.GetComponent<Camera>();
			}
		}

		protected virtual void OnDestroy()
		{
			if (PawnManager.Instance == this)
			{
				PawnManager.Instance = null;
			}
		}

		private void ClearIfNewFrame()
		{
			int frameCount = Time.frameCount;
			if (this.pawnEntriesFrame != frameCount)
			{
				this.pawnEntries.Clear();
				this.pawnEntriesFrame = frameCount;
			}
		}
	}
}
