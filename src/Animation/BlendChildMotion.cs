/*
 * Serializable blend tree child: whether it is itself a tree, a float threshold, a Vector2
 * position, a time scale, a cycle offset, a direct parameter name and a mirror flag.
 */
using System;
using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct BlendChildMotion
	{
		public bool IsBlendTree;

		public float Threshold;

		public Vector2 Position;

		public float TimeScale;

		public float CycleOffset;

		public string DirectBlendParameter;

		public bool Mirror;
	}
}
