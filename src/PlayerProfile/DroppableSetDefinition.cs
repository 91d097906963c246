/*
 * Datatable element holding a reference to an AvatarPreset entry; Initialize calls the base setup
 * before preparing that reference's static strings.
 */
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class DroppableSetDefinition : OdinDatatableElement
    {
        [DatatableElementReference(typeof(AvatarPreset))]
        public Cyrotor.Framework.DatatableElementReference AvatarPreset;

        public override void Initialize()
        {
            base.Initialize();
            AvatarPreset.InitializeStaticStrings();
        }
    }
}
