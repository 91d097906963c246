/*
 * Drives a tile feedback effect at the hex tile under this object's transform, so a feedback setup
 * can be checked in the editor or at runtime. While Started is set, Update turns the position into
 * a tile index and the yaw into an angle, and reloads the definition asset when its guid changes.
 * When any input differs from what was last applied, it stops or replaces the running feedback,
 * and it starts a new one through the presentation controller whenever no handle is held.
 * currentFxIndex is the handle shared by Update, StopOrReplace and Unload, and zero means none is
 * held.
 */
namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor.Framework;
	using Cyrotor.Framework.Asset;
	using Cyrotor.Graphics;
	using Cyrotor.Graphics.Fx;
	using Cyrotor.Mercury.Data.Presentation;
	using Cyrotor.Mercury.Terrain;
	using UnityEngine;

	/// <summary>
	/// Makes Unity call Update, OnEnable and OnDisable in edit mode as well, so the feedback
	/// follows the object while it is moved in the scene view.
	/// </summary>
	[ExecuteInEditMode]
	public class PresentationTileFeedbackTester : LoadableBehaviour
	{
		public PresentationEntityLevelBuildEnums.TileFeedback TileFeedback;

        public PresentationEntityLevelBuildEnums.IconTileFeedback IconTileFeedback;

        public int NumericalValue0;

		public string Id = "Test";

		public bool Started;

		public bool FireAndForget;

		public bool UseReplace;

		/// <summary>
		/// Changing the guid takes effect on the next Update, when LoadTileFeedbackDefinition
		/// compares it against loadedTileFeedbackDefinitionGuid.
		/// </summary>
		public Guid TileFeedbackDefinition
		{
			get
			{
				return this.tileFeedBackDefinition;
			}
			set
			{
				this.tileFeedBackDefinition = value;
			}
		}

		protected override bool ResolveDependencies()
		{
			bool a = base.ResolveDependencies();
			bool b = Presentation.PresentationTileFeedbackController != null;
			bool c = this.LoadTileFeedbackDefinition(true);
			// The non-short-circuit & makes LoadTileFeedbackDefinition run even when an earlier
			// check already failed, so the asset load is started on every resolve attempt.
			return a & b & c;
		}

		protected override void Load()
		{
			// Update later compares this snapshot's text with Id to detect an Id edited in the
			// inspector.
			this.idstaticString = new StaticString(this.Id);
			base.Load();
		}

		protected override void Unload()
		{
			// The running feedback is stopped only when a handle is held. The handle and the
			// cached definition are then cleared, so a later Load starts fresh and fetches the
			// asset again.
			if (this.currentFxIndex != 0 && Presentation.PresentationTileFeedbackController != null)
			{
				Presentation.PresentationTileFeedbackController.StopFeedback(ref this.currentFxIndex, 0f);
			}
			this.currentFxIndex = 0;
			this.loadedTileFeedbackDefinition = null;
			this.loadedTileFeedbackDefinitionGuid = Guid.Null;
			base.Unload();
		}

		protected void Update()
		{
			if (!base.Loaded || Presentation.PresentationTileFeedbackController == null)
			{
				return;
			}
			if (this.Started)
			{
				// Returns early inside when the guid is unchanged and the asset is already loaded,
				// so calling it every frame is cheap.
				this.LoadTileFeedbackDefinition(true);
				// An edited Id stops the feedback registered under the old id and rebuilds the
				// StaticString that the next start passes by ref.
				if (this.idstaticString.ToString() != this.Id)
				{
					Presentation.PresentationTileFeedbackController.StopFeedback(ref this.currentFxIndex, 0f);
					this.idstaticString = new StaticString(this.Id);
				}
				int nextTileIndex;
				float nextAngle;
				this.ComputeInfo(out nextTileIndex, out nextAngle);
				// currentTileIndex and currentNumericalValue0 start at -1, so the first pass
				// counts as a change unless both new values are also -1. The angle is compared
				// exactly, so any rotation at all triggers a restart or replace.
				if (this.currentTileIndex != nextTileIndex || this.currentTileFeedback != this.TileFeedback || this.currentIconTileFeedback != this.IconTileFeedback || this.currentTileFeedbackDefinition != this.loadedTileFeedbackDefinition || this.currentAngle != nextAngle || this.currentNumericalValue0 != this.NumericalValue0)
				{
					this.currentTileIndex = nextTileIndex;
					this.currentTileFeedback = this.TileFeedback;
					this.currentIconTileFeedback = this.IconTileFeedback;
					this.currentTileFeedbackDefinition = this.loadedTileFeedbackDefinition;
					this.currentAngle = nextAngle;
					this.currentNumericalValue0 = NumericalValue0;
					// Runs after the cached fields are updated, because the replace call reads the
					// new tile, angle and definition from them.
					this.StopOrReplace();
				}
				// Skipped when StopOrReplace kept the handle through a replace.
				if (this.currentFxIndex == 0)
				{
					global::Cyrotor.Mercury.Presentation.PresentationTileFeedbackController.OptionsEnum optionsEnum = global::Cyrotor.Mercury.Presentation.PresentationTileFeedbackController.OptionsEnum.None;
					if (this.FireAndForget)
					{
						optionsEnum |= global::Cyrotor.Mercury.Presentation.PresentationTileFeedbackController.OptionsEnum.FireAndForget;
					}
					// With a definition, a request carries the enums and NumericalValue0. Without
					// one, only the TileFeedback enum is passed.
					if (this.currentTileFeedbackDefinition != null)
					{
						AssetReferenceRepositoryRequest assetReferenceRepositoryRequest = default(AssetReferenceRepositoryRequest);
						assetReferenceRepositoryRequest.TileFeedback = this.TileFeedback;
                        assetReferenceRepositoryRequest.IconTileFeedback = this.IconTileFeedback;
                        assetReferenceRepositoryRequest.NumericalValue0 = this.NumericalValue0;
						this.currentFxIndex = Presentation.PresentationTileFeedbackController.StartFeedback(this.currentTileIndex, this.currentAngle, ref this.idstaticString, this.currentTileFeedbackDefinition, ref assetReferenceRepositoryRequest, optionsEnum, 0);
					}
					else
					{
						this.currentFxIndex = Presentation.PresentationTileFeedbackController.StartFeedback(this.currentTileIndex, this.currentAngle, ref this.idstaticString, this.TileFeedback, optionsEnum, 0);
					}
					// A handle of zero or less means the start failed. Clearing Started stops
					// retries every frame until the box is ticked again.
					if (this.currentFxIndex <= 0)
					{
						this.Started = false;
						return;
					}
				}
			}
			else if (this.currentFxIndex > 0)
			{
				// Clearing Started in the inspector stops the running feedback.
				Presentation.PresentationTileFeedbackController.StopFeedback(ref this.currentFxIndex, 0f);
			}
		}

		protected void OnEnable()
		{
			// Loading follows the component's enabled state.
			base.LoadIFN();
		}

		protected override void OnDisable()
		{
			base.UnloadIFN();
		}

		private void StopOrReplace()
		{
			// The return value of the Replace call is ignored, so currentFxIndex keeps the
			// existing handle, and the new feedback is passed as the last argument.
			if (this.UseReplace && this.currentFxIndex != 0)
			{
				if (this.currentTileFeedbackDefinition != null)
				{
					AssetReferenceRepositoryRequest assetReferenceRepositoryRequest = default(AssetReferenceRepositoryRequest);
					assetReferenceRepositoryRequest.TileFeedback = this.TileFeedback;
					assetReferenceRepositoryRequest.IconTileFeedback = this.IconTileFeedback;
                    assetReferenceRepositoryRequest.NumericalValue0 = this.NumericalValue0;
					Presentation.PresentationTileFeedbackController.StartFeedback(this.currentTileIndex, this.currentAngle, ref this.idstaticString, this.currentTileFeedbackDefinition, ref assetReferenceRepositoryRequest, global::Cyrotor.Mercury.Presentation.PresentationTileFeedbackController.OptionsEnum.Replace, this.currentFxIndex);
					return;
				}
				Presentation.PresentationTileFeedbackController.StartFeedback(this.currentTileIndex, this.currentAngle, ref this.idstaticString, this.TileFeedback, global::Cyrotor.Mercury.Presentation.PresentationTileFeedbackController.OptionsEnum.Replace, this.currentFxIndex);
				return;
			}
			else
			{
				Presentation.PresentationTileFeedbackController.StopFeedback(ref this.currentFxIndex, 0f);
			}
		}

		/// <summary>
		/// The x coordinate is first wrapped by the map width so positions past the map edge fall
		/// back into range. The XZ plane position is then converted to offset hex coordinates and a
		/// tile index. The angle is the yaw in degrees.
		/// </summary>
		private void ComputeInfo(out int nextTileIndex, out float nextAngle)
		{
			Transform transform = base.transform;
			Vector3 position = transform.position;
			Vector3 wrappedPosition = TerrainHexagonMath.RemoveCyclicity(Presentation.WorldMapProvider.MapWidth, position);
			Hexagon.OffsetCoords offsetCoords = TerrainHexagonMath.PlanePositionToOffsetHex(new Vector2(wrappedPosition.x, wrappedPosition.z));
			global::Cyrotor.Mercury.WorldPosition worldPosition = new global::Cyrotor.Mercury.WorldPosition(offsetCoords.Column, offsetCoords.Row);
			nextTileIndex = worldPosition.ToTileIndex();
			nextAngle = transform.eulerAngles.y;
		}

		/// <summary>
		/// Returns true when no guid is set, or when the definition is present and, with loadIFN,
		/// fully loaded. A failed load records Guid.Null, which still differs from the requested
		/// guid, so the load is retried on every call. Example: a null guid gives a null definition
		/// and true, while a guid whose asset is missing gives false.
		/// </summary>
		private bool LoadTileFeedbackDefinition(bool loadIFN)
		{
			if (this.loadedTileFeedbackDefinitionGuid != this.tileFeedBackDefinition)
			{
				if (this.tileFeedBackDefinition.IsNull)
				{
					this.loadedTileFeedbackDefinition = null;
					this.loadedTileFeedbackDefinitionGuid = Guid.Null;
				}
				else
				{
					this.loadedTileFeedbackDefinition = AssetDatabase.LoadAsset<TileFeedbackDefinition>(this.tileFeedBackDefinition);
					this.loadedTileFeedbackDefinitionGuid = ((this.loadedTileFeedbackDefinition != null) ? this.tileFeedBackDefinition : Guid.Null);
				}
			}
			bool tileFeedBackDefinition = this.tileFeedBackDefinition.IsNull || this.loadedTileFeedbackDefinition != null;
			// Tests the definition through its implicit conversion to bool rather than a plain
			// null check.
			if (loadIFN && this.loadedTileFeedbackDefinition)
			{
				if (!this.loadedTileFeedbackDefinition.Loaded)
				{
					IFxManager fxManager = RenderContextAccess.GetInstance<IFxManager>(0);
					// The fx manager comes from render context 0.
					this.loadedTileFeedbackDefinition.LoadIFN(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());
				}
				return this.loadedTileFeedbackDefinition.Loaded;
			}
			return tileFeedBackDefinition;
		}

		/// <summary>
		/// A value of -1 means no tile has been applied yet.
		/// </summary>
		[System.NonSerialized]
		private int currentTileIndex = -1;

		[System.NonSerialized]
		private int currentNumericalValue0 = -1;

		/// <summary>
		/// Only this guid is serialized. Every other piece of state is rebuilt at runtime.
		/// </summary>
		[SerializeField]
		[FakeAssetReference(typeof(TileFeedbackDefinition))]
		private Guid tileFeedBackDefinition;

		/// <summary>
		/// Zero means no feedback is held. Otherwise this is the controller's handle, passed by ref
		/// to StopFeedback.
		/// </summary>
		[System.NonSerialized]
		private int currentFxIndex;

		[System.NonSerialized]
		private StaticString idstaticString;

		[System.NonSerialized]
		private PresentationEntityLevelBuildEnums.TileFeedback currentTileFeedback;

        [System.NonSerialized]
        private PresentationEntityLevelBuildEnums.IconTileFeedback currentIconTileFeedback;

        [System.NonSerialized]
		private float currentAngle;

		[System.NonSerialized]
		private TileFeedbackDefinition loadedTileFeedbackDefinition;

		/// <summary>
		/// Kept apart from loadedTileFeedbackDefinition so Update can tell when a reload has
		/// swapped the asset.
		/// </summary>
		[System.NonSerialized]
		private TileFeedbackDefinition currentTileFeedbackDefinition;

		/// <summary>
		/// The guid of the asset actually held, or Guid.Null when none is held or the load failed.
		/// </summary>
		[System.NonSerialized]
		private Guid loadedTileFeedbackDefinitionGuid;
	}
}
