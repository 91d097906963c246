// Stand-in for the maker's UI panel: a container with its audio controller, refreshed after it is shown and once a frame while dirty.
using Cyrotor.UI.Audio;

namespace Cyrotor.UI.Windows
{
	public class UIPanel : UIContainer
	{
		private AudioController audioController = new AudioController();

		public AudioController AudioController
		{
			get
			{
				return this.audioController;
			}
		}

		public void SetAudioProfile(AudioProfile audioProfile)
		{
			this.audioController.Profile = audioProfile;
		}

		internal void UpdatePanel()
		{
			this.SpecificUpdate();
		}

		protected new virtual void SpecificUpdate()
		{
			this.RefreshIfDirty();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.Dirtyfy();
		}

		private void LateUpdate()
		{
			this.RefreshIfDirty();
		}
	}
}
