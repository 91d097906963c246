/*
 * Keeps the overlay camera's GameObject active while at least one caller holds a request on it.
 * Tags act as case-insensitive reference keys. Activating adds each non-empty tag once and turns
 * the camera on if any tag is held. Deactivating removes the given tags and turns the camera off
 * only when none remain.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury
{
	public class OverlayCamera : MonoBehaviour
	{
		/// <summary>
		/// Held tags, lower-cased with ToLowerInvariant, so "Menu" and "menu" count as one.
		/// Duplicates are skipped, so a single release clears a tag however many times it was set.
		/// </summary>
		private List<string> tags = new List<string>();

		[SerializeField]
		private Camera overlayCamera;

		public void SetActive(bool value, params string[] tags)
		{
			if (value)
			{
				if (tags != null)
				{
					for (int i = 0; i < tags.Length; i++)
					{
						string tag = tags[i];
						if (!string.IsNullOrEmpty(tag))
						{
							string lowerCaseTag = tag.ToLowerInvariant();
							if (!this.tags.Contains(lowerCaseTag))
							{
								this.tags.Add(lowerCaseTag);
							}
						}
					}
				}
				// Calling SetActive(true) with no usable tags while none are held leaves the
				// camera untouched, but SetActive(false) with an empty set always deactivates it.
				if (this.tags.Count != 0)
				{
					overlayCamera.gameObject.SetActive(true);
				}
				return;
			}
			if (tags != null)
			{
				for (int j = 0; j < tags.Length; j++)
				{
					string releasedTag = tags[j];
					if (!string.IsNullOrEmpty(releasedTag))
					{
						string lowerCaseTag = releasedTag.ToLowerInvariant();
						this.tags.Remove(lowerCaseTag);
					}
				}
			}
			if (this.tags.Count == 0)
			{
				overlayCamera.gameObject.SetActive(false);
			}
		}

		protected virtual void Awake()
		{
			if (overlayCamera == null)
			{
				// Falls back to a Camera on the same GameObject when none was assigned in the
				// inspector.
				overlayCamera = GetComponent<Camera>();
			}
		}
	}
}
