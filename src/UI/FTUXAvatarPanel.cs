/*
 * Panel of a first-run flow that embeds an avatar preview and an avatar editor panel, both created
 * from prefab references. PostLoad instantiates them once, post-loads the preview, and then
 * post-loads the editor, which receives the preview. Showing and hiding this panel shows and hides
 * the editor and attaches or detaches its save event, which sets the avatar through the client.
 * The previous button goes back directly unless the editor declines to leave, in which case a
 * confirmation modal offers cancel or discard.
 */
using System.Collections;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using Cyrotor;

namespace Cyrotor.Mercury.UI
{
	public class FTUXAvatarPanel : UIShowable
	{
		[SerializeField]
		private UIButton previousButton = null;

		[Header("Avatar Preview")]

		[SerializeField]
		private UITransform avatarEditorPreviewContainer = null;
		[SerializeField]
		private PrefabReference avatarEditorPreviewPrefab = null;

		[Header("Avatar Editor")]

		[SerializeField]
		private UITransform avatarEditorPanelContainer = null;
		[SerializeField]
		private PrefabReference avatarEditorPanelPrefab = null;

		private IFTUXScreen client = null;

		private ProfileScreenAvatarEditorPreview avatarEditorPreview = null;
		private ProfileScreenAvatarEditorPanel avatarEditorPanel = null;

		public IEnumerator PostLoad(IFTUXScreen client)
		{
			this.client = client;

			// Instances are created only when missing, so a repeated PostLoad reuses them and only
			// post-loads them again.
			if (this.avatarEditorPreview == null)
			{
				this.avatarEditorPreview = avatarEditorPreviewContainer.InstantiateChild(this.avatarEditorPreviewPrefab.Transform).GetComponent<ProfileScreenAvatarEditorPreview>();
				this.avatarEditorPreview.LoadIfNecessary();
			}

			if (this.avatarEditorPanel == null)
			{
				this.avatarEditorPanel = avatarEditorPanelContainer.InstantiateChild(this.avatarEditorPanelPrefab.Transform).GetComponent<ProfileScreenAvatarEditorPanel>();
				this.avatarEditorPanel.LoadIfNecessary();
			}

			// The preview is post-loaded first, and the editor panel is then given it.
			yield return this.avatarEditorPreview.DoPostLoad();
			yield return this.avatarEditorPanel.DoPostLoad(avatarEditorPreview, true);
		}

		/// <summary>
		/// Expects PostLoad to have run; clearing the references makes the next PostLoad
		/// instantiate new views.
		/// </summary>
		public void PreUnload()
		{
			this.avatarEditorPreview.PreUnload();
			this.avatarEditorPanel.PreUnload();

			this.avatarEditorPreview = null;
			this.avatarEditorPanel = null;
			this.client = null;
		}

		protected override void Load()
		{
			this.previousButton.LoadIfNecessary();

			base.Load();

			this.previousButton.LeftClick += PreviousButton_LeftClick;
		}
		
		protected override void Unload()
		{
			this.previousButton.LeftClick -= PreviousButton_LeftClick;

			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			this.avatarEditorPanel.Show(instant);
			// Subscribed on show and removed on hide, so each show adds exactly one handler.
			this.avatarEditorPanel.OnAvatarSave += SaveAvatar;
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			this.avatarEditorPanel.OnAvatarSave -= SaveAvatar;
			this.avatarEditorPanel.Hide(instant);
		}

		private void SaveAvatar()
		{
			client.SetAvatar();
		}

		private void PreviousButton_LeftClick(IUIButton source)
		{
			// RequestLeaveMenu also hands out a discard callback, which is used only in the
			// confirmation path.
			if (this.avatarEditorPanel.RequestLeaveMenu(out _, out System.Action discardCallback))
			{
				this.client.RequestPrevious();
				return;
			}

			MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
			{
				Title = "%AvatarEditorExitConfirmationTitle",
				Description = Utils.TextUtils.Localize("%AvatarEditorExitConfirmationDescription", false),
				Buttons = new MessageBoxButton.Data[]
				{
					// Cancel
					new MessageBoxButton.Data(
						choice: MessageBox.Choice.Cancel,
						onClick: null,
						isDismiss: true
					),
					// Discard and close
					new MessageBoxButton.Data(
						choice: MessageBox.Choice.DiscardAndClose,
						onClick: () =>
						{
							// Discards the editor's changes through the callback before going
							// back.
							discardCallback.Invoke();
							this.client.RequestPrevious();
							return true;
						},
						isDismiss: false
					)
				}
			});
		}
	}
}
