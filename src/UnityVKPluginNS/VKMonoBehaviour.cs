/*
 * Empty MonoBehaviour subclass that adds nothing to Unity's base behaviour.
 */
using UnityEngine;

namespace UnityVKPluginNS
{
    public class VKMonoBehaviour : MonoBehaviour
    {
    }
}
