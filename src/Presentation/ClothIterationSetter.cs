/*
 * Empty component whose only effect is to require a Cloth on its GameObject.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    [RequireComponent(typeof(Cloth))]
    public class ClothIterationSetter : MonoBehaviour
    {
    }
}
