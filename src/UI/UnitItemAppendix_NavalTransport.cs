/*
 * Appendix that shows the empire's naval transport, with a class picto and a tooltip, for a land
 * unit at sea. Refresh reads the unit's empire entry in the game snapshot, decides visibility, and
 * rebuilds the tooltip data only when the transport name or empire changed since the last build.
 * Bind sets the picto and binds the tooltip once to a private target object that Refresh then
 * fills in place. Unbind clears that target and the cache so the next Refresh rebuilds. Unlike the
 * other appendices, it follows the item's tooltip anchor.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
	public class UnitItemAppendix_NavalTransport : UIComponent, IUnitItemAppendix
	{
		UITransform IUnitItemAppendix.UITransform => UITransform;

		public void Refresh(ref Cyrotor.Mercury.Interop.UnitInfo unitInfo)
		{
			// Indexes by the unit's empire, so EmpireIndex must be a valid index into EmpireInfo.
			ref Cyrotor.Mercury.Interop.EmpireInfo empireInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)unitInfo.EmpireIndex];
			
			// Needs all three conditions: a land unit definition, at sea, and a non-empty
			// transport name. A unit whose definition is not a land unit never shows it.
			bool visible = (Utils.GameUtils.GetConstructibleDefinition<Cyrotor.Mercury.Data.Simulation.UnitDefinition>(unitInfo.UnitDefinitionName) is LandUnitDefinition) && unitInfo.AtSea && !StaticString.IsNullOrEmpty(empireInfo.NavalTransportName);
			
			UITransform.VisibleSelf = visible;
			
			if (visible == false)
				return;
			
			// The tooltip target already holds data for this transport and empire, so nothing is
			// rebuilt.
			if (previousNavalTransportDefinitionName == empireInfo.NavalTransportName && empireIndex == unitInfo.EmpireIndex)
				return;
			
			UnitDefinition navalTransportDefinition = Utils.GameUtils.GetConstructibleDefinition<UnitDefinition>(empireInfo.NavalTransportName);
			
			ConstructibleUIMapper uiMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(empireInfo.NavalTransportName);
			
			// Without a mapper, the tooltip shows error text and no image, and the description
			// names the transport.
			if (uiMapper != null)
			{
				this.tooltipTarget.Title = uiMapper.Title;
				this.tooltipTarget.Description = uiMapper.Description;
				this.tooltipTarget.Image = uiMapper.GetImage(Helpers.DataUtils.ImageSize.Tooltip);
			}
			else
			{
				this.tooltipTarget.Title = Utils.TextUtils.ErrorText("Missing UIMapper'");
				this.tooltipTarget.Description = Utils.TextUtils.ErrorText("Missing UIMapper for Unit Definition: '" + empireInfo.NavalTransportName.ToString() + "'.");
				this.tooltipTarget.Image = Cyrotor.UI.UITexture.None;
			}

			// Debug info carries the raw definition name in both branches.
			this.tooltipTarget.DebugInfo = empireInfo.NavalTransportName.ToString();
			this.tooltipTarget.EmpireIndex = unitInfo.EmpireIndex;
			this.tooltipTarget.ConstructibleDefinition = navalTransportDefinition;
			
			this.previousNavalTransportDefinitionName = empireInfo.NavalTransportName;
			this.empireIndex = empireInfo.EmpireIndex;
		}
		
		public void Bind(UnitItem2 unitItem)
		{
			this.unitItem = unitItem;

			UIMapper uiMapper = Utils.DataUtils.GetUIMapper(UnitClassNavalTransport);
			navalTransportClassPicto.Texture = uiMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small) ?? UITexture.White;
			
			// Binding this same target instance means later field changes from Refresh reach the
			// tooltip without rebinding.
			this.navalTransportTooltip.Bind(TooltipUtils.Constructible, this.tooltipTarget, this.tooltipTarget);
		}
		
		public void Unbind()
		{
			unitItem = null;
			
			this.tooltipTarget.Clear();
			this.navalTransportTooltip.Unbind(true);
			
			// Resetting the cache forces the next Refresh to rebuild the tooltip data.
			this.previousNavalTransportDefinitionName = Cyrotor.StaticString.Empty;
			this.empireIndex = -1;
		}

		public void SetTooltipAnchorFromUnitItem(UITransform anchor)
		{
			this.navalTransportTooltip.Anchor = anchor;
		}
		
		#region MonoBehaviour

		[System.NonSerialized]
		private TooltipTarget tooltipTarget = new TooltipTarget();
		
		private int empireIndex = -1;
		private StaticString previousNavalTransportDefinitionName = StaticString.Empty;
		
		void IUnitItemAppendix.LoadIfNecessary()
		{
			base.LoadIfNecessary();
		}

		#endregion
		
		#region SerializeField

		[UnityEngine.SerializeField]
		private UIAbstractImage navalTransportClassPicto;
		[UnityEngine.SerializeField]
		private UITooltip navalTransportTooltip;

		#endregion
		
		#region Private Variables

		private UnitItem2 unitItem;

		#endregion

		#region Nested Types
		
		/// <summary>
		/// Mutable tooltip data that the tooltip reads through explicit interface members. Clear
		/// sets the image to None, the empire to -1 and the definition to null before calling the
		/// base Clear.
		/// </summary>
		private class TooltipTarget : TitleAndDescription, IImageProvider, IEmpireIndexProvider, IConstructibleDefinitionProvider
		{
			public UITexture Image;
			public int EmpireIndex;
			public ConstructibleDefinition ConstructibleDefinition;
			
			#region TitleAndDescription
			
			override public void Clear()
			{
				this.Image = UITexture.None;
				this.EmpireIndex = -1;
				this.ConstructibleDefinition = null;
				
				base.Clear();
			}
			
			#endregion
			
			#region IImageProvider implementation
			
			UITexture IImageProvider.Image => Image;
			
			#endregion
			
			#region IEmpireIndexProvider implementation
			
			int IEmpireIndexProvider.EmpireIndex => EmpireIndex;
			
			#endregion
			
			#region IConstructibleDefinitionProvider
			
			ConstructibleDefinition IConstructibleDefinitionProvider.ConstructibleDefinition => ConstructibleDefinition;
			
			#endregion
		}

		#endregion

		#region Private Datas
		
		/// <summary>
		/// Key looked up in Bind for the naval transport class picto.
		/// </summary>
		private static readonly Cyrotor.StaticString UnitClassNavalTransport = new Cyrotor.StaticString("UnitClass_NavalTransport");
		
		#endregion
	}
}
