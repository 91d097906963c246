/*
 * Short-keyed datatable entry for a droppable item, holding a rarity byte, its modifiers, a
 * reference to a droppable set entry and an avatar element reference. Initialize runs the base
 * setup first and then prepares the set reference's static strings.
 */
using System;
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class DroppableDefinition : DatatableElementWithShortKey
    {
        [SerializeField]
        public byte Rarity;

        [SerializeField]
        public DroppableModifiers Modifiers;

        [SerializeField]
        [DatatableElementReference(typeof(DroppableSetDefinition))]
        public Cyrotor.Framework.DatatableElementReference DroppableSet;

        public DroppableDefinition.AvatarElementReference AvatarElementToUnlock;

        public override void Initialize()
        {
            base.Initialize();
            DroppableSet.InitializeStaticStrings();
        }

        /// <summary>
        /// Identifies one avatar element by slot prefix, sub-element type byte and element key
        /// byte; nothing here checks the values.
        /// </summary>
        [Serializable]
        public struct AvatarElementReference
        {
            public AvatarManager.AvatarSlotPrefixes ElementPrefix;
            public byte SubElementType;
            public byte ElementKey;
        }
    }
}
