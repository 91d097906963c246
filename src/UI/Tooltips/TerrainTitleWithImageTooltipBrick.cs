/*
 * Fills an asynchronous tooltip header for the highlighted tile, using a title and, when there is
 * one, artwork. Bind runs the same cursor and exploration checks as the plain terrain header and
 * then starts a world position evaluation through the effect mapper service. BindRequestedData
 * turns that result into content through TryFindContent. It shows either the with-artwork or the
 * without-artwork group and sizes the brick to the visible one. In god mode, debug text is
 * appended and the label's line limit is replaced. Load records the designed limit so it can be
 * restored afterwards.
 */
using Cyrotor.Graphics.Tooltips;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Translations;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class TerrainTitleWithImageTooltipBrick : AsyncTooltipBrick<WorldPositionAsyncOperation>
	{
		[Header("With Artwork")]
		[SerializeField]
		protected UITransform withArtworkGroup;

		[SerializeField]
		protected UIImage artwork;

		[SerializeField]
		protected UILabel withArtworkLabel;

		[Header("Without Artwork")]
		[SerializeField]
		protected UITransform withoutArtworkGroup;

		[SerializeField]
		protected UILabel withoutArtworkLabel;

		/// <summary>
		/// Read from the label in Load, put back whenever god mode is off, and reset in Unload.
		/// </summary>
		private int initialMaximumNumberOfLines;

		public override bool IsHeader
		{
			get
			{
				return true;
			}
		}

		public override void Unbind()
		{
			withArtworkLabel.Text			= string.Empty;
			withoutArtworkLabel.Text		= string.Empty;
			this.artwork.Texture			= UITexture.None;

			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			// A failed base bind stops here, before any asynchronous request is started.
			if (!base.Bind(message, target, context))
			{
				return false;
			}

			if (Presentation.Presentation.PresentationCursorController == null)
			{
				return false;
			}
			if (!Presentation.Presentation.PresentationVisibilityController.IsTileExplored(Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition))
			{
				return false;
			}

			IEffectMapperService effectMapperService = Cyrotor.Framework.Services.GetService<IEffectMapperService>();
			// The operation is tracked with completion and failure callbacks; returning true only
			// means the request was started, not that content exists.
			TrackAsyncOperation(effectMapperService.GetWorldPositionEvaluation(Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition)
														.UponCompletion(OnAsyncOperationCompleted)
														.UponException(OnAsyncOperationFailed)
				);

			return true;
		}

		protected override bool BindRequestedData(WorldPositionAsyncOperation request)
		{
			string tooltipText = string.Empty;
			UITexture tooltipImage = UITexture.None;

			// Fails when no non-empty title was found for the position.
			if (!TryFindContent(request, out tooltipText, out tooltipImage))
			{
				return false;
			}

			bool hasArtwork = tooltipImage.IsDefined;

			withArtworkGroup.VisibleSelf = hasArtwork;
			withoutArtworkGroup.VisibleSelf = !hasArtwork;

			if (hasArtwork)
			{
				artwork.Texture = tooltipImage;
				if (GodMode.Enabled)
				{
					// In god mode the limit is set to 0; the other branch restores the value
					// captured in Load.
					this.withArtworkLabel.MaximumLines = 0;

					string textureAssetPath = this.artwork.TextureRef.AssetPath;
					if (!string.IsNullOrEmpty(textureAssetPath))
					{
						Utils.GameUtils.StringBuilder.Clear();
						Utils.GameUtils.StringBuilder.AppendLine(Utils.TextUtils.Localize(tooltipText, false));
						// Everything from the last '/' onward is kept, slash included; for example
						// "Art/Wonders/Falls" yields "/Falls".
						Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.DebugInfoText(textureAssetPath.Substring(textureAssetPath.LastIndexOf('/'))));
						withArtworkLabel.Text = Utils.GameUtils.StringBuilder.ToString();
					}
				} else
				{
					this.withArtworkLabel.MaximumLines = this.initialMaximumNumberOfLines;
					withArtworkLabel.Text = tooltipText;
				}
			} else
			{
				withoutArtworkLabel.Text = tooltipText;
			}

			// With artwork the brick takes the artwork group's height; otherwise it takes the
			// plain label's text height with margins.
			UITransform.Height = hasArtwork ? withArtworkGroup.Height : this.withoutArtworkLabel.TextHeightWithMargins;

			return true;
		}

		protected override void Load()
		{
			base.Load();
			// Captured after base.Load so the label's designed line limit is recorded before god
			// mode changes it.
			this.initialMaximumNumberOfLines = this.withArtworkLabel.MaximumLines;
		}

		protected override void Unload()
		{
			this.initialMaximumNumberOfLines = 0;
			base.Unload();
		}

		/// <summary>
		/// A natural wonder name is resolved first; a district name, when present and found, then
		/// overwrites the title. A missing UI mapper yields error text and no artwork. A district
		/// that is not an artificial wonder replaces only the title, so any natural wonder artwork
		/// set earlier stays.
		/// </summary>
		private bool TryFindContent(WorldPositionAsyncOperation request, out string title, out UITexture artwork)
		{
			title = string.Empty;
			artwork = UITexture.None;

			if (!StaticString.IsNullOrEmpty(request.NaturalWonderDefinitionName))
			{
				UIMapper naturalWonderMapper = Utils.DataUtils.GetUIMapper(request.NaturalWonderDefinitionName);
				if (naturalWonderMapper != null)
				{
					title = naturalWonderMapper.Title;
					artwork = naturalWonderMapper.GetImage(DataUtils.ImageSize.Tooltip);
				} else
				{
					title = Utils.TextUtils.ErrorText(request.NaturalWonderDefinitionName.ToString());
					artwork = UITexture.None;
				}
			}

			if (!StaticString.IsNullOrEmpty(request.DistrictConstructibleDefinitionName))
			{
				ConstructibleDefinition districtDefinition = Utils.GameUtils.GetConstructibleDefinition(request.DistrictConstructibleDefinitionName);
				if (districtDefinition != null)
				{
					ArtificialWonderDefinition artificialWonderDefinition = districtDefinition as ArtificialWonderDefinition;
					if (artificialWonderDefinition != null)
					{
						UIMapper artificialWonderMapper = Utils.DataUtils.GetUIMapper(artificialWonderDefinition.Name);
						if (artificialWonderMapper != null)
						{
							title = artificialWonderMapper.Title;
							artwork = artificialWonderMapper.GetImage(DataUtils.ImageSize.Tooltip);
						} else
						{
							title = Utils.TextUtils.ErrorText(artificialWonderDefinition.Name.ToString());
							artwork = UITexture.None;
						}
					} else
					{
						title = Utils.DataUtils.GetTitle(districtDefinition.Name);
					}
				}

				// The debug line is appended even when the district definition lookup failed, so
				// the title is non-empty whenever a district name exists.
				if (GodMode.Enabled)
				{
					Utils.GameUtils.StringBuilder.Clear();
					Utils.GameUtils.StringBuilder.AppendLine(Utils.TextUtils.Localize(title, false));
					Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.DebugInfoText(request.DistrictConstructibleDefinitionName.ToString()));
					title = Utils.GameUtils.StringBuilder.ToString();
				}
			}
				// True only when some title was produced.
				return !string.IsNullOrEmpty(title);
		}
	}
}
