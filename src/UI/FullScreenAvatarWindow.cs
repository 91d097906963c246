/*
 * Shows the local player's avatar in a full screen window. The avatar service is obtained during
 * PostLoad. Each show resolves the local avatar id, gets or creates its depiction in the outgame
 * theater, binds the renderer and places the avatar on screen. Hiding unbinds the renderer again.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor.Framework;
	using Cyrotor.Mercury.Avatar;
	using Cyrotor.Mercury.PlayerProfile;
	using Cyrotor.Mercury.Terrain.Avatar;
	using Cyrotor.UI.Windows;
	using Cyrotor.Mercury.UI.Renderers;
	using System.Collections;

	using UI = Cyrotor.UI;
	using Renderers = Cyrotor.UI.Renderers;
	using UnityEngine;

	public class FullScreenAvatarWindow : UIWindow	
	{
		[SerializeField]
		private AvatarPortraitRenderer avatarRenderer;

		/// <summary>
		/// The screen placement passed to SetPositionInScreen, together with controlPointLocalPos
		/// and avatarDepth.
		/// </summary>
		[SerializeField]
		private Vector2 avatarScreenPosition = new Vector2(0.7f, 0.5f);

		[SerializeField]
		private float avatarDepth = 1.4f;

		[SerializeField]
		private Vector2 controlPointLocalPos = new Vector2(0, 1.36f);

		private IAvatarService avatarService;
		private AvatarDepiction avatarDepiction;
		private AvatarId avatarId;

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			yield return Services.DoWaitForBindService<IAvatarService>((service) =>
			{
				avatarService = service;
			});
		}

		protected override void PreUnload()
		{
			avatarService = null;

			base.PreUnload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			
			IPlayerProfileService profileService = Services.GetService<IPlayerProfileService>();

			this.avatarId = profileService.PlayerProfileSummary.LocalData.LocalAvatarId;
			// Without an allocated id the window still shows but nothing is bound, and OnEndHide
			// then skips the unbind.
			if (!this.avatarId.Allocated)
			{
				Diagnostics.LogError("Failed to get the local player avatar.");
				return;
			}

			// Relies on avatarService having been set during PostLoad.
			this.avatarDepiction = this.avatarService.GetOrCreateAvatarDepiction(this.avatarId, this.avatarService.OutgameTheaterName);
			this.avatarRenderer.Bind(this.avatarDepiction);

			this.RefreshAvatarPositionInScreen();
		}

		protected override void OnEndHide(bool instant)
		{
			this.avatarDepiction = null;

			if (this.avatarId.Allocated)
				this.avatarRenderer.Unbind();
			
			base.OnEndHide(instant);
		}

		private void RefreshAvatarPositionInScreen()
		{
			this.avatarDepiction.SetPositionInScreen(this.avatarScreenPosition, this.controlPointLocalPos, this.avatarDepth);
		}
	}
}
