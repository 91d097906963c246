/*
 * Contract whose interaction reset runs as an enumerator, so it can be driven step by step.
 */
using System.Collections;

namespace Cyrotor.Mercury.UI
{
	public interface IResetInteraction
	{
		IEnumerator ResetInteraction();
	}
}
