// Stand-in for Unity's Animator: parameters the code sets are recorded (no clips play), plus the
// StateMachineBehaviour base and AnimatorStateInfo.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> triggers = new Dictionary<string, bool>();
		public void SetTrigger(string name) => triggers[name] = true;
		public bool GetBool(string name) => triggers.TryGetValue(name, out var v) && v;
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; set; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
