/*
 * Shows a DateTime property as separate date and time labels in the client's local time, and
 * orders date cells by their DateTime values.
 */
using System;
using Cyrotor;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.UI.Boards;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.UI.Boards
{
	public class BoardCellDate : UIBoardReflectionCell<DateTime>
		{
			[SerializeField]
			private UILabel dateLabel;			
			[SerializeField]
			private UILabel timeLabel;
			
			protected override void Refresh()
			{
				base.Refresh();
				// The property value is passed through the distribution service's UTC-to-client
				// conversion, so both labels show the converted time. The date is day/month/year
				// and the time uses a 24-hour clock.
				DateTime localizedDate = Cyrotor.Framework.Services.GetService<IDigitalDistributionService>().ConvertUTCToClientDateTime( GetPropertyValue() );					
				dateLabel.Text = localizedDate.ToString("dd/MM/yyyy");
				timeLabel.Text = localizedDate.ToString("HH:mm");                           
			}

			public override int CompareTo(IUIBoardCell other)
			{
				BoardCellDate cell = other as BoardCellDate;
				if (cell != null)
				{
					DateTime value = GetPropertyValue();
					DateTime otherValue = cell.GetPropertyValue();
					return value.CompareTo(otherValue);
				}
				// A cell that is not a BoardCellDate falls back to the base comparison.
				return base.CompareTo(other);
			}
		}
}
