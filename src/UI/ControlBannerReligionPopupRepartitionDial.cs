/*
 * Draws a pie dial of the local empire's followers split by religion, using pooled sector
 * components. Refresh runs only when the frame of the religion info array changes. It copies the
 * per-religion follower counts, sums them, reserves a sector for each religion that has followers,
 * then lays the sectors out around the circle. On each tick of the mouse detector, the cursor is
 * mapped to an angle on the dial, and the tooltip is bound to the sector under the cursor.
 */
namespace Cyrotor.Mercury.UI;

using Cyrotor;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ControlBannerReligionPopupRepartitionDial : UIComponent
{
    /// <summary>
    /// Used to shift Atan2 results from the range (-π, π] into [0, 2π) so they compare with sector
    /// angles.
    /// </summary>
    private static readonly float TwoPi = 2.0f * Mathf.PI;

    #region Sector pooling

    [Header("Sectors")]
    [SerializeField]
    private ControlBannerReligionPopupRepartitionSector sectorSample;
    private Pool<ControlBannerReligionPopupRepartitionSector> sectorPools;
    [SerializeField, Tooltip("Below, the Picto is not displayed.")]
    private float minAngularThicknessForPictoInDegree = 30.0f;
    [SerializeField]
    private float pictoDistanceToCenter = 30.0f;
    /// <summary>
    /// Holds the bound sectors in the order they were reserved, with at most one per religion
    /// index.
    /// </summary>
    private List<ControlBannerReligionPopupRepartitionSector> sectors = new List<ControlBannerReligionPopupRepartitionSector>();

    #endregion

    #region Mouse/Tooltip detection

    [Header("Tooltip")]
    [SerializeField]
    private UIControl mouseDetector;
    [SerializeField]
    private UITooltip tooltip;
    /// <summary>
    /// A single target object is reused. LastSector records which sector the tooltip is currently
    /// bound to, so the tooltip is not rebound on every tick.
    /// </summary>
    private ControlBannerReligionPopupRepartitionSector.TooltipTarget tooltipTarget = new();

    #endregion

    #region Raw data
    
    int[] numberOfFollowersPerReligion;

    #endregion

    #region Public methods

    public void Bind()
    {
        Refresh();
    }

    public void Unbind()
    {
        // All sectors go back to the pool. Resetting lastReligionFrame forces the next Refresh to
        // rebuild, even when the frame has not changed.
        tooltipTarget.LastSector = null;
        tooltip.Unbind(true);
        for(int i = this.sectors.Count, count = 0; count < i; count++)
        {
            this.sectors[count].Unbind();
            this.sectorPools.ReleaseItem(this.sectors[count]);
        }
        this.sectors.Clear();
        lastReligionFrame = -1;
    }

    private int lastReligionFrame = -1;
    public void Refresh()
    {
        ref ArrayWithFrame<ReligionInfo> allReligions = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo;
        int numberOfReligions = allReligions.Length;
        // Only the frame of the religion info array is compared. The follower counts themselves
        // are read from the screen snapshot inside CountFollowers.
        if(allReligions.Frame == lastReligionFrame)
        {
            return;
        }
        int totalNumberOfFollowers = CountFollowers(ref allReligions);

        ReserveSectors(ref allReligions);

        RefreshSectors(totalNumberOfFollowers);

        lastReligionFrame = allReligions.Frame;
    }

    #endregion

    #region Lazy loading

    protected override void Load()
    {
        this.mouseDetector.LoadIfNecessary();

        base.Load();

        // The load callback passes the picto settings to every sector the pool creates.
        this.sectorPools.Load(UITransform, sectorSample, this.LoadSector, this.UnloadSector);
        mouseDetector.Tick += this.MouseDetector_Tick;
    }

    protected override void Unload()
    {
        mouseDetector.Tick -= this.MouseDetector_Tick;
        this.sectorPools.Unload();
        base.Unload();
    }

    private void LoadSector(ControlBannerReligionPopupRepartitionSector sector)
    {
        sector.SetPictoConfig(pictoDistanceToCenter, minAngularThicknessForPictoInDegree);
    }

    private void UnloadSector(ControlBannerReligionPopupRepartitionSector sector)
    {
    }

    #endregion

    #region  Main Logic

    private int CountFollowers(ref ArrayWithFrame<ReligionInfo> allReligions)
    {
        int allReligionsLength = allReligions.Length;
        // Resize creates the array on the first call and then keeps it at one entry per religion.
        // Copy takes the first Length counts from the snapshot.
        Array.Resize(ref numberOfFollowersPerReligion, allReligionsLength);
        Array.Copy(Snapshots.ReligionScreenSnapshot.PresentationData.LocalEmpireFollowerCountPerReligion, numberOfFollowersPerReligion, allReligionsLength);

        int totalNumberOfFollowers = 0;
        // The total can be zero. In that case every sector is released in RefreshSectors before
        // any division by the total happens.
        for(int religionIndex = 0; religionIndex < allReligionsLength; religionIndex++)
        {
            totalNumberOfFollowers += Snapshots.ReligionScreenSnapshot.PresentationData.LocalEmpireFollowerCountPerReligion[religionIndex];
        }
        
        return totalNumberOfFollowers;
    }

    private void ReserveSectors(ref ArrayWithFrame<ReligionInfo> allReligions)
    {
        for(int i = allReligions.Length, religionIndex = 0; religionIndex < i; religionIndex++)
        {
            // Religions with no followers get no sector.
            if(this.numberOfFollowersPerReligion[religionIndex] != 0)
            {
                ReserveSectorIfNecessary(ref allReligions[religionIndex], religionIndex, i);
            }
        }
    }

    private void ReserveSectorIfNecessary(ref ReligionInfo religionInfo, int religionIndex, int maxNumberOfReligions)
    {
        {
            // A religion that already has a sector keeps it unchanged, which prevents duplicate
            // sectors. That sector is not bound again with the new religion info.
            int i = this.sectors.Count;
            for(int count = 0; count < i; count++)
            {
                if(sectors[count].ReligionIndex == religionIndex)
                {
                    return;
                }
            }
        }

        ControlBannerReligionPopupRepartitionSector sector = this.sectorPools.GetOrCreateItem(false);
        sector.Bind(ref religionInfo, religionIndex);
        this.sectors.Add(sector);
    }

    private void RefreshSectors(int totalNumberOfFollowers)
    {
        float currentAngularPosition = 0.0f;
        // Iterating backwards lets RemoveAt drop emptied sectors without skipping any. Angles
        // accumulate from the last sector in the list. For example, with sectors [A with 30, B
        // with 10] and a total of 40, B spans 0 to π/2 and A spans π/2 to 2π.
        for(int i = this.sectors.Count, count = i - 1; count >= 0; count--)
        {
            ControlBannerReligionPopupRepartitionSector sector = this.sectors[count];
            ref int numberOfFollowers = ref this.numberOfFollowersPerReligion[sector.ReligionIndex];
            
            if(numberOfFollowers == 0)
            {
                sector.Unbind();
                this.sectors.RemoveAt(count);
                this.sectorPools.ReleaseItem(sector);
                continue;
            }

            sector.Refresh(numberOfFollowers, totalNumberOfFollowers, currentAngularPosition);
            currentAngularPosition = sector.NextAngularPosition;
        }
    }

    private void UpdateTooltip(Vector2 globalPosition)
    {
        Vector3 globalPosition3D = UITransform.GlobalPosition;
        // The cursor is made relative to the dial's global position. Outside the dial's rectangle
        // the method returns and leaves the tooltip as it is.
        Vector2 dialLocalPosition = new Vector2(globalPosition.x - globalPosition3D.x, globalPosition.y - globalPosition3D.y);
        
        if (dialLocalPosition.x < 0.0f || dialLocalPosition.x > UITransform.Width || dialLocalPosition.y < 0.0f || dialLocalPosition.y > UITransform.Height)
        {
            return;
        }
        
        //before computing the angle, the center of the control needs to be substracted. The y coordinate is also reversed.
        Vector2 dialLocalPositionFromCenter = dialLocalPosition - 0.5f * UITransform.WidthHeight;
        dialLocalPositionFromCenter.y *= -1.0f;
        
        // Dividing by the half-size maps the dial's ellipse onto the unit circle, so a squared
        // length above 1 means the cursor is outside the dial.
        Vector2 dialToolLocalCoordinate = dialLocalPositionFromCenter / (0.5f * UITransform.WidthHeight);

        // Remove the tooltip when the mouse is outside the dial  
        if (dialToolLocalCoordinate.SqrMagnitude() > 1.0f) 
        {
            tooltipTarget.LastSector = null;
            tooltip.Unbind(true);
            return;
        }
    
        // For example, a point directly below the center gives (0, -1), so Atan2 returns -π/2,
        // which is shifted to 3π/2.
        float angle=Mathf.Atan2(dialToolLocalCoordinate.y, dialToolLocalCoordinate.x);

        if(angle<0)
        {
            angle += TwoPi;
        }

        // Each sector covers the half-open range [AngularPosition, NextAngularPosition). If the
        // hit sector is already the bound one, nothing changes. Otherwise the target is filled and
        // the tooltip is bound again.
        for(int i=sectors.Count, c=0; c<i; c++)
        {
            ControlBannerReligionPopupRepartitionSector me=this.sectors[c];
            if(angle < me.AngularPosition || angle >= me.NextAngularPosition )
            {
                continue;
            }
            if(this.tooltipTarget.LastSector==me)
            {
                break;
            }
            
            this.tooltipTarget.LastSector = me;
            me.FillTooltip(this.tooltipTarget);
            this.tooltip.Bind(TooltipUtils.Religion, this.tooltipTarget, this);
            break;
        }   
    }

    private void MouseDetector_Tick(IUIControl source, Vector2 globalPosition)
    {
        // The detector reports the cursor's global position on every tick, and the hit test runs
        // each time.
        this.UpdateTooltip(globalPosition);
    }

    #endregion
}
