// Stand-in for the effects system's particle adder; each frame it has its registered companions add their particles; nothing renders, added particles are counted.
using System.Collections.Generic;
using Cyrotor.Graphics.Fx;
using Cyrotor.Graphics.Tools;
using Cyrotor.Mercury.Fx.GPUType;

namespace Cyrotor.Mercury.Fx
{
	public class FxComponentShurikenNewParticleAdder : FxComponentCPUParticleAdder<CPUShurikenNewParticle>
	{
		private readonly List<IShurikenNewParticleAdderCompanion> companions = new List<IShurikenNewParticleAdderCompanion>();

		private uint lastParticleUniqueId;

		public IFxManager HxFxSystem { get; set; }

		public IReadOnlyList<IShurikenNewParticleAdderCompanion> Companions
		{
			get
			{
				return this.companions;
			}
		}

		public uint GetNewParticleUniqueId()
		{
			this.lastParticleUniqueId++;
			if (this.lastParticleUniqueId == 0)
			{
				this.lastParticleUniqueId = 1;
			}
			return this.lastParticleUniqueId;
		}

		public void Register(IShurikenNewParticleAdderCompanion companion)
		{
			if (!this.companions.Contains(companion))
			{
				this.companions.Add(companion);
			}
			if (companion is IInplaceLinkedListContent<IShurikenNewParticleAdderCompanion> content)
			{
				content.InList = true;
			}
		}

		public void Unregister(IShurikenNewParticleAdderCompanion companion)
		{
			this.companions.Remove(companion);
			if (companion is IInplaceLinkedListContent<IShurikenNewParticleAdderCompanion> content)
			{
				content.InList = false;
			}
		}

		private void Update()
		{
			foreach (IShurikenNewParticleAdderCompanion companion in this.companions.ToArray())
			{
				companion.AddParticle(this, UnityEngine.Time.deltaTime, UnityEngine.Time.frameCount, UnityEngine.QualitySettings.GetQualityLevel());
			}
		}
	}
}
