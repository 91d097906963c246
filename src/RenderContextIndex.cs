/*
 * Seven render contexts numbered in order, Default 0 through UIFx 6.
 */
using UnityEngine;

public enum RenderContextIndex
{
    Default,
    Capture,
    Unused0,
    Unused1,
    Impostor,
    Avatar,
    UIFx
}
