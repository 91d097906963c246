/*
 * Field marker attribute with no data, derived from Unity's PropertyAttribute.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
	public class TransformToStringAttribute : PropertyAttribute
	{
		public TransformToStringAttribute()
		{
		}
	}
}
