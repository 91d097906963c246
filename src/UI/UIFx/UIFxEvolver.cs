/*
 * Drives one UI effect instance by emitting CPU particles each frame through an adder. LoadIFN
 * sets the definition and default duration. Start arms it at a local position, and for Wisp
 * effects it derives the duration from distance. Each AddParticle call may emit a start particle
 * on the first step, a one-frame continuous particle per step, and a stop particle when lifetime
 * crosses the stop time. It returns whether the effect is still alive. Stop makes the current step
 * the stop time; as a mutable struct, calls must hit the stored instance for state to persist.
 */
using System;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Fx.GPUType;
using UnityEngine;

namespace Cyrotor.Mercury.UI.UIFx
{
public struct UIFxEvolver
{
public static UIFxEvolver DefaultValue
{
get
{
UIFxEvolver value;
value.uiFxDefinition = null;
value.continuousUniqueId = 0;
value.started = false;
value.triggerStop = false;
value.lifeTime = 0f;
value.durationUntilStop = 0f;
value.localPosition = Vector3.zero;
return value;
}
}
private UIFxDefinition uiFxDefinition;
private uint continuousUniqueId;
private bool started;
private bool triggerStop;
/// <summary>
/// Time accumulated across AddParticle calls since Start; exactly 0 only before the first step.
/// </summary>
private float lifeTime;
/// <summary>
/// Time at which the stop particle fires and fade-out begins; 0 or less means no end.
/// </summary>
private float durationUntilStop;
private Vector3 localPosition;

/// <summary>
/// Reports Burst when no definition is loaded.
/// </summary>
public UIFxDefinition.EvolveOptionEnum EvolveOption => (this.uiFxDefinition != null) ? this.uiFxDefinition.EvolveOption : UIFxDefinition.EvolveOptionEnum.Burst;
public bool Started => this.started;

public void Clear()
{
this.uiFxDefinition = null;
this.lifeTime = 0f;
this.durationUntilStop = 0f;
this.continuousUniqueId = 0;
this.triggerStop = false;
this.started = false;
this.localPosition = Vector3.zero;
}

/// <summary>
/// Start reads the definition, so LoadIFN must come first.
/// </summary>
public void Start(ref Vector3 localPosition)
{
this.started = true;
this.triggerStop = false;
this.lifeTime = 0f;
this.continuousUniqueId = 0;
this.localPosition = localPosition;
if(this.uiFxDefinition.EvolveOption == UIFxDefinition.EvolveOptionEnum.Wisp)
{
float tangentLength = localPosition.magnitude;
float speed = Math.Max(1f, this.uiFxDefinition.WispSettings.Speed);
// Wisp duration is distance over speed (speed at least 1), bounded by min then max. Example:
// magnitude 300, speed 100 gives 3, then min 0.5 and max 2 give 2.
this.durationUntilStop = Math.Max(tangentLength / speed, this.uiFxDefinition.WispSettings.MinDuration);
this.durationUntilStop = Math.Min(this.durationUntilStop, this.uiFxDefinition.WispSettings.MaxDuration);
}
}

public void LoadIFN(UIFxDefinition uiFxDefinition, IFxManager fxManager)
{
this.uiFxDefinition = uiFxDefinition;
this.durationUntilStop = this.uiFxDefinition.ContinuousSettings.Duration;
}

public void Stop()
{
this.triggerStop = true;
}

public bool AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, ref CPUShurikenNewParticle baseParticle)
{
// An unstarted or unloaded evolver emits nothing and reports itself dead.
if(this.started == false || this.uiFxDefinition == null) return false;
Vector3 dir = baseParticle.Particle.Direction;
Vector3 upDir = baseParticle.Particle.Up;
Vector3 pos = this.localPosition;
float evolverSpeed = 0f;
uint continuousUniqueId = this.continuousUniqueId;
if(this.uiFxDefinition.EvolveOption == UIFxDefinition.EvolveOptionEnum.Wisp)
{
// Wisp progress 0..1 and this step's share of the duration feed ComputeValue, which may update the
// stored position as well as pos and dir.
float alpha = this.durationUntilStop > 0f ? Mathf.Clamp01(this.lifeTime / this.durationUntilStop) : 0f;
float stepAlpha = this.durationUntilStop > 0 ? (dt / this.durationUntilStop) : 0.001f;
float wispDuration = 0f;
this.uiFxDefinition.WispSettings.ComputeValue(alpha, stepAlpha, this.lifeTime, dt, continuousUniqueId, ref this.localPosition, ref pos, ref dir, ref wispDuration);
evolverSpeed = wispDuration / this.durationUntilStop;
}
float localLifeTime = this.lifeTime + dt;
// Stop takes effect here: the duration becomes this step's end time, so the stop particle fires in
// this same call.
if(this.triggerStop)
{
this.durationUntilStop = localLifeTime;
this.triggerStop = false;
}
FxEvolverMaterial startMaterial = this.uiFxDefinition.LoadedStartEvolverMaterial;
FxEvolverMaterial continuousMaterial = this.uiFxDefinition.LoadedContinuousEvolverMaterial;
FxEvolverMaterial stopMaterial = this.uiFxDefinition.LoadedStopEvolverMaterial;
bool startMaterialExist = startMaterial != null && startMaterial.Loaded;
bool continuousMaterialExist = continuousMaterial != null && continuousMaterial.Loaded;
bool stopMaterialExist = stopMaterial != null && stopMaterial.Loaded;
// With no loaded material, it returns false without advancing lifetime.
if(startMaterialExist == false && continuousMaterialExist == false && stopMaterialExist == false)
{
return false;
}
// The start particle fires only on the first step after Start, when lifetime is still exactly 0.
if(this.lifeTime == 0f)
{
if(startMaterialExist)
{
CPUShurikenNewParticle startParticle = baseParticle;
startParticle.EvolveTime = dt;
startParticle.Particle.UniqueId = adder.GetNewParticleUniqueId();
startParticle.Particle.StartLifetime = 0f;
startParticle.Particle.EvolverMaterialIndex = startMaterial.MaterialIndex;
startParticle.EvolverIndex = startMaterial.EvolverIndex;
startParticle.Particle.Pos = pos;
if((this.uiFxDefinition.EmitOptions & UIFxDefinition.EmitOptionEnum.ReverseUpOnStart) != 0)
{
Vector3 swap = startParticle.Particle.Direction;
startParticle.Particle.Direction = startParticle.Particle.Up;
startParticle.Particle.Up = swap;
}
adder.AddCPUParticle(ref startParticle);
}
}
bool addMiddle = (this.uiFxDefinition.EvolveOption == UIFxDefinition.EvolveOptionEnum.Continuous || this.uiFxDefinition.EvolveOption == UIFxDefinition.EvolveOptionEnum.Wisp) && continuousMaterialExist;
if(addMiddle)
{
float fadeInAlpha = 1f;
float fadeOutAlpha = 0f;
float trimDt = dt;
fadeInAlpha = this.uiFxDefinition.ContinuousSettings.HasFadeIn ? EaseOut(this.lifeTime / this.uiFxDefinition.ContinuousSettings.FadeInDuration) : 1f;
if(this.durationUntilStop > 0f)
{
// Remaining time to the end of fade-out, capped at dt. Example: duration 2, fade-out 0.5, lifetime
// 2.4, dt 0.2 gives trimDt 0.1. The mid-step time is then 2.45, so fadeOutAlpha = EaseOut(0.9) ≈
// 0.988. Once nothing remains, no continuous particle is added.
trimDt = Math.Min((this.uiFxDefinition.ContinuousSettings.HasFadeOut ? this.durationUntilStop + this.uiFxDefinition.ContinuousSettings.FadeOutDuration : this.durationUntilStop) - this.lifeTime, dt);
addMiddle &= (trimDt > 0);
float middleOfDt = this.lifeTime + trimDt * 0.5f;
fadeOutAlpha = this.uiFxDefinition.ContinuousSettings.HasFadeOut ? EaseOut((middleOfDt - this.durationUntilStop) / this.uiFxDefinition.ContinuousSettings.FadeOutDuration) : 0f;
}
if(addMiddle)
{
// The id is allocated once per Start and reused, so every per-step continuous particle shares one
// identity.
this.continuousUniqueId = (this.continuousUniqueId != 0 ? this.continuousUniqueId : adder.GetNewParticleUniqueId());
CPUShurikenNewParticle middleParticle = baseParticle;
middleParticle.Particle.UniqueId = this.continuousUniqueId;
middleParticle.Particle.StartLifetime = this.lifeTime;
middleParticle.Particle.EvolverMaterialIndex = continuousMaterial.MaterialIndex;
middleParticle.EvolverIndex = continuousMaterial.EvolverIndex;
middleParticle.Particle.Pos = pos;
middleParticle.Particle.Direction = dir;
middleParticle.Particle.Up = upDir;
middleParticle.Particle.Speed = evolverSpeed;
middleParticle.EvolveTime = trimDt;
if(this.uiFxDefinition.EvolveOption == UIFxDefinition.EvolveOptionEnum.Wisp)
{
if((this.uiFxDefinition.WispSettings.Options & UIFxDefinition.WispOptionEnum.KeepParticleAlignedToWisp) != 0)
{
middleParticle.Particle.LifetimeMultiplier = this.durationUntilStop;
}
}
// A new flagged particle is added every step, with size and opacity scaled by the fade factors.
middleParticle.Particle.Flag |= ShurikenNewParticle.OneFrameParticleFlag;
middleParticle.Particle.Size *= this.uiFxDefinition.ContinuousSettings.FadeInSize ? fadeInAlpha : 1f;
middleParticle.Particle.Size *= this.uiFxDefinition.ContinuousSettings.FadeOutSize ? 1f - fadeOutAlpha : 1f;
middleParticle.Particle.Color.w *= this.uiFxDefinition.ContinuousSettings.FadeInOpacity ? fadeInAlpha : 1f;
middleParticle.Particle.Color.w *= this.uiFxDefinition.ContinuousSettings.FadeOutOpacity ? 1f - fadeOutAlpha : 1f;
adder.AddCPUParticle(ref middleParticle);
}
}
if(stopMaterialExist)
{
// Fires on the step that crosses the stop time, pre-evolved by the overshoot. Example: duration 2,
// lifetime 1.95, dt 0.1 gives EvolveTime 0.05.
if(this.lifeTime < this.durationUntilStop && localLifeTime >= this.durationUntilStop && this.durationUntilStop > 0f)
{
CPUShurikenNewParticle stopParticle = baseParticle;
stopParticle.Particle.UniqueId = adder.GetNewParticleUniqueId();
stopParticle.Particle.StartLifetime = 0f;
stopParticle.Particle.EvolverMaterialIndex = stopMaterial.MaterialIndex;
stopParticle.EvolverIndex = stopMaterial.EvolverIndex;
stopParticle.Particle.Pos = this.localPosition;
stopParticle.EvolveTime = localLifeTime - this.durationUntilStop;
if(this.uiFxDefinition.EvolveOption == UIFxDefinition.EvolveOptionEnum.Wisp)
{
Vector3 stopPos = Vector3.zero;
Vector3 stopDir = Vector3.zero;
float nullValue = 0f;
// Evaluates the wisp at full progress to place the stop particle at the path's end.
this.uiFxDefinition.WispSettings.ComputeValue(1.0f, 0.001f, this.lifeTime, dt, continuousUniqueId, ref this.localPosition, ref stopPos, ref stopDir, ref nullValue);
if((this.uiFxDefinition.EmitOptions & UIFxDefinition.EmitOptionEnum.ForwardOnStop) != 0)
{
stopDir = Vector3.forward;
}
stopParticle.Particle.Pos = stopPos;
stopParticle.Particle.Direction = stopDir;
if((this.uiFxDefinition.EmitOptions & UIFxDefinition.EmitOptionEnum.ReverseUpOnStart) != 0)
{
Vector3 swap = stopParticle.Particle.Direction;
stopParticle.Particle.Direction = stopParticle.Particle.Up;
stopParticle.Particle.Up = swap;
}
}
adder.AddCPUParticle(ref stopParticle);
}
}
bool started = this.started;
if(continuousMaterialExist && (this.EvolveOption == UIFxDefinition.EvolveOptionEnum.Continuous ||
this.EvolveOption == UIFxDefinition.EvolveOptionEnum.Wisp))
{
float beginUntilEnd = startMaterialExist ? this.uiFxDefinition.BurstMaxDuration : 0.0f;
float middleUntilEnd = this.durationUntilStop + (stopMaterialExist ? this.uiFxDefinition.BurstMaxDuration : 0.0f);
float fadeOutUntilEnd = this.durationUntilStop + (this.uiFxDefinition.ContinuousSettings.HasFadeOut ? this.uiFxDefinition.ContinuousSettings.FadeOutDuration : 0f);
float endUntilEnd = fadeOutUntilEnd + (continuousMaterialExist ? this.uiFxDefinition.BurstMaxDuration : 0.0f);
// Continuous and Wisp stay alive while endless, or until duration + fade-out + BurstMaxDuration.
// Example: 2 + 0.5 + 1 keeps them alive until lifetime passes 3.5.
started &= (this.lifeTime <= beginUntilEnd || this.durationUntilStop <= 0.0f || this.lifeTime <= endUntilEnd);
}
else
if(startMaterialExist)
{
// Burst-style effects live until lifetime passes BurstMaxDuration.
started &= (this.lifeTime <= this.uiFxDefinition.BurstMaxDuration);
}
// Lifetime advances after all checks, so they use the value from before this step.
this.lifeTime = localLifeTime;
return started;
}
private static float EaseOut(float t)
{
// Clamped sine ease: 0 gives 0, 0.5 gives about 0.707, 1 gives 1, rising fast then flattening.
t = Mathf.Clamp01(t);
return Mathf.Sin(t * Mathf.PI * 0.5f);
}
}
}
