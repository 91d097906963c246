// Stand-in for the maker's UI panel: a showable that refreshes when made dirty.
using Cyrotor.UI.Audio;

namespace Cyrotor.UI.Windows
{
	public class UIPanel : UIShowable
	{
		private bool dirty;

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

		public bool IsDirty
		{
			get
			{
				return this.dirty;
			}
		}

		public void Dirtyfy()
		{
			this.dirty = true;
		}

		public void RefreshNow()
		{
			this.dirty = false;
			this.Refresh();
		}

		internal void UpdatePanel()
		{
			this.SpecificUpdate();
		}

		protected new virtual void SpecificUpdate()
		{
			if (this.dirty && this.Shown)
			{
				this.RefreshNow();
			}
		}

		protected virtual void Refresh()
		{
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.RefreshNow();
		}
	}
}
