// Stand-in for the maker's UI transform: the form of its child reservation that names its arguments otherwise.
using UnityEngine;

namespace Cyrotor.UI
{
	public static class UITransformExtensions
	{
		public static void ReserveChildren(this UITransform uiTransform, int reserveAmount, Transform originalTransform, string prefix = "Item")
		{
			uiTransform.ReserveChildren(reserveAmount, originalTransform, prefix);
		}
	}
}
