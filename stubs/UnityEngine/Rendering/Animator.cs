// Stand-in for Unity's Animator: parameters the code sets are recorded (no clips play), plus the
// StateMachineBehaviour base and AnimatorStateInfo. Extra (host): AddEvent, the animation event of the clip a
// trigger plays.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> triggers = new Dictionary<string, bool>();
		readonly List<(string trigger, float time, MonoBehaviour receiver, string function)> events = new List<(string, float, MonoBehaviour, string)>();
		public void SetTrigger(string name)
		{
			triggers[name] = true;
			foreach (var e in events) if (e.trigger == name) e.receiver.Invoke(e.function, e.time);
		}
		public void AddEvent(string trigger, float time, MonoBehaviour receiver, string function) => events.Add((trigger, time, receiver, function));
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
