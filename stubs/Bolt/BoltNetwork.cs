// Stand-in for the Bolt networking library's core (BoltNetwork, BoltLauncher, global behaviours, callbacks, logging,
// prefabs, tokens): one in-process peer and no other machines. Extras for the host and tests, marked below:
// BoltNetwork.RegisterPrefab and BoltNetwork.ReceiveEntity (what a client does on receiving a server's entity).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bolt;
using Bolt.Matchmaking;
using BoltInternal;
using UdpKit;
using udpkit.platform.photon.photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum BoltNetworkModes { None = 0, Server = 1, Client = 2 }

[AttributeUsage(AttributeTargets.Class)]
public sealed class BoltGlobalBehaviourAttribute : Attribute
{
	public BoltNetworkModes Mode { get; }
	public string[] Scenes { get; }
	public BoltGlobalBehaviourAttribute(params string[] scenes) : this(BoltNetworkModes.Server | BoltNetworkModes.Client, scenes) { }
	public BoltGlobalBehaviourAttribute(BoltNetworkModes mode, params string[] scenes) { Mode = mode; Scenes = scenes; }
}

public class BoltConfig
{
	public int connectionTimeout = 10000;
	public int connectionRequestTimeout = 500;
	public int connectionRequestAttempts = 20;
}

public class BoltRuntimeSettings
{
	public static BoltRuntimeSettings instance { get; } = new BoltRuntimeSettings();
	/// <summary>
	/// Returns a new config with the field defaults above, not a copy of the project's Bolt
	/// settings as Bolt does.
	/// </summary>
	public BoltConfig GetConfigCopy() => new BoltConfig();
}

// Set by the editor's debug start, which launches no instances here.
public static class BoltDebugStartSettings
{
	public static bool DebugStartIsServer => false;
	public static bool DebugStartIsClient => false;
	public static void PositionWindow() { }
}

public static class BoltLog
{
	public interface IWriter : IDisposable
	{
		void Info(string message);
		void Error(string message);
	}

	internal class ConsoleWriter : IWriter
	{
		public void Info(string message) => UnityEngine.Debug.Log(message);
		public void Error(string message) => UnityEngine.Debug.LogError(message);
		public void Dispose() { }
	}

	public static void Add(IWriter writer) => BoltCore.writers.Add(writer);
	public static void RemoveAll()
	{
		foreach (var w in BoltCore.writers) w.Dispose();
		BoltCore.writers.Clear();
	}
	internal static void Info(string message) { foreach (var w in BoltCore.writers.ToList()) w.Info(message); }
	internal static void Error(string message) { foreach (var w in BoltCore.writers.ToList()) w.Error(message); }
}

public class BoltConnection
{
	internal BoltConnection() { }
	/// <summary>
	/// Never set here, so it stays null; in Bolt it holds the token the remote peer sent when it
	/// connected.
	/// </summary>
	public IProtocolToken ConnectToken { get; }
}

public static class BoltLauncher
{
	// Nothing goes on a wire in-process, so the platform is not used.
	public static void SetUdpPlatform(UdpPlatform platform) { }
	public static void StartServer() => BoltCore.Start(BoltNetworkModes.Server);
	/// <summary>
	/// The endpoint and config are ignored here, as they are in the StartClient overload below;
	/// Bolt binds its socket to that endpoint and runs with that config.
	/// </summary>
	public static void StartServer(UdpEndPoint endpoint, BoltConfig config) => BoltCore.Start(BoltNetworkModes.Server);
	public static void StartClient() => BoltCore.Start(BoltNetworkModes.Client);
	public static void StartClient(UdpEndPoint endpoint, BoltConfig config) => BoltCore.Start(BoltNetworkModes.Client);
	// Single player runs as a server without a socket.
	public static void StartSinglePlayer() => BoltCore.Start(BoltNetworkModes.Server);
	public static void Shutdown() => BoltCore.Shutdown();
}

public static class BoltNetwork
{
	public static bool isRunning => BoltCore.mode != BoltNetworkModes.None;
	public static bool isServer => BoltCore.mode == BoltNetworkModes.Server;
	public static bool isClient => BoltCore.mode == BoltNetworkModes.Client;
	public static float frameDeltaTime => Time.fixedDeltaTime;
	// Peers connected to this one; there are none without other machines.
	public static IEnumerable<BoltConnection> connections => Enumerable.Empty<BoltConnection>();
	public static IEnumerable<BoltConnection> clients => Enumerable.Empty<BoltConnection>();
	public static IEnumerable<BoltEntity> entities => BoltCore.entities.Where(e => e != null).ToArray();
	// Rooms other hosts publish; there are none.
	public static Map<Guid, UdpSession> SessionList => new Map<Guid, UdpSession>();

