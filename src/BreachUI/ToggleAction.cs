/*
 * Alternates between two UnityEvent lists: toggleOn chooses which list the next
 * CallNextToggleableAction runs, and it flips after each call.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BreachUI
{
    public class ToggleAction : MonoBehaviour
    {
        [Tooltip("Off means the toggle is on by default")]
        [SerializeField]
        public bool toggleOn;

        [SerializeField]
        public UnityEvent onEvents;
        [SerializeField]
        public UnityEvent offEvents;

        public void CallNextToggleableAction()
        {
            if(toggleOn)
                onEvents.Invoke();
            else
                offEvents.Invoke();

            toggleOn = !toggleOn;
        }

        /// <summary>
        /// Stores the inverse, so passing true makes the next call run offEvents.
        /// </summary>
        public void SetNextState(bool nextState)
        {
            toggleOn = !nextState;
        }

        public void CallOffActionIfOn()
        {
            // Runs offEvents only when they are next due, then points the next call at onEvents.
            if(!toggleOn)
            {
                offEvents.Invoke();
                toggleOn = true;
            }
        }
    }
}
