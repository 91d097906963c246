/*
 * Contract for a named group of pins with a load lifecycle (enumerator post-load and pre-unload)
 * and presentation start and shutdown hooks. It is wired to a pins window and a config definition,
 * and has activation controls, including a pending state and an always-activated flag. It takes
 * callbacks for camera layer, local empire, cursor and visibility-data changes, refreshes when
 * dirty, and hooks each camera pre-render together with whether the camera moved.
 */
using System.Collections;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public interface IPinsSubset
	{
		StaticString Name { get; set; }

		bool Loaded { get; }

		bool IsActivationPending { get; }

		bool Activated { get; }

		bool AlwaysActivated { get; }

		IEnumerator DoPostLoad();

		void PreUnload();

		void SetPinsWindow(IPinsWindow pinsWindow);

		void SetConfig(PinsSubsetConfigDefinition pinsSubsetConfigDefinition);

		IEnumerator OnPresentationStarted();

		void OnPresentationShuttingDown();

		void OnCameraLayerChanged(CameraLayerNames.Enum cameraLayerName, PresentationCameraController.CameraModifierID cameraLayerModifier);

		void OnLocalEmpireChange(int localEmpireIndex);

		void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor);

		void OnVisibilityDataChanged();

		bool TryActivate();

		void Deactivate();

		void UpdateActivation(bool value);

		void RefreshIfDirty();

		void OnPreRender(Camera camera, bool hasCameraMoved);
	}
}
