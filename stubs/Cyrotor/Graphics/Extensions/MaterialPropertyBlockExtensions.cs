// Stand-in for the graphics layer's helpers that set material properties by shader string.
using UnityEngine;

namespace Cyrotor.Graphics.Extensions
{
	public static class MaterialPropertyBlockExtensions
	{
		public static void SetColor(this MaterialPropertyBlock block, ref ShaderString name, ref Color value)
		{
			block.SetColor(name.Name, value);
		}
	}
}
