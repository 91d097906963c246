/*
 * Data-table collection of AvatarPreset elements that adds nothing to its generic base.
 */
using Cyrotor.Framework;
using UnityEngine;


namespace Cyrotor.Mercury.Avatar
{
    public class AvatarPresetCollection : DatatableScriptableElementCollection<AvatarPreset>
    {
    }
}
