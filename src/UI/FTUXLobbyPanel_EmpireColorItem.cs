/*
 * One toggle in the lobby's color list. Bind fills its image from a palette entry and keeps the
 * index and the screen, and switching the toggle sends that index to the screen through
 * SetEmpireColor.
 */
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class FTUXLobbyPanel_EmpireColorItem : UIComponent
	{
		public bool State
		{
			get
			{
				return this.toggle.State;
			}
			set
			{
				this.toggle.State = value;
			}
		}

		public int ColorIndex
		{
			get
			{
				return this.colorIndex;
			}
		}

		public void Bind(PaletteDefinition paletteDefinition, int colorIndex, IFTUXScreen client)
		{
			// Taken by reference from the palette array, so colorIndex must be inside
			// MajorEmpiresColors.
			ref PaletteColor paletteColor = ref paletteDefinition.MajorEmpiresColors[colorIndex];
			OutgameUtils.FillGradientFromPalette(this.colorImage, ref paletteColor);
			this.colorIndex = colorIndex;
			this.client = client;
		}

		public void Unbind()
		{
			// An index of -1 marks the item as unbound, the same value the field starts with.
			this.colorIndex = -1;
			this.client = null;
		}

		protected override void Load()
		{
			this.toggle.LoadIfNecessary();
			base.Load();
			this.toggle.Switch += this.Toggle_Switch;
		}

		protected override void Unload()
		{
			this.toggle.Switch -= this.Toggle_Switch;
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// Reports on every switch, whatever the new state is.
			this.client.SetEmpireColor(this.colorIndex);
		}

		[SerializeField]
		private UIAbstractImage colorImage;

		[SerializeField]
		private UIToggle toggle;

		private int colorIndex = -1;

		private IFTUXScreen client;
	}
}
