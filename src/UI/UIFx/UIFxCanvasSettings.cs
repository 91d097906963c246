/*
 * Holds the tunable camera distance, depth range and field of view read by the UI effect canvas.
 */
using System;
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury.UI.UIFx
{
public class UIFxCanvasSettings : ScriptableObject
{
public float EditionCameraDistance = 50f;
public float CameraDepthRange = 50f;
public float CameraFieldOfView = 35f;

[NonSerialized]
private int revisionIndex;
public int RevisionIndex => this.revisionIndex;
public static readonly Cyrotor.Framework.Guid InstanceGuid =  new Cyrotor.Framework.Guid("914d53ac38c0eda4087752b35f360273");

protected void OnValidate()
{
// Unity calls OnValidate on inspector edits, so the counter rises with each change.
this.revisionIndex++;
}
}
}
