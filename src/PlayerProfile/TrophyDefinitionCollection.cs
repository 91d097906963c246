/*
 * Typed short-key datatable collection of TrophyDefinition entries; it adds no members to its
 * generic base.
 */
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Avatar;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class TrophyDefinitionCollection : DatatableElementWithShortKeyCollection<TrophyDefinition>
    {
    }
}
