// Stand-in for Unity's coroutines and yield instructions, advanced by the engine stand-in's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until = -1f;
		readonly float waitTime;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < until) return true;
				until = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public sealed class Coroutine
	{
		internal enum Phase { Start, Update }
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object wait;
		int readyFrame;
		float readyTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		bool Ready(Phase phase)
		{
			switch (wait)
			{
				case null: return phase == Phase.Update && Time.frameCount >= readyFrame;
				case WaitForSeconds _: return phase == Phase.Update && Time.time >= readyTime;
				case Coroutine c: return c.done;
				// Any other yielded value, such as Unity's WaitForEndOfFrame or
				// WaitForFixedUpdate, resumes after the next frame's Update here, whereas Unity
				// resumes those at the end of the frame or after the next FixedUpdate.
				default: return phase == Phase.Update && Time.frameCount >= readyFrame;
			}
		}

		internal void Advance(Phase phase)
		{
			if (done) return;
			if (phase != Phase.Start && !Ready(phase)) return;
			while (!done)
			{
				if (owner == null || !owner.gameObject.activeInHierarchy) { done = true; return; }
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { done = true; return; }
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator nested) { stack.Push(nested); continue; }
				wait = current;
				readyFrame = Time.frameCount + 1;
				if (current is WaitForSeconds w) readyTime = Time.time + w.seconds;
				if (top is CustomYieldInstruction) wait = top;
				return;
			}
		}
	}
}
