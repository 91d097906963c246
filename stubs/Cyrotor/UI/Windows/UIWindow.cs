// Stand-in for the maker's UI window: a panel that a windows group shows and hides; it loads the UI behaviours under it, each before those under it.
using System.Collections;

namespace Cyrotor.UI.Windows
{
	public class UIWindow : UIPanel
	{
		public bool IsWindowLoaded { get; private set; }

		public LoadingState LoadingState { get; private set; }

		public void ShowWindow(bool instant = false)
		{
			this.Show(instant);
		}

		public void HideWindow(bool instant = false)
		{
			this.Hide(instant);
		}

		public void UpdateWindowVisibility(bool visible, bool instant = false)
		{
			this.UpdateVisibility(visible, instant);
		}

		public virtual bool CatchInputEvent(ref InputEvent inputEvent)
		{
			return false;
		}

		public IEnumerator DoPostLoad()
		{
			this.LoadingState = LoadingState.Loading;
			this.LoadIfNecessary();
			UIWindow.LoadChildren(this.transform);
			IEnumerator postLoad = this.PostLoad();
			if (postLoad != null)
			{
				while (postLoad.MoveNext())
				{
					yield return postLoad.Current;
				}
			}

			this.IsWindowLoaded = true;
			this.LoadingState = LoadingState.Loaded;
		}

		public void DoPreUnload()
		{
			if (this.IsWindowLoaded)
			{
				this.PreUnload();
				this.IsWindowLoaded = false;
			}

			this.LoadingState = LoadingState.NotLoaded;

			this.UnloadIfNecessary();
		}

		public virtual IEnumerator OnGameStarted(Cyrotor.Framework.Game.Game game)
		{
			yield break;
		}

		private static void LoadChildren(UnityEngine.Transform transform)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				UnityEngine.Transform child = transform.GetChild(i);
				UIBehaviour[] behaviours = child.gameObject.GetComponents<UIBehaviour>();
				foreach (UIBehaviour behaviour in behaviours)
				{
					behaviour.LoadIfNecessary();
				}
				UIWindow.LoadChildren(child);
			}
		}

		protected virtual IEnumerator PostLoad()
		{
			yield break;
		}

		protected virtual void PreUnload()
		{
		}
	}
}
