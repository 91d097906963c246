/*
 * Base for presentation entities that own a level-build child component. UpdateLevelBuild finds
 * that component lazily in the children and passes it this entity's world position and RandomSeed,
 * loading it if needed. RandomSeed defaults to -1 until set.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Fx.HgFx;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public abstract class PresentationEntityLevelBuild : PresentationEntity
	{
		[NonSerialized]
		public int RandomSeed = -1;

		private static bool showPresentationEntityLevelBuildValues = false;

		protected PresentationLevelBuildComponent presentationLevelBuildComponent;

		public override void OnInspectorGUI()
		{
			base.OnInspectorGUI();
			if (PresentationEntity.TitleOnGUI("PresentationEntityLevelBuild", ref showPresentationEntityLevelBuildValues))
			{
				UnityEngine.GUILayout.Label(string.Format("   RandomSeed : {0}", RandomSeed));
			}
		}

		public virtual void UpdateLevelBuild(HgFxAnchorComponent.EventNameEnum eventName)
		{
			if (presentationLevelBuildComponent == null)
			{
				// The child lookup runs only until a component is found and cached; a missing
				// child makes the following lines throw.
				presentationLevelBuildComponent = this.transform.GetComponentInChildren<PresentationLevelBuildComponent>();
			}

			presentationLevelBuildComponent.WorldPosition = WorldPosition;
			presentationLevelBuildComponent.SetRandomSeed(RandomSeed);

			if (!presentationLevelBuildComponent.Loaded)
			{
				presentationLevelBuildComponent.LoadIFN();
			}
		}

		protected virtual void OnDestroy()
		{
			// Drops the cached child reference when this object is destroyed.
			presentationLevelBuildComponent = null;
		}
	}
}
