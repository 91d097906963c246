/*
 * Builds the data a unit tooltip reads. Bind fills the title, description, image and debug text
 * from a UI mapper, and the Refresh overloads then overwrite the title and set the unit's identity
 * from one of four unit info structs. Tooltip code reads the public fields through the explicit
 * provider interface properties, so each field is both the stored value and what the matching
 * interface returns. Clear resets the fields to their empty defaults and then clears the base
 * title and description, so the object can be reused.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor;
    using Cyrotor.UI;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.UI.Helpers;
    using Cyrotor.Mercury.UI.Tooltips;

    public class UnitItemTooltipTarget : TitleAndDescription, IImageProvider, IEmpireIndexProvider, IConstructibleDefinitionProvider, IUnitGUIDProvider, IUnitPreviewProvider, IUnitAdditionalInformationProvider
    {
        // FIELDS -----------------------------------------------------------------
        public UITexture Image;
        public int EmpireIndex;
        /// <summary>
        /// Apart from Clear, no method here assigns this field or ShowUnitPreviewBrick, so callers
        /// set them directly.
        /// </summary>
        public ConstructibleDefinition ConstructibleDefinition;
        public SimulationEntityGUID UnitGUID;
        public bool ShowUnitPreviewBrick;
        public bool UnitAtSea;
        // PUBLIC PROPERTIES ------------------------------------------------------
        UITexture IImageProvider.Image => Image;
        int IEmpireIndexProvider.EmpireIndex => EmpireIndex;
        ConstructibleDefinition IConstructibleDefinitionProvider.ConstructibleDefinition => ConstructibleDefinition;
        SimulationEntityGUID IUnitGUIDProvider.UnitGUID => UnitGUID;
        bool IUnitPreviewProvider.ShowUnitPreviewBrick => ShowUnitPreviewBrick;
        bool IUnitAdditionalInformationProvider.UnitAtSea => UnitAtSea;
        // PUBLIC METHODS ---------------------------------------------------------
        public void Bind(UIMapper uiMapper, StaticString unitDefinitionName)
        {
            // The error text is only built when the mapper is missing. When a mapper is present
            // the text is empty, so a mapper whose Title or Description is null gives an empty
            // localized string instead of an error.
            string errorText = uiMapper == null ? Utils.TextUtils.ErrorText(string.Format("Missing UIMapper for UnitDefinition: '{0}'", unitDefinitionName)) : string.Empty;
            Title = Utils.TextUtils.Localize(uiMapper?.Title ?? errorText);
            Description = Utils.TextUtils.Localize(uiMapper?.Description ?? errorText);
            // A missing mapper shows a plain white texture rather than keeping the previous image.
            Image = uiMapper?.GetImage(DataUtils.ImageSize.Tooltip) ?? UITexture.White;
            // Falls back to the definition name, so debug output still identifies the unit when
            // there is no mapper.
            DebugInfo = uiMapper?.Name.ToString() ?? unitDefinitionName.ToString();
        }
        public void Refresh(ref UnitInfo unitInfo)
        {
            // This replaces the title set by Bind, so calling Bind and then Refresh leaves the
            // unit's own name as the title.
            SetTooltipUnitTitle(ref unitInfo.EntityName);
            UnitGUID = unitInfo.SimulationEntityGUID;
            EmpireIndex = unitInfo.EmpireIndex;
            UnitAtSea = unitInfo.AtSea;
        }
        public void Refresh(ref BattleReportUnitInfo battleReportUnitInfo)
        {
            SetTooltipUnitTitle(ref battleReportUnitInfo.EntityName);
            UnitGUID = battleReportUnitInfo.UnitGuid;
            EmpireIndex = battleReportUnitInfo.EmpireIndex;
            UnitAtSea = battleReportUnitInfo.AtSea;
        }
        public void Refresh(ref BattleUnitAftermathInfo battleUnitAftermathInfo)
        {
            SetTooltipUnitTitle(ref battleUnitAftermathInfo.EntityName);
            // Only dead units keep their GUID here, and survivors get Zero. Neither this overload
            // nor the next sets UnitAtSea, so it keeps its earlier value.
            UnitGUID = battleUnitAftermathInfo.IsDead ? battleUnitAftermathInfo.UnitGUID : SimulationEntityGUID.Zero;
            EmpireIndex = battleUnitAftermathInfo.EmpireIndex;
        }
        public void Refresh(ref BattleExternalUnit battleExternalUnitInfo)
        {
            SetTooltipUnitTitle(ref battleExternalUnitInfo.EntityName);
            UnitGUID = battleExternalUnitInfo.UnitGuid;
            EmpireIndex = battleExternalUnitInfo.EmpireIndex;
        }
        public override void Clear()
        {
            Image = Cyrotor.UI.UITexture.None;
            EmpireIndex = -1;
            ConstructibleDefinition = null;
            UnitGUID = SimulationEntityGUID.Zero;
            ShowUnitPreviewBrick = false;
            UnitAtSea = false;
            base.Clear();
        }
        public void SetTooltipUnitTitle(ref EntityNameInfo unitNameInfo)
        {
            string tooltipTitle = string.Empty;
            string entityName = unitNameInfo.ToString();
            // Example: entity name "Iron Guard" with definition title "Spearman" takes the first
            // branch, and both strings go into the renamed format. A name equal to "Spearman"
            // takes the second branch, and an empty name falls back to "Spearman".
            string definitionNameTitle = Utils.DataUtils.GetLocalizedTitle(unitNameInfo.DefinitionName);
            if (!string.IsNullOrEmpty(entityName) && entityName != definitionNameTitle)
            {
                tooltipTitle = Utils.TextUtils.Localize("%RenamedUnitTitle", entityName, definitionNameTitle);
            }
            else if (!string.IsNullOrEmpty(entityName))
            {
                tooltipTitle = entityName;
            }
            else
            {
                tooltipTitle = definitionNameTitle;
            }
            Title = tooltipTitle;
        }
    }
}
