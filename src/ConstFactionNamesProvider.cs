/*
 * Declares an empty loadable behaviour that runs in edit mode and adds no members of its own.
 */
using UnityEngine;
using Cyrotor;
using Cyrotor.Graphics;

[ExecuteInEditMode]
public class ConstFactionNamesProvider : LoadableBehaviour
{
}
