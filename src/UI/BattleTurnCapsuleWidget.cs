/*
 * Draws a three-cell turn capsule out of UI atoms: a rounded background and outline split by two
 * separator bars, filled cells for the rounds already played, and a highlighted cell for the
 * current round tinted with an empire colour. ComputeRectsAndSetupAllAtoms derives all geometry
 * from the transform's local rect and then writes every atom's data; it runs on Load and again
 * when the rect, global visibility or inspector values change. Style mutators write colours,
 * thickness and radii through private property setters, which refresh only the affected atoms and
 * only once the widget is loaded. Render reads the played and current indices each frame to pick
 * which atoms to draw, so SetPlayedTurn needs no atom refresh.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	/// <summary>
	/// Implements IUIAnimationTarget so that its corner radius can be driven by animations.
	/// </summary>
	public class BattleTurnCapsuleWidget : UIWidget, IUIAnimationTarget
	{
		/// <summary>
		/// Only the background atom reads backgroundColor, so that atom is the only one refreshed.
		/// </summary>
		public Color BackgroundColor
		{
			get
			{
				return this.backgroundColor;
			}
			private set
			{
				this.backgroundColor = value;
				bool loaded = base.Loaded;
				if (loaded)
				{
					this.SetupBackgroundSquircleAtom();
				}
			}
		}

		/// <summary>
		/// The separators are painted with the border colour, so both the outline and the separator
		/// atoms are refreshed.
		/// </summary>
		public Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			private set
			{
				this.borderColor = value;
				bool loaded = base.Loaded;
				if (loaded)
				{
					this.SetupBorderSquircleAtom();
					this.SetupAllSeparatorsRectAtom();
				}
			}
		}

		/// <summary>
		/// Thickness moves the separators, insets the played cells and grows the current-turn
		/// outline, so every rect is recomputed instead of a single atom being refreshed.
		/// </summary>
		public float BorderThickness
		{
			get
			{
				return this.borderThickness;
			}
			private set
			{
				this.borderThickness = value;
				bool loaded = base.Loaded;
				if (loaded)
				{
					this.ComputeRectsAndSetupAllAtoms();
				}
			}
		}

		/// <summary>
		/// CreateAnimationItems registers this mutator, so animations also change the radius
		/// through this setter.
		/// </summary>
		public float CornerRadius
		{
			get
			{
				return this.cornerRadius;
			}
			private set
			{
				this.cornerRadius = value;
				bool loaded = base.Loaded;
				if (loaded)
				{
					this.SetupBackgroundSquircleAtom();
					this.SetupBorderSquircleAtom();
				}
			}
		}

		/// <summary>
		/// When no round is highlighted, the value is only stored; the next SetupCurrentAtoms call
		/// from SetCurrentTurn or SetupAllAtoms picks it up.
		/// </summary>
		public Color CurrentBorderColor
		{
			get
			{
				return this.currentBorderColor;
			}
			private set
			{
				this.currentBorderColor = value;
				bool showsCurrentTurn = base.Loaded && this.AnyCurrentTurn;
				if (showsCurrentTurn)
				{
					this.SetupCurrentAtoms();
				}
			}
		}

		public float CurrentCornerRadius
		{
			get
			{
				return this.currentCornerRadius;
			}
			private set
			{
				this.currentCornerRadius = value;
				bool showsCurrentTurn = base.Loaded && this.AnyCurrentTurn;
				if (showsCurrentTurn)
				{
					this.SetupCurrentAtoms();
				}
			}
		}

		/// <summary>
		/// All three played atoms are refreshed even if fewer are drawn, because Render decides
		/// each frame how many to show.
		/// </summary>
		public Color PlayedColor
		{
			get
			{
				return this.playedColor;
			}
			private set
			{
				this.playedColor = value;
				bool loaded = base.Loaded;
				if (loaded)
				{
					this.SetupAllPlayedRectAtoms();
				}
			}
		}

		/// <summary>
		/// True only for a round index from 0 to 2 together with a non-negative empire index; the
		/// comparison with the uint constant is done in long. Load and ResetCurrentTurn set both
		/// indices to -1.
		/// </summary>
		private bool AnyCurrentTurn
		{
			get
			{
				return this.currentRoundIndex >= 0 && (long)this.currentRoundIndex < NumberOfRoundsPerTurn && this.currentRoundEmpireIndex >= 0;
			}
		}

		/// <summary>
		/// Any negative index, not only -1, means that no played cells are drawn.
		/// </summary>
		private bool AnyPlayedTurn
		{
			get
			{
				return this.playedTurnIndex >= 0;
			}
		}

		void IUIAnimationTarget.CreateAnimationItems(IUIAnimationItemsCollection animationItemsCollection)
		{
			animationItemsCollection.Add(Mutators.CornerRadius);
		}

		/// <summary>
		/// Returns early when the animator ratio already sits at the target end (1 when expanded, 0
		/// when collapsed). An instant change jumps straight to that ratio. Otherwise the direction
		/// is set through IsReversed, and Play is called only when the animator is idle, so a
		/// running animation is not restarted.
		/// </summary>
		public void Expand(bool expand, bool instant = false)
		{
			bool alreadyExpanded = expand && Mathf.Approximately(this.expandAnimator.ComputeCurrentRatio(), 1f);
			if (!alreadyExpanded)
			{
				bool alreadyCollapsed = !expand && Mathf.Approximately(this.expandAnimator.ComputeCurrentRatio(), 0f);
				if (!alreadyCollapsed)
				{
					if (instant)
					{
						this.expandAnimator.ResetAtRatio(expand ? 1f : 0f, true);
					}
					else
					{
						this.expandAnimator.IsReversed = !expand;
						bool animatorIdle = !this.expandAnimator.InProgress;
						if (animatorIdle)
						{
							this.expandAnimator.Play();
						}
					}
				}
			}
		}

		/// <summary>
		/// The index names the last played cell: cells 0 through turnIndex are drawn, so 1 shows
		/// two cells. Values above 2 are logged and clamped to 2, and negative values are kept and
		/// hide every played cell.
		/// </summary>
		public void SetPlayedTurn(int turnIndex)
		{
			bool isTooHigh = turnIndex > 2L;
			if (isTooHigh)
			{
				Diagnostics.LogWarning("Turn Index is too high");
				turnIndex = 2;
			}
			this.playedTurnIndex = turnIndex;
		}

		public void ResetPlayedTurn()
		{
			this.playedTurnIndex = -1;
		}

		/// <summary>
		/// Clears the extra style tags first, which drops any Past tag added by ResetCurrentTurn. A
		/// new round recomputes the highlight rect from separatorRect, so the widget must already
		/// have computed its geometry. A new empire re-derives the highlight colour from
		/// currentBackgroundEmpireColor, and then both current atoms are rebuilt.
		/// </summary>
		public void SetCurrentTurn(int roundIndex, int empireIndex)
		{
			bool isTooHigh = roundIndex > 3L;
			if (isTooHigh)
			{
				Diagnostics.LogWarning(string.Format("Unsupported turn index. Expecting within [0; {0}", NumberOfRoundsPerTurn));
				roundIndex = 3;
			}
			base.StyleController.ClearAdditionalTags(false);
			bool isSameTurn = this.currentRoundIndex == roundIndex && this.currentRoundEmpireIndex == empireIndex;
			if (!isSameTurn)
			{
				bool roundChanged = this.currentRoundIndex != roundIndex;
				if (roundChanged)
				{
					this.currentRoundIndex = roundIndex;
					this.currentBackgroundSquircleRect = this.ComputeTurnRect(roundIndex);
					this.currentBorderSquircleRect = this.currentBackgroundSquircleRect;
				}
				bool empireChanged = this.currentRoundEmpireIndex != empireIndex;
				if (empireChanged)
				{
					this.currentRoundEmpireIndex = empireIndex;
					this.currentBackgroundColor = GameUtils.GetEmpireColor(empireIndex, this.currentBackgroundEmpireColor, false);
				}
				this.SetupCurrentAtoms();
			}
		}

		/// <summary>
		/// Setting both indices to -1 makes AnyCurrentTurn false, which hides the highlight.
		/// AdditionalTagAcc is a static accumulator, so it is cleared before use; with isPast it
		/// carries the Past tag, otherwise an empty tag set is applied.
		/// </summary>
		public void ResetCurrentTurn(bool isPast)
		{
			this.currentRoundIndex = -1;
			this.currentRoundEmpireIndex = -1;
			DataUtils.AdditionalTagAcc.Clear();
			if (isPast)
			{
				DataUtils.AdditionalTagAcc.Add(StyleAdditionalTagsIdentifiers.Past);
			}
			base.StyleController.SetAdditionalTags(ref DataUtils.AdditionalTagAcc, false);
		}

		/// <summary>
		/// Draw order: background, outline, played cells, separators, and last the current-round
		/// background and outline. With borderOnlyForCurrentRound the outer outline and the
		/// separators are skipped, leaving the current-turn outline as the only border.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			if (base.Loaded)
			{
				drawer.Squircle(ref this.backgroundSquircleId);
				bool drawsOuterBorder = !this.borderOnlyForCurrentRound;
				if (drawsOuterBorder)
				{
					drawer.Squircle(ref this.borderSquircleId);
				}
				bool anyPlayedTurn = this.AnyPlayedTurn;
				if (anyPlayedTurn)
				{
					// SetPlayedTurn clamps the index to 2, which keeps i within the three
					// allocated played atoms.
					for (int i = 0; i <= this.playedTurnIndex; i++)
					{
						drawer.Squircle(ref this.playedSquircleId[i]);
					}
				}
				bool drawsSeparators = !this.borderOnlyForCurrentRound;
				if (drawsSeparators)
				{
					for (int j = 0; j < NumberOfSeparators; j++)
					{
						drawer.Rect(ref this.separatorRectId[j]);
					}
				}
				bool anyCurrentTurn = this.AnyCurrentTurn;
				if (anyCurrentTurn)
				{
					drawer.Squircle(ref this.currentBackgroundSquircleId);
					drawer.Squircle(ref this.currentBorderSquircleId);
				}
			}
		}

		/// <summary>
		/// Allocates nine atoms: four squircles (background, outline, current background, current
		/// outline), two separator rects and three played squircles. DeallocateAtoms releases the
		/// same set in reverse order.
		/// </summary>
		protected override void AllocateAtoms()
		{
			this.backgroundSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			this.borderSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			this.currentBackgroundSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			this.currentBorderSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			for (int i = 0; i < NumberOfSeparators; i++)
			{
				this.separatorRectId[i] = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			}
			for (int j = 0; j < NumberOfRoundsPerTurn; j++)
			{
				this.playedSquircleId[j] = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			}
		}

		protected override void DeallocateAtoms()
		{
			for (int i = 0; i < NumberOfRoundsPerTurn; i++)
			{
				UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.playedSquircleId[i]);
			}
			for (int j = 0; j < NumberOfSeparators; j++)
			{
				UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.separatorRectId[j]);
			}
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.currentBorderSquircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.currentBackgroundSquircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.borderSquircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.backgroundSquircleId);
		}

		/// <summary>
		/// base.Load runs first. Any serialized current indices are then discarded, so no round is
		/// highlighted until SetCurrentTurn is called and no current rect is built during this
		/// first computation.
		/// </summary>
		protected override void Load()
		{
			base.Load();
			this.currentRoundIndex = -1;
			this.currentRoundEmpireIndex = -1;
			this.ComputeRectsAndSetupAllAtoms();
		}

		protected override void Unload()
		{
			base.Unload();
		}

		/// <summary>
		/// Re-applies inspector edits, but only while the widget is loaded.
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();
			bool loaded = base.Loaded;
			if (loaded)
			{
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			bool loaded = base.Loaded;
			if (loaded)
			{
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		protected sealed override void OnTransformLocalRectChanged()
		{
			bool loaded = base.Loaded;
			if (loaded)
			{
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Registers the seven style mutators for this widget type; each setter they use goes
		/// through the matching property.
		/// </summary>
		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add<BattleTurnCapsuleWidget, Color>(Mutators.BackgroundColor);
			receiver.Add<BattleTurnCapsuleWidget, Color>(Mutators.BorderColor);
			receiver.Add<BattleTurnCapsuleWidget, float>(Mutators.BorderThickness);
			receiver.Add<BattleTurnCapsuleWidget, float>(Mutators.CornerRadius);
			receiver.Add<BattleTurnCapsuleWidget, Color>(Mutators.CurrentBorderColor);
			receiver.Add<BattleTurnCapsuleWidget, float>(Mutators.CurrentCornerRadius);
			receiver.Add<BattleTurnCapsuleWidget, Color>(Mutators.PlayedColor);
		}

		/// <summary>
		/// The capsule is split into equal thirds. For example, a 300x40 rect at x 0 with thickness
		/// 2 gives cells 100 wide and separators centred on x 100 and 200 (x 99..101 and 199..201),
		/// running from y 2 to 38. Separators must be computed before ComputeTurnRect, which reads
		/// them.
		/// </summary>
		private void ComputeRectsAndSetupAllAtoms()
		{
			this.backgroundSquircleRect = base.UITransform.LocalRect;
			this.borderSquircleRect = base.UITransform.LocalRect;
			float cellWidth = this.borderSquircleRect.width * 0.33333334f;
			for (int i = 0; i < NumberOfSeparators; i++)
			{
				this.separatorRect[i] = new Rect(this.backgroundSquircleRect.xMin + cellWidth * (float)(i + 1) - this.borderThickness * 0.5f, this.backgroundSquircleRect.yMin + this.borderThickness, this.borderThickness, this.backgroundSquircleRect.height - 2f * this.borderThickness);
			}
			// No outline or separators are drawn in this mode, so the played cells tile the full
			// rect in thirds with no inset.
			if (this.borderOnlyForCurrentRound)
			{
				float playedCellWidth = this.borderSquircleRect.width * 0.33333334f;
				for (int j = 0; j < NumberOfRoundsPerTurn; j++)
				{
					this.playedSquircleRect[j] = new Rect(this.backgroundSquircleRect.xMin + playedCellWidth * (float)j, this.backgroundSquircleRect.yMin, playedCellWidth, this.backgroundSquircleRect.height);
				}
			}
			else
			{
				// Otherwise four thicknesses are removed first (both outer edges and the two
				// separators). With a width of 300 and thickness 2, each cell is 292/3 ≈ 97.33
				// wide and starts at x 2, ≈101.33 and ≈200.67, so the last one ends at 298, just
				// inside the right edge.
				float insetCellWidth = (this.borderSquircleRect.width - 4f * this.borderThickness) * 0.33333334f;
				for (int k = 0; k < NumberOfRoundsPerTurn; k++)
				{
					this.playedSquircleRect[k] = new Rect(this.backgroundSquircleRect.xMin + insetCellWidth * (float)k + this.borderThickness * (float)(k + 1), this.backgroundSquircleRect.yMin + this.borderThickness, insetCellWidth, this.backgroundSquircleRect.height - 2f * this.borderThickness);
				}
			}
			// The current outline rect is the cell rect grown by borderThickness on every side; in
			// the example, cell 1 at x 99..201 becomes 97..203.
			bool anyCurrentTurn = this.AnyCurrentTurn;
			if (anyCurrentTurn)
			{
				this.currentBackgroundSquircleRect = this.ComputeTurnRect(this.currentRoundIndex);
				this.currentBorderSquircleRect = this.currentBackgroundSquircleRect;
				this.currentBorderSquircleRect.yMin = this.currentBorderSquircleRect.yMin - this.borderThickness;
				this.currentBorderSquircleRect.yMax = this.currentBorderSquircleRect.yMax + this.borderThickness;
				this.currentBorderSquircleRect.xMin = this.currentBorderSquircleRect.xMin - this.borderThickness;
				this.currentBorderSquircleRect.xMax = this.currentBorderSquircleRect.xMax + this.borderThickness;
			}
			this.SetupAllAtoms();
		}

		/// <summary>
		/// Runs from the outer edge or the left separator's xMin to the right separator's xMax or
		/// the outer edge, and keeps the outline's y range. Round 0 spans the left edge to
		/// separator 0, round 1 spans separator 0 to separator 1 (99..201 in the example), and
		/// round 2 spans separator 1 to the right edge. Any index outside 0..2 gets neither
		/// separator and spans the whole rect.
		/// </summary>
		private Rect ComputeTurnRect(int turnIndex)
		{
			int leftSeparatorIndex = (turnIndex > 0 && (long)turnIndex <= 2L) ? (turnIndex - 1) : -1;
			int rightSeparatorIndex = ((long)turnIndex < 2L) ? turnIndex : -1;
			Rect turnRect = this.borderSquircleRect;
			bool hasLeftSeparator = leftSeparatorIndex >= 0;
			if (hasLeftSeparator)
			{
				turnRect.xMin = this.separatorRect[leftSeparatorIndex].xMin;
			}
			bool hasRightSeparator = rightSeparatorIndex >= 0;
			if (hasRightSeparator)
			{
				turnRect.xMax = this.separatorRect[rightSeparatorIndex].xMax;
			}
			return turnRect;
		}

		/// <summary>
		/// Current atoms are written only while a round is highlighted, since only then are the
		/// current rects computed.
		/// </summary>
		private void SetupAllAtoms()
		{
			this.SetupBackgroundSquircleAtom();
			this.SetupBorderSquircleAtom();
			this.SetupAllSeparatorsRectAtom();
			this.SetupAllPlayedRectAtoms();
			bool anyCurrentTurn = this.AnyCurrentTurn;
			if (anyCurrentTurn)
			{
				this.SetupCurrentAtoms();
			}
		}

		/// <summary>
		/// TransformId ties the atom to this widget's transform matrix, so the Position rects are
		/// in the same local space as LocalRect.
		/// </summary>
		private void SetupBackgroundSquircleAtom()
		{
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = this.backgroundColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = this.backgroundSquircleRect,
				TexTransform = AffineTransform2d.Identity,
				TransformId = base.UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates,
				CornerRadiuses = new Vector4(this.cornerRadius, this.cornerRadius, this.cornerRadius, this.cornerRadius),
				StrokeWidth = -1f
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.backgroundSquircleId, ref data);
		}

		/// <summary>
		/// Same shape and radii as the background, but StrokeWidth is borderThickness instead of
		/// -1.
		/// </summary>
		private void SetupBorderSquircleAtom()
		{
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = this.borderColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = this.borderSquircleRect,
				TexTransform = AffineTransform2d.Identity,
				TransformId = base.UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates,
				CornerRadiuses = new Vector4(this.cornerRadius, this.cornerRadius, this.cornerRadius, this.cornerRadius),
				StrokeWidth = this.borderThickness
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.borderSquircleId, ref data);
		}

		private void SetupAllSeparatorsRectAtom()
		{
			for (int i = 0; i < NumberOfSeparators; i++)
			{
				UIPrimitiveRectData data = new UIPrimitiveRectData
				{
					Color = this.borderColor,
					GradientId = -1,
					MaterialPropertyOverridesId = -1,
					Position = this.separatorRect[i],
					TexTransform = AffineTransform2d.Identity,
					TransformId = base.UITransform.MatrixAtomId.Index,
					Texcoords = UITexture.White.Coordinates,
					StrokeWidth = -1f,
					TexSlicingSize = RectMargins.None,
					TexSlicingUvs = RectMargins.None,
					Flags = 0u
				};
				UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.separatorRectId[i], ref data);
			}
		}

		/// <summary>
		/// A side of the highlight that touches an inner separator uses currentCornerRadius, and a
		/// side on the capsule's outer edge reuses cornerRadius to follow the outer curve. So round
		/// 0 gets cornerRadius on the left, round 2 gets it on the right, and round 1 uses
		/// currentCornerRadius on both sides.
		/// </summary>
		private void SetupCurrentAtoms()
		{
			float leftCornerRadius = (this.currentRoundIndex > 0) ? this.currentCornerRadius : this.cornerRadius;
			float rightCornerRadius = ((long)this.currentRoundIndex < 2L) ? this.currentCornerRadius : this.cornerRadius;
			this.SetupCurrentBackgroundSquircleAtom(leftCornerRadius, rightCornerRadius);
			this.SetupCurrentBorderSquircleAtom(leftCornerRadius, rightCornerRadius);
		}

		/// <summary>
		/// The left value fills the first and third components and the right value the second and
		/// fourth, the same pattern the played cells use.
		/// </summary>
		private void SetupCurrentBackgroundSquircleAtom(float leftCornerRadius, float rightCornerRadius)
		{
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = this.currentBackgroundColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = this.currentBackgroundSquircleRect,
				TexTransform = AffineTransform2d.Identity,
				TransformId = base.UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates,
				CornerRadiuses = new Vector4(leftCornerRadius, rightCornerRadius, leftCornerRadius, rightCornerRadius),
				StrokeWidth = -1f
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.currentBackgroundSquircleId, ref data);
		}

		private void SetupCurrentBorderSquircleAtom(float leftCornerRadius, float rightCornerRadius)
		{
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = this.currentBorderColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = this.currentBorderSquircleRect,
				TexTransform = AffineTransform2d.Identity,
				TransformId = base.UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates,
				CornerRadiuses = new Vector4(leftCornerRadius, rightCornerRadius, leftCornerRadius, rightCornerRadius),
				StrokeWidth = this.borderThickness
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.currentBorderSquircleId, ref data);
		}

		/// <summary>
		/// Only the outer cells are rounded: cell 0 on its left side and cell 2 on its right, while
		/// cell 1 stays square. Together the three cells form the capsule shape.
		/// </summary>
		private void SetupAllPlayedRectAtoms()
		{
			for (int i = 0; i < NumberOfRoundsPerTurn; i++)
			{
				float leftRadius = (i == 0) ? this.cornerRadius : 0f;
				float rightRadius = ((long)i == 2L) ? this.cornerRadius : 0f;
				UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
				{
					Color = this.playedColor,
					GradientId = -1,
					MaterialPropertyOverridesId = -1,
					Position = this.playedSquircleRect[i],
					TexTransform = AffineTransform2d.Identity,
					TransformId = base.UITransform.MatrixAtomId.Index,
					Texcoords = UITexture.White.Coordinates,
					CornerRadiuses = new Vector4(leftRadius, rightRadius, leftRadius, rightRadius),
					StrokeWidth = -1f
				};
				UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.playedSquircleId[i], ref data);
			}
		}

		/// <summary>
		/// Animator whose 0..1 ratio Expand reads and drives.
		/// </summary>
		[SerializeField]
		private UIAnimatorComponent expandAnimator;

		[SerializeField]
		private Color backgroundColor = new Color(0.09019608f, 0.2f, 0.3137255f, 0.6f);

		[SerializeField]
		private Color borderColor = new Color(0.09019608f, 0.2f, 0.3137255f, 0.9f);

		[SerializeField]
		private float borderThickness = 1f;

		/// <summary>
		/// When set, Render skips the outer outline and the separators, and the played cells fill
		/// full thirds.
		/// </summary>
		[SerializeField]
		private bool borderOnlyForCurrentRound;

		[SerializeField]
		private float cornerRadius = 5f;

		[Header("Current")]
		[SerializeField]
		private Color currentBorderColor = Color.white;

		[SerializeField]
		private EmpireColor currentBackgroundEmpireColor = EmpireColor.Primary;

		/// <summary>
		/// Derived by SetCurrentTurn from the empire index.
		/// </summary>
		[NonSerialized]
		private Color currentBackgroundColor = Color.black;

		[SerializeField]
		private float currentCornerRadius = 2f;

		/// <summary>
		/// Load resets this to -1, so an inspector value here does not survive loading.
		/// </summary>
		[SerializeField]
		[Range(-1f, 2f)]
		private int currentRoundEmpireIndex = -1;

		[SerializeField]
		[Range(-1f, 2f)]
		private int currentRoundIndex = -1;

		[Header("Played")]
		[SerializeField]
		private Color playedColor = Color.white;

		[SerializeField]
		[Range(-1f, 2f)]
		private int playedTurnIndex = -1;

		/// <summary>
		/// Three cells with two separators between them; the array sizes and loops depend on these
		/// constants.
		/// </summary>
		private const uint NumberOfRoundsPerTurn = 3u;

		private const uint NumberOfSeparators = 2u;

		/// <summary>
		/// Atom handles stay invalid until AllocateAtoms runs.
		/// </summary>
		private UIAtomId backgroundSquircleId = UIAtomId.Invalid;

		private UIAtomId borderSquircleId = UIAtomId.Invalid;

		private UIAtomId[] separatorRectId = new UIAtomId[NumberOfSeparators];

		private UIAtomId currentBackgroundSquircleId = UIAtomId.Invalid;

		private UIAtomId currentBorderSquircleId = UIAtomId.Invalid;

		private UIAtomId[] playedSquircleId = new UIAtomId[NumberOfRoundsPerTurn];

		/// <summary>
		/// Cached geometry written by ComputeRectsAndSetupAllAtoms and read whenever atoms are set
		/// up.
		/// </summary>
		private Rect backgroundSquircleRect = Rect.zero;

		private Rect borderSquircleRect = Rect.zero;

		private Rect[] separatorRect = new Rect[NumberOfSeparators];

		private Rect currentBackgroundSquircleRect = Rect.zero;

		private Rect currentBorderSquircleRect = Rect.zero;

		private Rect[] playedSquircleRect = new Rect[NumberOfRoundsPerTurn];

		/// <summary>
		/// Getters read the fields directly, while setters go through the properties so that each
		/// change refreshes its atoms. Three identifiers come from StyleItemIdentifiers; the rest
		/// are named with StaticString.
		/// </summary>
		private static class Mutators
		{
			public static readonly MutatorSet<BattleTurnCapsuleWidget, Color> BackgroundColor = new MutatorSet<BattleTurnCapsuleWidget, Color>(StyleItemIdentifiers.BackgroundColor, (BattleTurnCapsuleWidget t) => t.backgroundColor, delegate(BattleTurnCapsuleWidget t, Color v)
			{
				t.BackgroundColor = v;
			});

			public static readonly MutatorSet<BattleTurnCapsuleWidget, Color> BorderColor = new MutatorSet<BattleTurnCapsuleWidget, Color>(StyleItemIdentifiers.BorderColor, (BattleTurnCapsuleWidget t) => t.borderColor, delegate(BattleTurnCapsuleWidget t, Color v)
			{
				t.BorderColor = v;
			});

			public static readonly MutatorSet<BattleTurnCapsuleWidget, float> BorderThickness = new MutatorSet<BattleTurnCapsuleWidget, float>(StyleItemIdentifiers.BorderThickness, (BattleTurnCapsuleWidget t) => t.borderThickness, delegate(BattleTurnCapsuleWidget t, float v)
			{
				t.BorderThickness = v;
			});

			public static readonly MutatorSet<BattleTurnCapsuleWidget, float> CornerRadius = new MutatorSet<BattleTurnCapsuleWidget, float>(StyleItemIdentifiers.CornerRadius, (BattleTurnCapsuleWidget t) => t.cornerRadius, delegate(BattleTurnCapsuleWidget t, float v)
			{
				t.CornerRadius = v;
			});

			public static readonly MutatorSet<BattleTurnCapsuleWidget, Color> CurrentBorderColor = new MutatorSet<BattleTurnCapsuleWidget, Color>(new StaticString("CurrentBorderColor"), (BattleTurnCapsuleWidget t) => t.currentBorderColor, delegate(BattleTurnCapsuleWidget t, Color v)
			{
				t.CurrentBorderColor = v;
			});

			public static readonly MutatorSet<BattleTurnCapsuleWidget, float> CurrentCornerRadius = new MutatorSet<BattleTurnCapsuleWidget, float>(new StaticString("CurrentCornerRadius"), (BattleTurnCapsuleWidget t) => t.currentCornerRadius, delegate(BattleTurnCapsuleWidget t, float v)
			{
				t.CurrentCornerRadius = v;
			});

			public static readonly MutatorSet<BattleTurnCapsuleWidget, Color> PlayedColor = new MutatorSet<BattleTurnCapsuleWidget, Color>(new StaticString("PlayedColor"), (BattleTurnCapsuleWidget t) => t.playedColor, delegate(BattleTurnCapsuleWidget t, Color v)
			{
				t.PlayedColor = v;
			});
		}
	}
}
