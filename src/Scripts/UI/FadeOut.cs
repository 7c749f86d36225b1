/*
 * Declares a component whose Start and OnDestroy methods are both empty.
 */
using UnityEngine;

namespace Scripts.UI
{
    public class FadeOut : MonoBehaviour
    {
        void Start()
        {
        }

        void OnDestroy()
        {
        }
    }
}
