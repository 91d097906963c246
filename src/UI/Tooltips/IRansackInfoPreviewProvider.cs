/*
 * Exposes one read-only ransack info preview from the interop namespace.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IRansackInfoPreviewProvider
	{
		RansackInfoPreview RansackInfoPreview { get; }
	}
}
