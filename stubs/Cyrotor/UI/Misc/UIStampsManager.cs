// Stand-in for the maker's UI stamps manager: finds components by their stamp key and tags.
using System;
using System.Collections.Generic;

namespace Cyrotor.UI
{
	public interface IUIStampsService
	{
		void FindStamps(StaticString stamp, ref List<UIComponent> results);

		void FindStamps(StaticString stamp, StaticString tag, ref List<UIComponent> results);
	}

	public class UIStampsManager : IUIStampsService
	{
		private static UIStampsManager instance;

		public event Action<int, bool> StampRegistrationChanged;

		public event Action<int, StaticString, bool> StampTagsChanged;

		public event Action<int> StampTagsCleared;

		public static UIStampsManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UIStampsManager();
				}

				return instance;
			}
		}

		public void FindStamps(StaticString stamp, ref List<UIComponent> results)
		{
			this.FindStamps(stamp, (StaticString[])null, ref results);
		}

		public void FindStamps(StaticString stamp, StaticString tag, ref List<UIComponent> results)
		{
			this.FindStamps(stamp, StaticString.IsNullOrEmpty(tag) ? null : new StaticString[] { tag }, ref results);
		}

		public void FindStamps(StaticString stamp, StaticString[] tags, ref List<UIComponent> results)
		{
			if (results == null)
			{
				results = new List<UIComponent>();
			}

			foreach (UIComponent component in UnityEngine.Object.FindObjectsOfType<UIComponent>(true))
			{
				if (component.Stamp.Key == stamp && UIStampsManager.HasAllTags(ref component.Stamp, tags))
				{
					results.Add(component);
				}
			}
		}

		public void FindStamps(int keyGuid, ref List<UIComponent> results)
		{
			if (results == null)
			{
				results = new List<UIComponent>();
			}

			foreach (UIComponent component in UnityEngine.Object.FindObjectsOfType<UIComponent>(true))
			{
				if (component.Stamp.KeyGuid == keyGuid)
				{
					results.Add(component);
				}
			}
		}

		public bool TryFindStampData(int registrationId, out StaticString key, out StaticString[] tags)
		{
			foreach (UIComponent component in UnityEngine.Object.FindObjectsOfType<UIComponent>(true))
			{
				if (component.Stamp.RegistrationId == registrationId)
				{
					key = component.Stamp.Key;
					tags = component.Stamp.GetTags();
					return true;
				}
			}

			key = null;
			tags = new StaticString[0];
			return false;
		}

		public bool ContainsAnyTags(int registrationId, StaticString[] tags)
		{
			if (tags == null || !this.TryFindStampData(registrationId, out StaticString _, out StaticString[] stampTags))
			{
				return false;
			}

			foreach (StaticString tag in tags)
			{
				if (Array.IndexOf(stampTags, tag) >= 0)
				{
					return true;
				}
			}

			return false;
		}

		internal static void NotifyTagChanged(int keyGuid, StaticString tag, bool added)
		{
			instance?.StampTagsChanged?.Invoke(keyGuid, tag, added);
		}

		private static bool HasAllTags(ref UIStamp stamp, StaticString[] tags)
		{
			if (tags == null)
			{
				return true;
			}

			foreach (StaticString tag in tags)
			{
				if (!stamp.HasTag(tag))
				{
					return false;
				}
			}

			return true;
		}
	}
}
