/*
 * Displays one state share entry as a title and a description, visible while bound and hidden once
 * unbound, and orders entries by their calculated priority.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Renderers;
using Cyrotor.UI;
using System;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	public class StateShareInfoItem : UIComponent, IComparable
	{
		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UILabel descriptionLabel;

		private StateShareInfo stateShareScreenInfo;

		public bool PublisherEvent
		{
			get;
			private set;
		}

		/// <summary>
		/// PublisherEvent records which pool the screen returns this item to.
		/// </summary>
		public void Bind(ref StateShareInfo stateShareInfo, bool publisherEvent = false)
		{
			stateShareScreenInfo = stateShareInfo;
			PublisherEvent = publisherEvent;
			titleLabel.Text = stateShareInfo.Title;
			descriptionLabel.Text = stateShareInfo.Description;
			base.UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			base.UITransform.VisibleSelf = false;
		}

		int IComparable.CompareTo(object obj)
		{
			// obj must be a non-null StateShareInfoItem. Otherwise the cast or the field access
			// throws.
			StateShareInfoItem otherItem = (StateShareInfoItem)obj;
			return stateShareScreenInfo.CalculatedPriority.CompareTo(otherItem.stateShareScreenInfo.CalculatedPriority);
		}
	}
}
