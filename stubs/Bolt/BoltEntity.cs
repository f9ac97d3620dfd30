// Stand-in for Bolt's entities, entity behaviours, global listeners, events and network states: attach, ownership
// and control on this peer; events raised on the local listeners and property callbacks run on a later frame,
// as Bolt's poll does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bolt;
using BoltInternal;
using UdpKit;
using UnityEngine;

public sealed class BoltEntity : MonoBehaviour
{
	internal EntityBehaviour[] behaviours = new EntityBehaviour[0];
	internal bool isAttached;
	NetworkState state;
	BoltConnection controller;

	public bool isOwner { get; private set; }
	public bool hasControl { get; private set; }
	public bool isControlled => hasControl || controller != null;
	public NetworkId networkId { get; private set; }
	public IProtocolToken attachToken { get; private set; }

	internal void Attach(IProtocolToken token, bool owner)
	{
		attachToken = token;
		isOwner = owner;
		isAttached = true;
		networkId = new NetworkId(++BoltCore.lastNetworkId);
		BoltCore.entities.Add(this);
		behaviours = GetComponentsInChildren<EntityBehaviour>(true);
		foreach (var b in behaviours) BoltCore.Guard(b.Attached);
	}

	public void TakeControl()
	{
		controller = null;
		GainControl();
	}

	internal void GainControl()
	{
		hasControl = true;
		BoltCore.Raise(l => l.ControlOfEntityGained(this));
	}

	public void AssignControl(BoltConnection connection)
	{
		hasControl = false;
		controller = connection;
	}

	/// <summary>
	/// Control is dropped here with no callback, whereas Bolt raises ControlOfEntityLost for the
	/// peer that had control.
	/// </summary>
	public void RevokeControl()
	{
		hasControl = false;
		controller = null;
	}

	// The state class the config generated for the state interface the entity's behaviours name.
	internal T GetState<T>()
	{
		if (state == null)
		{
			var type = typeof(T).Assembly.GetTypes()
				.First(t => !t.IsAbstract && typeof(NetworkState).IsAssignableFrom(t) && typeof(T).IsAssignableFrom(t));
			state = (NetworkState)Activator.CreateInstance(type, true);
			state.entity = this;
		}
		return (T)(object)state;
	}

	void OnDestroy()
	{
		isAttached = false;
		BoltCore.entities.Remove(this);
	}
}

namespace BoltInternal
{
	public abstract class GlobalEventListenerBase : MonoBehaviour
	{
		public virtual void BoltStartBegin() { }
		public virtual void BoltStartDone() { }
		public virtual void BoltShutdownBegin(AddCallback registerDoneCallback) { }
		public virtual void SessionListUpdated(Map<Guid, UdpSession> sessionList) { }
		public virtual void SessionConnectFailed(UdpSession session, IProtocolToken token) { }
		public virtual void ConnectRequest(UdpEndPoint endpoint, IProtocolToken token) { }
		public virtual void ConnectFailed(UdpEndPoint endpoint, IProtocolToken token) { }
		public virtual void ConnectRefused(UdpEndPoint endpoint, IProtocolToken token) { }
		public virtual void Connected(BoltConnection connection) { }
		public virtual void Disconnected(BoltConnection connection) { }
		public virtual void EntityReceived(BoltEntity entity) { }
		public virtual void ControlOfEntityGained(BoltEntity entity) { }
	}
}

namespace Bolt
{
	public struct NetworkId
	{
		readonly ulong packed;
		internal NetworkId(ulong packed) { this.packed = packed; }
	}

	public abstract class EntityBehaviour : MonoBehaviour
	{
		BoltEntity entityRef;
		public BoltEntity entity
		{
			get
			{
				for (var t = transform; (object)entityRef == null && t != null; t = t.parent) entityRef = t.GetComponent<BoltEntity>();
				return entityRef;
			}
		}
		public virtual void Attached() { }
		public virtual void SimulateOwner() { }
	}