	public static void SetPrefabPool(IPrefabPool pool) => BoltCore.pool = pool;
	public static void RegisterTokenClass<T>() where T : class, IProtocolToken, new() => BoltCore.tokenTypes.Add(typeof(T));

	[Obsolete("Use BoltMatchmaking.CreateSession")]
	public static void SetServerInfo(string servername, IProtocolToken token) => BoltMatchmaking.CreateSession(servername, token);

	// No host answers: a room join fails as SessionConnectFailed, a direct connect as ConnectFailed.
	public static void Connect(UdpSession session, IProtocolToken token)
	{
		if (!BoltCore.CheckClient()) return;
		BoltCore.Later(() => BoltCore.Raise(l => l.SessionConnectFailed(session, token)));
	}

	public static void Connect(ushort port)
	{
		if (!BoltCore.CheckClient()) return;
		var endpoint = new UdpEndPoint(UdpIPv4Address.Localhost, port);
		BoltCore.Later(() => BoltCore.Raise(l => l.ConnectFailed(endpoint, null)));
	}

	// Answers to ConnectRequest; none arrive without other machines.
	public static void Accept(UdpEndPoint endpoint) { }
	public static void Refuse(UdpEndPoint endpoint) { }

	public static BoltEntity Instantiate(PrefabId prefabId) => Instantiate(prefabId, null, Vector3.zero, Quaternion.identity);

	public static BoltEntity Instantiate(PrefabId prefabId, IProtocolToken token, Vector3 position, Quaternion rotation)
	{
		BoltCore.CheckRunning();
		var entity = BoltCore.Pool.Instantiate(prefabId, position, rotation).GetComponent<BoltEntity>();
		entity.Attach(token, true);
		return entity;
	}

	public static void LoadScene(string scene)
	{
		SceneManager.LoadScene(scene);
		BoltCore.Later(() => BoltCore.UpdateGlobalBehaviours(scene));
	}

	// Extra (host and tests): the prefab the config lists under this id.
	public static void RegisterPrefab(PrefabId prefabId, GameObject prefab) => BoltCore.prefabs[prefabId.Value] = prefab;

	// Extra (tests): what a client does when the server's entity arrives: instantiate, attach as not owned with the
	// attach token as it comes off the wire, raise EntityReceived and, if the server gave us control, ControlOfEntityGained.
	public static BoltEntity ReceiveEntity(PrefabId prefabId, IProtocolToken attachToken, Vector3 position, Quaternion rotation, bool control)
	{
		if (!isClient) throw new InvalidOperationException("Only a client receives entities from the server");
		var entity = BoltCore.Pool.Instantiate(prefabId, position, rotation).GetComponent<BoltEntity>();
		entity.Attach(BoltCore.Transfer(attachToken), false);
		BoltCore.Raise(l => l.EntityReceived(entity));
		if (control) entity.GainControl();
		return entity;
	}
}

namespace Bolt
{
	public delegate void AddCallback(Action callback);

	public enum ReliabilityModes { ReliableOrdered = 1 }

	public interface IProtocolToken
	{
		void Read(UdpPacket packet);
		void Write(UdpPacket packet);
	}

	public struct PrefabId
	{
		public int Value;
		public PrefabId(int value) { Value = value; }
	}

