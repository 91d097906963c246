// Stand-in for the game's interop snapshot base: holds the presentation data that is set (blank until then) and raises its change event.
namespace Cyrotor.Mercury.Interop
{
	using System;

	public abstract partial class Snapshot
	{
		public Action PresentationDataChanged;

		public bool Enabled { get; set; }

		public bool HasBeenRefreshedSinceStarted { get; protected set; }

		public bool IsActive { get; protected set; }

		public virtual void Start()
		{
			this.IsActive = true;
			this.Enabled = true;
			this.HasBeenRefreshedSinceStarted = false;
		}

		public virtual void Stop()
		{
			this.IsActive = false;
			this.Enabled = false;
		}

		public void NotifyPresentationDataChanged()
		{
			this.PresentationDataChanged?.Invoke();
		}

		public class Data
		{
		}
	}

	public abstract partial class Snapshot<TData> : Snapshot where TData : Snapshot.Data
	{
		private TData presentationData;

		public TData PresentationData
		{
			get
			{
				return this.presentationData ??= (TData)Activator.CreateInstance(typeof(TData), true);
			}
		}

		public void SetPresentationData(TData data)
		{
			this.presentationData = data;
			this.HasBeenRefreshedSinceStarted = true;
			this.NotifyPresentationDataChanged();
		}
	}
}
