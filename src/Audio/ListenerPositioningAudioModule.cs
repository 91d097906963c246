/*
 * Places the Wwise audio listener along the camera's view ray toward a flat ground plane at a
 * configured hex elevation step. The plane's height comes from that step, and the listener moves
 * groundDistancePercent of the way from the camera to that plane. Update runs only between Load
 * and Release. When no camera is found for the render context, the listener is placed at the world
 * origin. Each frame's result is copied into LastCameraAudioListenerPosition.
 */
using Cyrotor.Graphics.RenderContext;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Components;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Audio {
	public class ListenerPositioningAudioModule : AudioModule {
		public Vector3 LastCameraAudioListenerPosition;

		[SerializeField]
		private Cyrotor.Wwise.Components.AudioListener audioListener;
		[SerializeField]
		[RenderContext]
		private int renderContext;
		[SerializeField]
		[Range(0f, 15f)]
		private int groundElevationStep = 4;
		[SerializeField]
		[Range(0f, 1f)]
		private float groundDistancePercent;

		private bool loaded;
		private Transform audioListenerTransform;

		public Transform CameraAudioListenerTransform {
			get {
				return audioListenerTransform;
			}
		}

		protected override IEnumerator Load(IAudioService audioService) {
			audioListenerTransform = audioListener.transform;
			loaded = true;
			yield break;
		}

		protected override void Release() {
			loaded = false;
			audioListenerTransform = null;
		}

		private void Update() {
			if (!loaded)
				return;

			if (AudioHelper.TryGetCamera(renderContext, out Camera camera)) {
				Transform cameraTransform = camera.transform;

				var groundElevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(groundElevationStep);

				// This is the camera height above the ground plane divided by the sine of the
				// pitch, which gives the distance along the forward ray to the plane. For example,
				// a camera 20 units above the plane with a pitch of 30 degrees gives 20 / 0.5 =
				// 40. With groundDistancePercent 0.5, the listener then sits 20 units ahead of the
				// camera.
				var absoluteDistance = (cameraTransform.position.y - groundElevation) / Mathf.Cos((90 - cameraTransform.eulerAngles.x) * Mathf.Deg2Rad);

				audioListenerTransform.position = cameraTransform.position + cameraTransform.forward * absoluteDistance * groundDistancePercent;
			} else {
				audioListenerTransform.position = Vector3.zero;
			}

			LastCameraAudioListenerPosition = audioListenerTransform.position;
		}
	}
}
