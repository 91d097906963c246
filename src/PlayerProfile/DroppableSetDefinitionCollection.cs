/*
 * Typed scriptable datatable collection of DroppableSetDefinition entries, with no members of its
 * own.
 */
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class DroppableSetDefinitionCollection : DatatableScriptableElementCollection<DroppableSetDefinition>
    {
    }
}
