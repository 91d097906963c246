/*
 * Exposes an empire banner's current number of gained era stars as a fixed-point value.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI
{
	public interface IEmpireBanner
	{
		FixedPoint CurrentNumberOfGainedEraStars { get; }
	}
}
