/*
 * Shows a scenario definition as a card. Bind looks up the definition's UI mapper and fills the
 * artwork, title and description, falling back to a white texture and error texts when no mapper
 * is found. A hover area shows the overlay on mouse enter and hides it on leave, with handlers
 * attached in Load and removed in Unload.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TGAScenarioCard : UIComponent
	{
		[SerializeField]
		private UIControl hoverArea;

		[SerializeField]
		private UIShowable hoverShowable;

		[SerializeField]
		private UISquircleImage artwork;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UILabel description;

		private GameScenarioDefinition scenarioDefinition;

		public void Bind(GameScenarioDefinition scenarioDefinition)
		{
			this.scenarioDefinition = scenarioDefinition;
			// Bind reads the definition's Name, so a non-null definition must be passed.
			UIMapper uIMapper = Utils.DataUtils.GetUIMapper(((OdinDatatableElement)this.scenarioDefinition).Name);
			artwork.Texture = uIMapper?.GetImage(DataUtils.ImageSize.ScenarioCard) ?? UITexture.White;
			title.Text = uIMapper?.Title ?? Utils.TextUtils.ErrorText(((OdinDatatableElement)this.scenarioDefinition).Name.ToString());
			description.Text = uIMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper for GameScenarioDefinition: '{scenarioDefinition.Name}'.");
		}

		public void Unbind()
		{
			// Only the stored reference is dropped; the labels and artwork keep their last values.
			scenarioDefinition = null;
		}

		protected override void Load()
		{
			hoverArea.LoadIfNecessary();
			base.Load();
			hoverArea.MouseEnter += HoverArea_MouseEnter;
			hoverArea.MouseLeave += HoverArea_MouseLeave;
		}

		protected override void Unload()
		{
			hoverArea.MouseEnter -= HoverArea_MouseEnter;
			hoverArea.MouseLeave -= HoverArea_MouseLeave;
			base.Unload();
		}

		private void HoverArea_MouseEnter(IUIControl hoverArea, Vector2 position)
		{
			hoverShowable.Show();
		}

		private void HoverArea_MouseLeave(IUIControl control, Vector2 position)
		{
			hoverShowable.Hide();
		}
	}
}
