/*
 * Answers screen-ray picking queries and registers itself as the IPickableZone in
 * RenderContextAccess slot 0 while loaded. Pick intersects a horizontal plane, refines that hit
 * with the terrain picking service, then checks physics colliders, keeping the nearest hit. The
 * other pick helpers intersect a single horizontal plane. Visible zone bounds come from the world
 * map provider's dimensions and are rebuilt whenever its revision index changes, and
 * ExecuteInEditMode makes the same loading run in the editor.
 */
using UnityEngine;
using Cyrotor.Graphics;
using System.Runtime.ConstrainedExecution;
using Cyrotor.Graphics.Scene;
using Cyrotor.UI.Map;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Graphics.Map;
using Cyrotor.Graphics.Tools;
using Cyrotor.Graphics.Profiling;


/// <summary>
/// Pick that return the first physic collider hit by a ray.
/// </summary>
[ExecuteInEditMode]
public class UnityPickableZone : LoadableBehaviour, IPickableZone
{
    public LayerMask LayerMask = 1 << 0;
    public float InfinitePlaneHeight = 0f;
    public Bounds VisibleZoneBounds = default(Bounds);

    /// <summary>
    /// Fixed buffer for RaycastNonAlloc; hits beyond its 256 entries are not reported.
    /// </summary>
    RaycastHit[] raycastHitCache = new RaycastHit[256];

    ITerrainPickingService terrainPickingService;
    IWorldMapProvider worldMapProvider;
    /// <summary>
    /// Revision of the world map provider that the bounds were last built from;
    /// GetVisibleZoneBounds compares it to detect stale bounds.
    /// </summary>
    int visibleZoneBoundsRevisionIndex;
    /// <summary>
    /// Starts at 0 and enters PickHigherPlaneHeight through Mathf.Max, so it can only raise that
    /// plane above the terrain maximum.
    /// </summary>
    float customHigherPlaneHeight = 0.0f;

    public bool UseMapCycling
    {
        get
        {
            if (this.worldMapProvider == null)
            {
                return false;
            }
            return this.worldMapProvider.UseMapCycling;
        }
    }

    public void SetCustomHeightPlaneHeight(float value)
    {
        this.customHigherPlaneHeight = value;
    }
    
    public bool Pick(Ray ray, ref RaycastHit result)
    {
        float closestHitDistance = -1;
        RaycastHit closestRaycastHit = default(RaycastHit);
        // A ray from y = 10 pointing straight down, with plane height 0, gives distance (0 - 10) /
        // -1 = 10. Only hits strictly in front of the origin count, and a horizontal ray is
        // skipped so there is no division by zero.
        if(ray.direction.y != 0) // Ensure the ray will intersect
        {
            float distance = (this.InfinitePlaneHeight - ray.origin.y) / ray.direction.y;
            if (distance > 0)
            {
                closestRaycastHit.point = ray.origin + ray.direction * distance;
                closestRaycastHit.normal = new Vector3(0f, 1f, 0f);
                closestHitDistance = distance;
                result = closestRaycastHit;
            }
        }

        // Pick on world first so that backward is prioritized over forward direction
        if (this.terrainPickingService == null)
        {
            // Fetched lazily and cached once found; while unavailable, it is looked up again on
            // every call.
            this.terrainPickingService = Cyrotor.Graphics.RenderContextAccess.GetInstance<Cyrotor.Mercury.Terrain.ITerrainPickingService>(0);
        }
        if (this.terrainPickingService != null)
        {
            // Terrain picking runs only after a plane hit and is bounded by that plane distance. A
            // terrain hit nearer than the plane overwrites only the point and normal of result.
            if (closestHitDistance > 0)
            {
                Vector3 worldPosition = Vector3.zero;
                if (terrainPickingService.RayToTerrainPosition(ray.origin, ray.direction, closestHitDistance, ref worldPosition))
                {
                    var distance = (worldPosition - ray.origin).magnitude;
                    if (distance < closestHitDistance || closestHitDistance < 0)
                    {
                        result.point = worldPosition;
                        result.normal = Vector3.up;
                        closestHitDistance = distance;
                    }
                }
            }
        }


        // Then pick by polling physics raycast.
        int hitCount = Physics.RaycastNonAlloc(ray, this.raycastHitCache, float.MaxValue, this.LayerMask);
        // Any collider hit makes Pick return true. A collider hit replaces result only when it is
        // nearer than the plane or terrain hit, or when there was no earlier hit (-1).
        if (hitCount > 0)
        {
            for (int i = 0; i < hitCount; ++i)
            {
                var distance = (this.raycastHitCache[i].point - ray.origin).magnitude;
                if (closestHitDistance == -1 || distance < closestHitDistance)
                {
                    result = this.raycastHitCache[i];
                    closestHitDistance = distance;
                }
            }
            return true;
        }
        else
        {
            // Without collider hits, success means the plane was hit, whether or not terrain
            // refined it.
            return closestHitDistance > 0;
        }
    }

