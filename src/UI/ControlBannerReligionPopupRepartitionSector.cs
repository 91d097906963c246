using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI;
	using static Cyrotor.Mercury.UI.Utils;

using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

public class ControlBannerReligionPopupRepartitionSector : UIComponent
{
    #region Tooltip internal class

    /// <summary>
    /// Shared tooltip data: LastSector tracks the sector being shown so repeated ticks over it do
    /// nothing.
    /// </summary>
    public class TooltipTarget : ITitleProvider, IReligionIndexProvider
    {
        public string Title { get; set; }
        public int ReligionIndex { get; set; }
        public ControlBannerReligionPopupRepartitionSector LastSector;
    }
    #endregion

    #region UIComponent Serialize Attributes

    [SerializeField]
    private UISector sector;
    [SerializeField]
    private UIImage picto;
    [SerializeField]
    private Color noReligionLeaderColor = new Color(0.86f, 0.86f, 0.86f);

    #endregion

    #region Accessors

    public ReligionInfo ReligionInfo { get; private set; }

    public int ReligionIndex {get; private set;}
    public float AngularPosition { get { return angularPosition; } }
    /// <summary>
    /// May exceed 2π for the last sector; only the renderer values are clamped.
    /// </summary>
    public float NextAngularPosition { get { return angularPosition + angularThickness; } }
    #endregion

    #region Public methods
    /// <param name="distancePictoToCenter">Distance from the circle center (values are comparable to the radius but should be used differently)</param>
    /// <param name="minAngularThicknessForPictoInDegree">Below this angle, the picto is not displayed</param>
    public void SetPictoConfig(float distancePictoToCenter, float minAngularThicknessForPictoInDegree)
    {

        this.minAngularThicknessForPictoInRad = minAngularThicknessForPictoInDegree * Mathf.Deg2Rad;
        this.distancePictoToCenter = distancePictoToCenter;
        ComputeTrigoToPictoPosition();
        if (ReligionIndex >= 0)
        {
            RefreshPictoPosition();
        }
    }
    public void Bind(ref ReligionInfo religionInfo, int religionIndex)
    {
        this.ReligionInfo = religionInfo;
        this.ReligionIndex = religionIndex;

        // A negative leader index means no leading empire: the slice uses the neutral color and no
        // picto.
        if(religionInfo.LeaderEmpireIndex >= 0)
        {
            this.picto.Texture = GameUtils.GetEmpireIcon(religionInfo.LeaderEmpireIndex, ArmyFlags.None); 
            this.sector.Color = GameUtils.GetEmpireColor(religionInfo.LeaderEmpireIndex, EmpireColor.Secondary);
            this.picto.UITransform.VisibleSelf = true;
        }
        else
        {
            this.sector.Color = noReligionLeaderColor;
            this.picto.UITransform.VisibleSelf = false;
        }
        
        UITransform.VisibleSelf = true;
    }

    /// <summary>
    /// -1 marks the sector as unbound; SetPictoConfig relies on it to skip the position refresh.
    /// </summary>
    public void Unbind()
    {
        this.UITransform.VisibleSelf = false;
        this.ReligionIndex = -1;
        this.angularPosition = -1;
        this.angularThickness = -1;
    }

    public void Refresh(int numberOfFollowers, int totalNumberOfFollowers, float angularPosition)
    {
        this.angularPosition = angularPosition;
        // A total of zero would divide by zero, but sectors exist only for nonzero counts, so the
        // total is positive here. With 25 of 100 followers the thickness is π/2.
        this.angularThickness = TwoPi * ((float)numberOfFollowers / (float)totalNumberOfFollowers);
        this.sector.AngularPositionInRadians = Mathf.Clamp(this.angularPosition, 0.0f, TwoPi);
        this.sector.AngularThicknessInRadians = Mathf.Clamp(this.angularThickness, 0.0f, TwoPi);
        
        RefreshPictoPosition();
    }

    public void FillTooltip(TooltipTarget tooltipTarget)
    {
        tooltipTarget.Title = this.ReligionInfo.Name.ToString();
        tooltipTarget.ReligionIndex = this.ReligionIndex;
    }

    #endregion

    #region Private attributes
    private Vector2 trigoToPictoPosition = Vector2.one;
    private float distancePictoToCenter;
    private float minAngularThicknessForPictoInRad;
    
    // AngularPosition/Thickness are in radians
    // AngularPosition is relative to a frame where 0 is the right-hand horizontal (such as standard angles in the plan, but not matching GUI angles)
    //      2pi represents the full circle, and it is not forbidden to go beyond this value (can happen when starting an angle with AngularPosition and adding Thickness).
    // AngularThickness must ALWAYS be <= 2pi
    private float angularPosition=-1.0f;
    private float angularThickness = -1.0f;
   
    readonly static float TwoPi = 2.0f * MathF.PI;
    #endregion

    #region Lazy loading

    protected override void Load()
    {
        base.Load();
        this.UITransform.VisibleSelf = false;
        ReligionIndex = -1;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Scales the unit circle point to the picto distance and flips y for GUI coordinates; for a
    /// distance of 30 this gives (30, -30).
    /// </summary>
    private void ComputeTrigoToPictoPosition()
    {
        this.trigoToPictoPosition = Vector2.one;
        this.trigoToPictoPosition *= this.distancePictoToCenter;

        // Compensates the fact that y coordinates are reversed on GUI
        this.trigoToPictoPosition *= new Vector2(1.0f, -1.0f);
    }

    private void RefreshPictoPosition()
    {
        // A picto hidden here stays hidden until Bind shows it again, even if the slice grows
        // later.
        if (!this.picto.UITransform.VisibleSelf)
        {
            return;
        }
        
        if (this.angularThickness < this.minAngularThicknessForPictoInRad)
        {
            // not enough place to display a picto in the dial
            this.picto.UITransform.VisibleSelf = false;
            return;
        }

        // A full circle has no meaningful middle angle, so the picto goes to the center.
        if (Mathf.Approximately(this.angularThickness, ControlBannerReligionPopupRepartitionSector.TwoPi))
        {
            picto.UITransform.Position2D = UITransform.WidthHeight * 0.5f;
            return;
        }

        // Bisector of the slice; for 0 to π/2 it is π/4.
        float angle = 0.5f * (AngularPosition + NextAngularPosition);
        
        Vector2 pictoCenterGuiPosition = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        picto.UITransform.Position2D = pictoCenterGuiPosition * this.trigoToPictoPosition + UITransform.WidthHeight * 0.5f;
    }

    #endregion
}
