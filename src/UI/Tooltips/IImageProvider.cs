/*
 * Exposes one read-only UI texture through its Image property.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IImageProvider
	{
		UITexture Image { get; }
	}
}
