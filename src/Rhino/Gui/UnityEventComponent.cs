/*
 * Wraps a serialized UnityEvent so other code can add listeners through Handlers and fire all of
 * them with Invoke.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

namespace Rhino.Gui
{
    public class UnityEventComponent : MonoBehaviour
    {
        public UnityEvent Handlers => handlers;
        [SerializeField]
        private UnityEvent handlers;
    

        public void Invoke()
        {
            handlers.Invoke();
        }
    }
}