    public bool PickInfinitePlane(Ray ray, ref RaycastHit result)
    {
        return this.PickPlane(ray, ref result, this.InfinitePlaneHeight);
    }

    public bool PickLowerPlaneHeight(Ray ray, ref RaycastHit result)
    {
        return this.PickPlane(ray, ref result, 0);
    }

    public bool PickHigherPlaneHeight(Ray ray, ref RaycastHit result)
    {
        // The plane sits at the higher of two heights: the terrain height for the maximum
        // elevation step, or the custom height set by SetCustomHeightPlaneHeight.
        float height = Mathf.Max(Cyrotor.Mercury.Terrain.TerrainHexagonMath.HexElevationStepToTerrainElevation(Cyrotor.Mercury.Terrain.TerrainHexagonMath.MaxElevationStep), this.customHigherPlaneHeight);
        return this.PickPlane(ray, ref result, height);
    }

    public Bounds GetVisibleZoneBounds()
    {
        // Bounds are rebuilt lazily. After Unload clears the provider, the last computed bounds
        // are returned unchanged.
        if(this.worldMapProvider != null && this.visibleZoneBoundsRevisionIndex != this.worldMapProvider.RevisionIndex)
        {
            UpdateVisibleZoneFromWorldMapProvider();
        }
        return this.VisibleZoneBounds;
    }

    protected void OnEnable()
    {
        this.LoadIFN();
    }

    protected override bool ResolveDependencies()
    {
        bool result = base.ResolveDependencies();
        // Keeps a provider that was already resolved. Resolution fails while no provider is
        // registered, and Load relies on this provider being set.
        this.worldMapProvider = this.worldMapProvider ?? Cyrotor.Graphics.RenderContextAccess.GetInstance<Cyrotor.Mercury.Terrain.IWorldMapProvider>(0);
        return result && this.worldMapProvider != null;
    }

    protected override void Load()
    {
        this.UpdateVisibleZoneFromWorldMapProvider();
        // Registration comes after the bounds are computed, so code that fetches this
        // IPickableZone sees initialised bounds.
        Cyrotor.Graphics.RenderContextAccess.AddInstance<IPickableZone>(0, this);
        base.Load();
    }

    protected override void Unload()
    {
        Cyrotor.Graphics.RenderContextAccess.RemoveInstance<IPickableZone>(0, this);
        // Cleared so that the next ResolveDependencies looks the provider up again.
        this.worldMapProvider = null;
        base.Unload();
    }

    void UpdateVisibleZoneFromWorldMapProvider()
    {
        var mapDimension = Cyrotor.Mercury.Terrain.TerrainHexagonMath.OffsetHexToPlanePosition(new Cyrotor.Hexagon.OffsetCoords(this.worldMapProvider.MapWidth, this.worldMapProvider.MapHeight));
        var visibleZoneMaxPoint = new Vector3(mapDimension.x, 0, mapDimension.y);
        // The bounds span from the origin to the map's far corner on the ground plane: a map
        // dimension of (100, 80) gives centre (50, 0, 40) and size (100, 0, 80).
        this.VisibleZoneBounds = new Bounds(visibleZoneMaxPoint * 0.5f, visibleZoneMaxPoint);
        this.visibleZoneBoundsRevisionIndex = this.worldMapProvider.RevisionIndex;
    }

    bool PickPlane(Ray ray, ref RaycastHit result, float height)
    {
        float closestHitDistance = -1;
        RaycastHit closestRaycastHit = default(RaycastHit);
        if (ray.direction.y != 0) // Ensure the ray will intersect
        {
            // Unlike Pick, a distance of exactly 0 counts, so a ray starting on the plane hits at
            // its own origin. result is left untouched when there is no hit.
            float distance = (height - ray.origin.y) / ray.direction.y;
            if (distance >= 0)
            {
                closestRaycastHit.point = ray.origin + ray.direction * distance;
                closestRaycastHit.normal = new Vector3(0f, 1f, 0f);
                closestHitDistance = distance;
                result = closestRaycastHit;
            }
        }
        return closestHitDistance >= 0;
    }
}
