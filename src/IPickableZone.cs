using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Graphics.Physics;
using UnityEngine;
using Cyrotor.Mercury.Simulation;

/// <summary>
/// IPickableZone represents a handler of a flat area for cursor picking
/// </summary>
public interface IPickableZone
{
	/// <summary>
	/// Use map cycling
	/// Out of the visible map zone, the cursor is flipped to the other side of the map
	/// </summary>
	bool UseMapCycling { get; }

	/// <summary>
	/// Set the custom height plane for picking
	/// </summary>
	void SetCustomHeightPlaneHeight(float value);

	/// <summary>
	/// Try to pick the ray in the defined zone
	/// This function populate the hit point
	/// </summary>
	bool Pick(Ray ray, ref RaycastHit result);

	/// <summary>
	/// Try to pick the ray in the defined zone on an infinite plane
	/// This function populate the hit point
	/// </summary>
	bool PickInfinitePlane(Ray ray, ref RaycastHit result);

	/// <summary>
	/// Try to pick the ray on the lower plane height of the defined zone
	/// This function populate the hit point
	/// </summary>
	bool PickLowerPlaneHeight(Ray ray, ref RaycastHit result);

	/// <summary>
	/// Try to pick the ray on the higher plane height of the defined zone
	/// This function populate the hit point
	/// </summary>
	bool PickHigherPlaneHeight(Ray ray, ref RaycastHit result);

	/// <summary>
	/// Get the visible zone box
	/// </summary>
	Bounds GetVisibleZoneBounds();
}
