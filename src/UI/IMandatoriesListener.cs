/*
 * Listener refreshed with the full read-only list of mandatories, or cleared.
 */
using System.Collections.ObjectModel;

namespace Cyrotor.Mercury.UI
{
	public interface IMandatoriesListener
	{
		void Refresh(ReadOnlyCollection<Mandatory> allMandatories);

		void Clear();
	}
}
