using UnityEngine;
using CALDEZO;

/// <summary>
/// Deactivates the animated object once the current state passes 80% of its normalized time.
/// </summary>
public class DisableOnStateEnd : StateMachineBehaviour
{

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Normalized time keeps growing past 1 on looping states, so the check stays true on later
		// frames.
		if (stateInfo.normalizedTime > .8f)
		{
		    animator.gameObject.WithActiveFlag(false);
		}
	}
};