	public interface IPrefabPool
	{
		GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation);
		void Destroy(GameObject gameObject);
	}

	public static class PrefabDatabase
	{
		public static GameObject Find(PrefabId id)
		{
			if (BoltCore.prefabs.TryGetValue(id.Value, out var prefab)) return prefab;
			BoltLog.Error($"Could not find game object for PrefabId {id.Value}");
			return null;
		}
	}

	class DefaultPrefabPool : IPrefabPool
	{
		public GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation) => UnityEngine.Object.Instantiate(PrefabDatabase.Find(prefabId), position, rotation);
		public void Destroy(GameObject gameObject) => UnityEngine.Object.Destroy(gameObject);
	}

	// Runs the owners' simulation on Bolt's fixed step.
	class BoltPoll : MonoBehaviour
	{
		void FixedUpdate()
		{
			foreach (var e in BoltNetwork.entities.Where(e => e.isOwner))
				foreach (var b in e.behaviours.Where(b => b != null && b.isActiveAndEnabled))
					BoltCore.Guard(b.SimulateOwner);
		}
	}

	static class BoltCore
	{
		internal static BoltNetworkModes mode;
		internal static IPrefabPool pool;
		internal static readonly List<BoltLog.IWriter> writers = new List<BoltLog.IWriter> { new BoltLog.ConsoleWriter() };
		internal static readonly List<BoltEntity> entities = new List<BoltEntity>();
		internal static readonly Dictionary<int, GameObject> prefabs = new Dictionary<int, GameObject>();
		internal static readonly HashSet<Type> tokenTypes = new HashSet<Type>();
		internal static PhotonSession session;
		internal static ulong lastNetworkId;
		static GameObject behaviourObject;
		static int generation;

		static BoltCore() { EngineDriver.OnReset += Reset; }

		static void Reset()
		{
			mode = BoltNetworkModes.None;
			generation++;
			pool = null; session = null; behaviourObject = null; lastNetworkId = 0;
			writers.Clear(); writers.Add(new BoltLog.ConsoleWriter());
			entities.Clear(); prefabs.Clear(); tokenTypes.Clear();
		}

		internal static IPrefabPool Pool => pool ?? (pool = new DefaultPrefabPool());

		internal static void Start(BoltNetworkModes startMode)
		{
			if (mode != BoltNetworkModes.None)
			{
				BoltLog.Error("Bolt is already running, you must call BoltLauncher.Shutdown() before starting a new instance of Bolt.");
				return;
			}
			mode = startMode;
			generation++;
			behaviourObject = new GameObject("BoltBehaviours");
			UnityEngine.Object.DontDestroyOnLoad(behaviourObject);
			behaviourObject.AddComponent<BoltPoll>();
			UpdateGlobalBehaviours(null);
			BoltLog.Info("Bolt starting as " + startMode);
			Raise(l => l.BoltStartBegin());
			Later(() =>
			{
				Raise(l => l.BoltStartDone());
				if (mode == BoltNetworkModes.Client) Later(() => Raise(l => l.SessionListUpdated(BoltNetwork.SessionList)));
			});
		}

		internal static void Shutdown()
		{
			if (mode == BoltNetworkModes.None) return;
			var done = new List<Action>();
			Raise(l => l.BoltShutdownBegin(done.Add));
			foreach (var e in BoltNetwork.entities) Pool.Destroy(e.gameObject);
			entities.Clear();
			session = null;
			UnityEngine.Object.DestroyImmediate(behaviourObject);
			mode = BoltNetworkModes.None;
			generation++;
			EngineDriver.Later(() => done.ForEach(Guard));
		}

		// Bolt keeps global behaviours on one object: those for this mode and for the scene Bolt loaded (none at start).
		internal static void UpdateGlobalBehaviours(string scene)
		{
			if (behaviourObject == null) return;
			var stubs = typeof(BoltCore).Assembly;
			var types = AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => !a.IsDynamic && (a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name)))
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } });
			foreach (var type in types.Where(t => !t.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(t)))
			{
				var attr = type.GetCustomAttribute<BoltGlobalBehaviourAttribute>();
				if (attr == null || (attr.Mode & mode) != mode) continue;
				var wanted = attr.Scenes.Length == 0 || (scene != null && attr.Scenes.Contains(scene));
				var existing = behaviourObject.GetComponent(type);
				if (wanted && existing == null) behaviourObject.AddComponent(type);
				else if (!wanted && existing != null) UnityEngine.Object.Destroy(existing);
			}
		}

		internal static void Raise(Action<GlobalEventListenerBase> callback)
		{
			foreach (var l in UnityEngine.Object.FindObjectsOfType<GlobalEventListenerBase>().Where(l => l.enabled))
				Guard(() => callback(l));
		}

		// A callback on a later frame, dropped if Bolt was shut down or restarted meanwhile.
		internal static void Later(Action action)
		{
			var g = generation;
			EngineDriver.Later(() => { if (g == generation) action(); });
		}

		internal static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e) { UnityEngine.Debug.LogException(e); }
		}

		internal static void CheckRunning()
		{
			if (mode == BoltNetworkModes.None) throw new InvalidOperationException("You can not do this while Bolt is not running");
		}

		internal static bool CheckClient()
		{
			if (mode == BoltNetworkModes.Client) return true;
			BoltLog.Error("Only a client can connect");
			return false;
		}

		// A token as the receiving peer reads it: written to a packet and read back into a new instance of its registered class.
		internal static IProtocolToken Transfer(IProtocolToken token)
		{
			if (token == null) return null;
			if (!tokenTypes.Contains(token.GetType())) throw new InvalidOperationException($"Token type {token.GetType().Name} is not registered");
			var packet = new UdpPacket();
			token.Write(packet);
			packet.Position = 0;
			var copy = (IProtocolToken)Activator.CreateInstance(token.GetType());
			copy.Read(packet);
			return copy;
		}
	}
}

namespace Bolt.Matchmaking
{
	public static class BoltMatchmaking
	{
		public static UdpSession CurrentSession => BoltCore.session;

		public static void CreateSession(string sessionID, IProtocolToken token = null)
		{
			if (!BoltNetwork.isServer) { BoltLog.Error("Only a server can create a session"); return; }
			// This only records the session for CurrentSession; Bolt also publishes it to the
			// matchmaking service so clients can list and join it.
			BoltCore.session = new PhotonSession(sessionID, token);
		}
	}
}
