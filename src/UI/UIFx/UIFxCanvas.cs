/*
 * Keeps an effect camera's clip planes and field of view matched to the main fullscreen UI view's
 * output size and global UI scale, and maps standardized or screen positions into that camera's
 * world space. ResolveDependencies gathers the settings asset, the main fullscreen view and the
 * camera from the camera render context. Load then registers the canvas in its own render context,
 * applies the settings and caches the applied size and scale. Each conversion compares that cache
 * with the live values and reapplies when they differ. Unload reverses registration and resets the
 * cache to -1.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI.UIFx
{
public class UIFxCanvas : LoadableBehaviour
{
[SerializeField, FakeAssetReference(typeof(UIFxCanvasSettings))]
private Cyrotor.Framework.Guid settings = UIFxCanvasSettings.InstanceGuid;
[SerializeField, Cyrotor.Graphics.RenderContext.RenderContextAttribute] private int renderContext;
[SerializeField, Cyrotor.Graphics.RenderContext.RenderContextAttribute] private int cameraRenderContext;
/// <summary>
/// -1 means "not applied yet", so after Unload the next conversion or Load always recomputes the
/// camera.
/// </summary>
[NonSerialized] private float appliedViewWidth = -1f;
[NonSerialized] private float appliedViewHeight = -1f;
[NonSerialized] private float appliedGlobalScale = -1f;
[NonSerialized] private UIFxCanvasSettings loadedSettings;
[NonSerialized] private UIView view;
[NonSerialized] private Camera renderCamera;
[NonSerialized] private int revisionIndex;
[NonSerialized] private int settingsRevisionIndex;
public int RevisionIndex => this.revisionIndex;
public Vector3 StandardizedPositionToUIFxPosition(ref Vector2 standardizedPosition, float depth = 0)
{
Vector2 screenPosition = this.view.StandardizedPositionToScreenPosition(standardizedPosition);
return this.ScreenPositionToUIFxPosition(ref screenPosition, depth);
}
public Vector3 ScreenPositionToUIFxPosition(ref Vector2 screenPosition, float depth = 0)
{
// Reapplies only when the view was resized or the global scale changed since the last apply.
if (this.appliedViewWidth != this.view.OutputWidth || this.appliedViewHeight != this.view.OutputHeight || this.appliedGlobalScale != UIHierarchyManager.GlobalScale)
{
this.ApplySettings(this.view.OutputWidth, this.view.OutputHeight, UIHierarchyManager.GlobalScale);
this.appliedViewWidth = (float)this.view.OutputWidth;
this.appliedViewHeight = (float)this.view.OutputHeight;
this.appliedGlobalScale = UIHierarchyManager.GlobalScale;
}
// Maps depth from -1..1 to 0..1, then to near..far; depth 0 lands midway, at the computed camera
// distance, and Mathf.Lerp clamps values outside -1..1 to the planes.
float standardDepth = depth * 0.5f + 0.5f;
float localDepth = Mathf.Lerp(this.renderCamera.nearClipPlane, this.renderCamera.farClipPlane, standardDepth);
Vector3 screenPositionWithDepth = new Vector3(screenPosition.x, screenPosition.y, localDepth);
// Flips Y from a top-left screen origin to Unity's bottom-left origin; the z component is the
// distance from the camera that ScreenToWorldPoint expects.
screenPositionWithDepth.y = (float)this.view.OutputHeight - screenPositionWithDepth.y;
return this.renderCamera.ScreenToWorldPoint(screenPositionWithDepth);
}
/// <summary>
/// Sets camera distance so the edition layout keeps its framing across aspect ratios. Example with
/// edition 1920x1080, scale 1 and a 1600x1200 view: the aspect 1.33 is at most 1.78, so the first
/// branch gives roughly ceil(1920/1.33) = 1440, and distance = EditionCameraDistance·1440/1080 ≈
/// 66.7 with the default 50. A 2560x1080 view takes the second branch: about 2560, and 50·2560/1920
/// ≈ 66.7.
/// </summary>
public void ApplySettings(int viewPixelWidth, int viewPixelHeight, float uiGlobalScale)
{
float viewWidthOverHeight = (float)viewPixelWidth / (float)viewPixelHeight;
Vector2 editionWidthHeight = this.view.EditionWidthHeight;
float editionWidthOverHeight = editionWidthHeight.x / editionWidthHeight.y;
float distance;
if (viewWidthOverHeight <= editionWidthOverHeight)
{
float calculatedWidth = Mathf.CeilToInt(editionWidthHeight.x / (uiGlobalScale * viewWidthOverHeight));
distance = this.loadedSettings.EditionCameraDistance * calculatedWidth / editionWidthHeight.y;
}
else
{
float calculatedHeight = Mathf.CeilToInt(editionWidthHeight.y * viewWidthOverHeight / uiGlobalScale);
distance = this.loadedSettings.EditionCameraDistance * calculatedHeight / editionWidthHeight.x;
}
// Centres the depth range on the distance; with default settings that is 66.7±25.
this.renderCamera.nearClipPlane = distance - this.loadedSettings.CameraDepthRange * 0.5f;
this.renderCamera.farClipPlane = distance + this.loadedSettings.CameraDepthRange * 0.5f;
this.renderCamera.fieldOfView = this.loadedSettings.CameraFieldOfView;
}
protected void OnEnable()
{
this.LoadIFN();
}
protected override void OnDisable()
{
this.UnloadIFN();
}
protected override bool ResolveDependencies()
{
// Each dependency is looked up only while still missing, so repeated calls keep what was found
// earlier.
this.loadedSettings = this.loadedSettings != null ? this.loadedSettings : AssetDatabase.TryLoadAsset<UIFxCanvasSettings>(this.settings);
this.view = this.view ?? UIHierarchyManager.Instance?.MainFullscreenView;
if (this.renderCamera == null)
{
CameraGraphicService cameraService = RenderContextAccess.GetInstance<CameraGraphicService>(this.cameraRenderContext);
this.renderCamera = (cameraService != null) ? cameraService.Camera : null;
}
bool base_ResolveDependencies = base.ResolveDependencies();
bool settingsResolved = this.loadedSettings != null;
bool viewResolved = this.view != null && this.view.Loaded;
bool renderCameraResolved = this.renderCamera != null;
// Loading proceeds only when the base checks pass and all three lookups succeeded, with the view
// also loaded.
bool ResolveDependencies = base_ResolveDependencies && settingsResolved && viewResolved && renderCameraResolved;
if(!ResolveDependencies && RenderContextAccess.WarnAboutFailedDependencies > 0)
{
Diagnostics.Log("Unable to load {0}, base {1}, settingsResolved {2}, viewResolved {3}, renderCameraResolved {4}, ", this.GetType(), base_ResolveDependencies ? "Ok" : "Nok", settingsResolved ? "Ok" : "Nok", viewResolved ? "Ok" : "Nok", renderCameraResolved ? "Ok" : "Nok");
}
return ResolveDependencies;
}
protected override void Load()
{
RenderContextAccess.AddInstance<UIFxCanvas>(this.renderContext, this);
// Relies on the view, camera and settings resolved above.
this.ApplySettings(this.view.OutputWidth, this.view.OutputHeight, UIHierarchyManager.GlobalScale);
this.appliedViewWidth = (float)this.view.OutputWidth;
this.appliedViewHeight = (float)this.view.OutputHeight;
this.appliedGlobalScale = UIHierarchyManager.GlobalScale;
this.settingsRevisionIndex = this.loadedSettings.RevisionIndex;
base.Load();
}
protected override void Unload()
{
// After unregistering, the references and cached values are cleared, so the next load resolves
// everything again.
base.Unload();
RenderContextAccess.RemoveInstance<UIFxCanvas>(this.renderContext, this);
this.view = null;
this.renderCamera = null;
this.loadedSettings = null;
this.appliedViewWidth = -1f;
this.appliedViewHeight = -1f;
this.appliedGlobalScale = -1f;
}
}
}
