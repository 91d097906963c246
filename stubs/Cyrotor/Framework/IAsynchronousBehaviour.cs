// Stand-in for the framework's contract of objects started and shut down over several frames.
using System.Collections;

namespace Cyrotor.Framework
{
	public interface IAsynchronousBehaviour
	{
		IEnumerator DoStart();

		IEnumerator DoShutdown();
	}
}
