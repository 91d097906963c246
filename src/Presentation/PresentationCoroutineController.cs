using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Runs the presentation's coroutines for their owners (battles, previews, panels): a coroutine
	/// runs its first step when it is started, then one step each frame until it finishes, and every
	/// coroutine of an owner can be stopped at once. All of them stop when the presentation shuts
	/// down.
	/// </summary>
	public class PresentationCoroutineController : PresentationController
	{
		private readonly List<CoroutineData> coroutines = new List<CoroutineData>();

		/// <summary>
		/// The number of coroutines still running.
		/// </summary>
		public int Count
		{
			get
			{
				return this.coroutines.Count;
			}
		}

		public override IEnumerator DoStart()
		{
			this.OnPresentationControllerStarting();
			Presentation.PresentationCoroutineController = this;
			this.OnPresentationControllerStarted();
			yield break;
		}

		public override IEnumerator DoShutdown()
		{
			this.StopAllCoroutines();
			Presentation.PresentationCoroutineController = null;
			this.OnPresentationControllerShutdown();
			yield break;
		}

		/// <summary>
		/// Starts a coroutine for owner and runs its first step.
		/// </summary>
		public PresentationCoroutine StartCoroutine(object owner, IEnumerator enumerator)
		{
			PresentationCoroutine coroutine = new PresentationCoroutine(enumerator, this.ExceptionHandler);
			CoroutineData coroutineData = new CoroutineData
			{
				Coroutine = coroutine,
				Owner = owner,
				Frame = UnityEngine.Time.frameCount
			};
			this.coroutines.Add(coroutineData);
			coroutine.Run();
			if (coroutine.IsFinished)
			{
				this.Remove(coroutine);
			}

			return coroutine;
		}

		public PresentationCoroutine StartCoroutine(object owner, Func<IEnumerator> function)
		{
			return this.StartCoroutine(owner, function());
		}

		public PresentationCoroutine StartCoroutine<T>(object owner, Func<T, IEnumerator> function, T parameter)
		{
			return this.StartCoroutine(owner, function(parameter));
		}

		public PresentationCoroutine StartCoroutine<T1, T2>(object owner, Func<T1, T2, IEnumerator> function, T1 parameter1, T2 parameter2)
		{
			return this.StartCoroutine(owner, function(parameter1, parameter2));
		}

		/// <summary>
		/// Stops one coroutine; it is marked finished and its CoroutineStopped action is called.
		/// </summary>
		public void StopCoroutine(PresentationCoroutine coroutine)
		{
			if (coroutine != null && this.Remove(coroutine))
			{
				PresentationCoroutineController.OnStopped(coroutine);
			}
		}

		/// <summary>
		/// Stops every coroutine started for owner.
		/// </summary>
		public void StopCoroutinesFrom(object owner)
		{
			for (int index = this.coroutines.Count - 1; index >= 0; index--)
			{
				if (index < this.coroutines.Count && object.Equals(this.coroutines[index].Owner, owner))
				{
					PresentationCoroutine coroutine = this.coroutines[index].Coroutine;
					this.coroutines.RemoveAt(index);
					PresentationCoroutineController.OnStopped(coroutine);
				}
			}
		}

		/// <summary>
		/// Stops every coroutine.
		/// </summary>
		public void StopAllCoroutines()
		{
			while (this.coroutines.Count > 0)
			{
				PresentationCoroutine coroutine = this.coroutines[this.coroutines.Count - 1].Coroutine;
				this.coroutines.RemoveAt(this.coroutines.Count - 1);
				PresentationCoroutineController.OnStopped(coroutine);
			}
		}

		/// <summary>
		/// True while owner has a coroutine running.
		/// </summary>
		public bool HasCoroutinesFrom(object owner)
		{
			for (int index = 0; index < this.coroutines.Count; index++)
			{
				if (object.Equals(this.coroutines[index].Owner, owner))
				{
					return true;
				}
			}

			return false;
		}

		internal override void OnUpdate()
		{
			base.OnUpdate();
			int frameCount = UnityEngine.Time.frameCount;
			// Coroutines started during this pass wait for the next frame: only those that were
			// there when it began are stepped.
			for (int index = 0, count = this.coroutines.Count; index < count && index < this.coroutines.Count; index++)
			{
				CoroutineData coroutineData = this.coroutines[index];
				if (coroutineData.Frame == frameCount)
				{
					continue;
				}

				coroutineData.Coroutine.Run();
				if (coroutineData.Coroutine.IsFinished && index < this.coroutines.Count && this.coroutines[index].Coroutine == coroutineData.Coroutine)
				{
					this.coroutines.RemoveAt(index);
					index--;
					count--;
				}
			}
		}

		private static void OnStopped(PresentationCoroutine coroutine)
		{
			coroutine.SetIsFinished(true);
			coroutine.CoroutineStopped?.Invoke();
		}

		private bool Remove(PresentationCoroutine coroutine)
		{
			for (int index = 0; index < this.coroutines.Count; index++)
			{
				if (this.coroutines[index].Coroutine == coroutine)
				{
					this.coroutines.RemoveAt(index);
					return true;
				}
			}

			return false;
		}

		private void ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
		}
	}
}
