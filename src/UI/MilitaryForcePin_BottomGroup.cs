/*
 * Keeps at most one pustule item per value of an enum, showing or hiding each one according to a
 * client that decides visibility from an info struct and that also supplies and takes back the
 * items. Bind must run first, because it sizes the per-value slot array from the enum. Refresh
 * then walks the values in the order Enum.GetValues returns them, and Clear or Unbind end the
 * cycle.
 */
using System;
using UnityEngine;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	public class MilitaryForcePin_BottomGroup<TInfo, TEnum> : UIShowable where TInfo : struct where TEnum : Enum
	{
		public interface IClient
		{
			bool ShouldShowPustule(ref TInfo info, TEnum value);

			MilitaryForcePin_PustuleItem GetOrCreatePustule();

			void ReleasePustule(MilitaryForcePin_PustuleItem item);
		}

		[SerializeField]
		private float maximumNumberOfPustule = 4f;

		/// <summary>
		/// Slot i holds the item shown for allEnumValues[i], or null when that value has none.
		/// </summary>
		private MilitaryForcePin_PustuleItem[] itemPerType;

		private TEnum[] allEnumValues;

		private IClient client;

		public void Bind(IClient client)
		{
			allEnumValues = (TEnum[])Enum.GetValues(typeof(TEnum));
			itemPerType = new MilitaryForcePin_PustuleItem[allEnumValues.Length];
			this.client = client;
		}

		public void Unbind()
		{
			allEnumValues = null;
			itemPerType = null;
			client = null;
		}

		public void Refresh(ref TInfo armyInfo)
		{
			int requestedCount = 0;
			int itemCount = itemPerType.Length;
			for (int i = 0; i < itemCount; i++)
			{
				TEnum enumValue = allEnumValues[i];
				MilitaryForcePin_PustuleItem militaryForcePin_PustuleItem = itemPerType[i];
				bool shouldShow = client.ShouldShowPustule(ref armyInfo, enumValue);
				if (shouldShow)
				{
					requestedCount++;
					// The cap is counted in enum order. With the default of 4 and five values
					// wanted, the fifth is refused with a warning, and any item it already had is
					// released below.
					if ((float)requestedCount > maximumNumberOfPustule)
					{
						Diagnostics.LogWarning($"Trying to show new {enumValue} pustule but the maximum number of pustule shown is reached for {((UnityEngine.Object)base.gameObject).name}");
						shouldShow = false;
					}
				}
				if (shouldShow)
				{
					// An item that is already shown is kept as is. Only empty slots get a new
					// item, bound to their value.
					if ((UnityEngine.Object)militaryForcePin_PustuleItem == (UnityEngine.Object)null)
					{
						militaryForcePin_PustuleItem = client.GetOrCreatePustule();
						militaryForcePin_PustuleItem.Bind(enumValue);
						militaryForcePin_PustuleItem.Show(instant: false);
						itemPerType[i] = militaryForcePin_PustuleItem;
					}
				}
				else if ((UnityEngine.Object)militaryForcePin_PustuleItem != (UnityEngine.Object)null)
				{
					itemPerType[i] = null;
					militaryForcePin_PustuleItem.Hide(instant: false);
					militaryForcePin_PustuleItem.Unbind();
					client.ReleasePustule(militaryForcePin_PustuleItem);
				}
			}
		}

		public void Clear()
		{
			int itemCount = itemPerType.Length;
			for (int i = 0; i < itemCount; i++)
			{
				MilitaryForcePin_PustuleItem militaryForcePin_PustuleItem = itemPerType[i];
				if ((UnityEngine.Object)militaryForcePin_PustuleItem != (UnityEngine.Object)null)
				{
					militaryForcePin_PustuleItem.Hide(instant: false);
					militaryForcePin_PustuleItem.Unbind();
					client.ReleasePustule(militaryForcePin_PustuleItem);
				}
			}
			// Nulls every slot so that a later Refresh creates fresh items instead of reusing
			// released ones.
			Array.Clear(itemPerType, 0, itemCount);
		}
	}
}
