// Stand-in for the framework's game base.
using System.Collections;

namespace Cyrotor.Framework.Game
{
	public class Game
	{
		public bool IsStarted { get; private set; }

		public virtual IEnumerator DoStart()
		{
			this.IsStarted = true;
			yield break;
		}

		public virtual IEnumerator DoShutdown()
		{
			this.IsStarted = false;
			yield break;
		}
	}
}
