/*
 * Serializable pairing of a material name with a MecanimEvent.VFXEntry.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct MaterialVFX
	{
		public string Material;

		public MecanimEvent.VFXEntry Vfx;
	}
}