	public abstract class EntityEventListenerBase<TState> : EntityBehaviour where TState : IState
	{
		public TState state => entity != null && entity.isAttached ? entity.GetState<TState>() : default;
	}

	// Global events go to every active global listener, entity events to the entity's active behaviours.
	public abstract class Event
	{
		readonly BoltEntity target;
		protected Event(BoltEntity target) { this.target = target; }
		protected abstract void Raise(object listener);

		public void Send()
		{
			if (!BoltNetwork.isRunning) { BoltLog.Error("Bolt is not running, the event is not sent"); return; }
			var global = (object)target == null;
			BoltCore.Later(() =>
			{
				if (global) BoltCore.Raise(Raise);
				else if (target != null)
					foreach (var b in target.behaviours.Where(b => b != null && b.isActiveAndEnabled)) BoltCore.Guard(() => Raise(b));
			});
		}
	}

	public delegate void PropertyCallback(IState state, string propertyPath, ArrayIndices arrayIndices);
	public delegate void PropertyCallbackSimple();

	// The code's callbacks take the indices but read none.
	public struct ArrayIndices { }

	public interface IState
	{
		void AddCallback(string path, PropertyCallback callback);
		void AddCallback(string path, PropertyCallbackSimple callback);
		void SetAnimator(Animator animator);
		void SetTransforms(NetworkTransform transform, Transform simulate);
	}

	public class NetworkTransform { }

	// A property holder inside a state; changes are reported to the state under "Object.Property" or "Array[].Property".
	public abstract class NetworkObject
	{
		NetworkState root;
		string path = "";
		int index = -1;

		protected internal T Bind<T>(T child, string name, int childIndex = -1) where T : NetworkObject
		{
			child.root = root ?? this as NetworkState;
			child.path = path + name + ".";
			child.index = childIndex >= 0 ? childIndex : index;
			return child;
		}

		protected void Set<T>(ref T field, T value, string name)
		{
			if (EqualityComparer<T>.Default.Equals(field, value)) return;
			field = value;
			(root ?? this as NetworkState)?.Changed(path + name, index);
		}
	}

	public abstract class NetworkState : NetworkObject, IState
	{
		internal BoltEntity entity;
		readonly List<(string path, Delegate callback)> callbacks = new List<(string, Delegate)>();
		readonly List<(string path, int index)> changed = new List<(string, int)>();

		public void AddCallback(string path, PropertyCallback callback) => callbacks.Add((path, callback));
		public void AddCallback(string path, PropertyCallbackSimple callback) => callbacks.Add((path, callback));
		// The animator and transform are this peer's own objects: in-process there is nothing to replicate.
		public void SetAnimator(Animator animator) { }
		public void SetTransforms(NetworkTransform transform, Transform simulate) { }

		internal void Changed(string path, int index)
		{
			if (changed.Contains((path, index))) return;
			changed.Add((path, index));
			if (changed.Count == 1) EngineDriver.Later(InvokeCallbacks);
		}

		// A callback on a path runs for a change of that property or of anything inside it.
		void InvokeCallbacks()
		{
			var list = changed.ToList();
			changed.Clear();
			if (entity == null) return;
			foreach (var (path, index) in list)
				foreach (var (on, callback) in callbacks.ToList().Where(c => path == c.path || path.StartsWith(c.path + ".")))
					BoltCore.Guard(() =>
					{
						if (callback is PropertyCallback full) full(this, path, new ArrayIndices());
						else ((PropertyCallbackSimple)callback)();
					});
		}
	}

	public class NetworkArray_Objects<T> : IEnumerable<T> where T : NetworkObject, new()
	{
		readonly T[] items;
		public NetworkArray_Objects(NetworkObject owner, string name, int length)
		{
			items = new T[length];
			for (var i = 0; i < length; i++) items[i] = owner.Bind(new T(), name + "[]", i);
		}
		public int Length => items.Length;
		public T this[int index] => items[index];
		public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
