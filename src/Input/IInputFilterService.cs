/*
 * CreateFilter returns an int handle that DestroyFilter and SetFilterActive take; the device mask
 * combines InputFilterDeviceMask bits.
 */
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Input
{
	public interface IInputFilterService : IService
	{
		int CreateFilter(InputFilterDeviceMask deviceInputsToBlock, ushort group, ushort priority, bool activate);

		int DestroyFilter(int handle);

		void SetFilterActive(int handle, bool activate);
	}
}
