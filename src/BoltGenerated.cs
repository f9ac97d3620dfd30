// Network types the networking library generates from the project's config: prefab ids, states, objects, events,
// their listener interfaces and the listener classes with an OnEvent for each event.
using Bolt;

/// <summary>
/// Defines the networked data the game syncs: prefab ids, objects, states, events and listener
/// bases. Object and state setters all go through Set with the property's own name. States hold
/// nested objects by binding them in their constructors, and the game state also holds an array of
/// eight player infos. Global events are created with no entity, while entity events take the
/// entity passed to Create. Raising an event calls OnEvent only on a listener that implements that
/// event's interface. The two listener base classes implement those interfaces with empty virtual
/// handlers, so a subclass overrides only what it handles.
/// </summary>
public static class BoltPrefabs
{
	/// <summary>
	/// Prefabs.Register pairs each id with its prefab; the ids run 1 to 4 in alphabetical order of
	/// the names.
	/// </summary>
	public static readonly PrefabId BonusBoat = new PrefabId(1);
	public static readonly PrefabId GameData = new PrefabId(2);
	public static readonly PrefabId Player = new PrefabId(3);
	public static readonly PrefabId SharkTarget = new PrefabId(4);
}

#region Objects

/// <summary>
/// One player's synced scoreboard entry; every setter passes its own property name to Set.
/// </summary>
public class PlayerInfo : NetworkObject
{
	string playerName, playerNickname;
	UnityEngine.Color playerColor;
	int playerScore, boatLevel;
	bool isShark, isDisabled;

	public string PlayerName { get => playerName; set => Set(ref playerName, value, nameof(PlayerName)); }
	public string PlayerNickname { get => playerNickname; set => Set(ref playerNickname, value, nameof(PlayerNickname)); }
	public UnityEngine.Color PlayerColor { get => playerColor; set => Set(ref playerColor, value, nameof(PlayerColor)); }
	public int PlayerScore { get => playerScore; set => Set(ref playerScore, value, nameof(PlayerScore)); }
	public int BoatLevel { get => boatLevel; set => Set(ref boatLevel, value, nameof(BoatLevel)); }
	public bool IsShark { get => isShark; set => Set(ref isShark, value, nameof(IsShark)); }
	public bool IsDisabled { get => isDisabled; set => Set(ref isDisabled, value, nameof(IsDisabled)); }
}

public class SharkInfo : NetworkObject
{
	string playerName, playerNickname;
	int sharkScore, sharkLevel, currentHealth;
	bool isSharkAvailable;

	public string PlayerName { get => playerName; set => Set(ref playerName, value, nameof(PlayerName)); }
	public string PlayerNickname { get => playerNickname; set => Set(ref playerNickname, value, nameof(PlayerNickname)); }
	public int SharkScore { get => sharkScore; set => Set(ref sharkScore, value, nameof(SharkScore)); }
	public int SharkLevel { get => sharkLevel; set => Set(ref sharkLevel, value, nameof(SharkLevel)); }
	public int CurrentHealth { get => currentHealth; set => Set(ref currentHealth, value, nameof(CurrentHealth)); }
	public bool IsSharkAvailable { get => isSharkAvailable; set => Set(ref isSharkAvailable, value, nameof(IsSharkAvailable)); }
}

#endregion

#region States

public interface IGameState : IState
{
	float GameTime { get; set; }
	int GameStartCountDown { get; set; }
	float LevelRotation { get; set; }
	int ChosenLevel { get; set; }
	NetworkArray_Objects<PlayerInfo> PlayerScores { get; }
	SharkInfo SharkData { get; }
}

class GameState : NetworkState, IGameState
{
	float gameTime, levelRotation;
	int gameStartCountDown, chosenLevel;

	public GameState()
	{
		// A fixed capacity of eight player entries, owned by this state under the name
		// PlayerScores.
		PlayerScores = new NetworkArray_Objects<PlayerInfo>(this, nameof(PlayerScores), 8);
		// The shark info is bound under its property name, so it is part of this state.
		SharkData = Bind(new SharkInfo(), nameof(SharkData));
	}

	public float GameTime { get => gameTime; set => Set(ref gameTime, value, nameof(GameTime)); }
	public int GameStartCountDown { get => gameStartCountDown; set => Set(ref gameStartCountDown, value, nameof(GameStartCountDown)); }
	public float LevelRotation { get => levelRotation; set => Set(ref levelRotation, value, nameof(LevelRotation)); }
	public int ChosenLevel { get => chosenLevel; set => Set(ref chosenLevel, value, nameof(ChosenLevel)); }
	public NetworkArray_Objects<PlayerInfo> PlayerScores { get; }
	public SharkInfo SharkData { get; }
}

public interface IPlayerState : IState
{
	NetworkTransform Transform { get; }
	PlayerInfo PlayerInfo { get; }
	bool CanMove { get; set; }
}

class PlayerState : NetworkState, IPlayerState
{
	bool canMove;

	/// <summary>
	/// Binding ties the player info to this state, as the game state does with its shark data.
	/// </summary>
	public PlayerState() { PlayerInfo = Bind(new PlayerInfo(), nameof(PlayerInfo)); }

	/// <summary>
	/// The transform is a plain new instance, not set through Set.
	/// </summary>
	public NetworkTransform Transform { get; } = new NetworkTransform();
	public PlayerInfo PlayerInfo { get; }
	public bool CanMove { get => canMove; set => Set(ref canMove, value, nameof(CanMove)); }
}

public interface ISharkState : IState
{
	NetworkTransform SharkTransform { get; }
	int Health { get; set; }
	float XDIR { get; set; }
}

class SharkState : NetworkState, ISharkState
{
	int health;
	float xdir;

	public NetworkTransform SharkTransform { get; } = new NetworkTransform();
	public int Health { get => health; set => Set(ref health, value, nameof(Health)); }
	public float XDIR { get => xdir; set => Set(ref xdir, value, nameof(XDIR)); }
}

public interface IBonusBoatState : IState
{
	NetworkTransform Transform { get; }
}

class BonusBoatState : NetworkState, IBonusBoatState
{
	public NetworkTransform Transform { get; } = new NetworkTransform();
}

#endregion

#region Global events (server to everyone)

public class ServerSharkSelection : Bolt.Event
{
	/// <summary>
	/// The private constructor passes no entity; instances come only from Create.
	/// </summary>
	ServerSharkSelection() : base(null) { }
	public static ServerSharkSelection Create(ReliabilityModes reliability) => new ServerSharkSelection();
	public BoltEntity EntityToTransform { get; set; }
	public float Size { get; set; }
	/// <summary>
	/// A listener that doesn't implement the event's interface is skipped.
	/// </summary>
	protected override void Raise(object listener) => (listener as IServerSharkSelectionListener)?.OnEvent(this);
}

public class ServerGrowSharkEvent : Bolt.Event
{
	ServerGrowSharkEvent() : base(null) { }
	public static ServerGrowSharkEvent Create(ReliabilityModes reliability) => new ServerGrowSharkEvent();
	public BoltEntity EntityToGrow { get; set; }
	public float Size { get; set; }
	protected override void Raise(object listener) => (listener as IServerGrowSharkEventListener)?.OnEvent(this);
}

public class ServerDisablePlayer : Bolt.Event
{
	ServerDisablePlayer() : base(null) { }
	public static ServerDisablePlayer Create(ReliabilityModes reliability) => new ServerDisablePlayer();
	public BoltEntity EntityToDisable { get; set; }
	public bool FinalSeconds { get; set; }
	public bool Eaten { get; set; }
	protected override void Raise(object listener) => (listener as IServerDisablePlayerListener)?.OnEvent(this);
}

public class SpawnPickupOnCollision : Bolt.Event
{
	SpawnPickupOnCollision() : base(null) { }
	public static SpawnPickupOnCollision Create(ReliabilityModes reliability) => new SpawnPickupOnCollision();
	public string Locations { get; set; }
	public string InstanceId { get; set; }
	public BoltEntity DestroyedPlayer { get; set; }
	protected override void Raise(object listener) => (listener as ISpawnPickupOnCollisionListener)?.OnEvent(this);
}

public class ServerPickedUpEvent : Bolt.Event
{
	ServerPickedUpEvent() : base(null) { }
	public static ServerPickedUpEvent Create(ReliabilityModes reliability) => new ServerPickedUpEvent();
	public string InstanceId { get; set; }
	protected override void Raise(object listener) => (listener as IServerPickedUpEventListener)?.OnEvent(this);
}

public class CreatePickUpEvent : Bolt.Event
{
	CreatePickUpEvent() : base(null) { }
	public static CreatePickUpEvent Create(ReliabilityModes reliability) => new CreatePickUpEvent();
	public string PickUpId { get; set; }
	public string InstanceId { get; set; }
	public UnityEngine.Vector3 Position { get; set; }
	public UnityEngine.Quaternion Rotation { get; set; }
	protected override void Raise(object listener) => (listener as ICreatePickUpEventListener)?.OnEvent(this);
}

public interface IServerSharkSelectionListener { void OnEvent(ServerSharkSelection evnt); }
public interface IServerGrowSharkEventListener { void OnEvent(ServerGrowSharkEvent evnt); }
public interface IServerDisablePlayerListener { void OnEvent(ServerDisablePlayer evnt); }
public interface ISpawnPickupOnCollisionListener { void OnEvent(SpawnPickupOnCollision evnt); }
public interface IServerPickedUpEventListener { void OnEvent(ServerPickedUpEvent evnt); }
public interface ICreatePickUpEventListener { void OnEvent(CreatePickUpEvent evnt); }

#endregion

#region Entity events

public class GameEndEvent : Bolt.Event
{
	/// <summary>
	/// Entity events are created with, and carry, the entity passed to Create.
	/// </summary>
	GameEndEvent(BoltEntity entity) : base(entity) { }
	public static GameEndEvent Create(BoltEntity entity) => new GameEndEvent(entity);
	public string WinnerName { get; set; }
	protected override void Raise(object listener) => (listener as IGameEndEventListener)?.OnEvent(this);
}

public class GiveExperienceEvent : Bolt.Event
{
	GiveExperienceEvent(BoltEntity entity) : base(entity) { }
	public static GiveExperienceEvent Create(BoltEntity entity) => new GiveExperienceEvent(entity);
	public int Experience { get; set; }
	protected override void Raise(object listener) => (listener as IGiveExperienceEventListener)?.OnEvent(this);
}

public interface IGameEndEventListener { void OnEvent(GameEndEvent evnt); }
public interface IGiveExperienceEventListener { void OnEvent(GiveExperienceEvent evnt); }

#endregion

namespace Bolt
{
	/// <summary>
	/// Implements every global listener interface with an empty virtual OnEvent.
	/// </summary>
	public class GlobalEventListener : BoltInternal.GlobalEventListenerBase, IServerSharkSelectionListener,
		IServerGrowSharkEventListener, IServerDisablePlayerListener, ISpawnPickupOnCollisionListener,
		IServerPickedUpEventListener, ICreatePickUpEventListener
	{
		public virtual void OnEvent(ServerSharkSelection evnt) { }
		public virtual void OnEvent(ServerGrowSharkEvent evnt) { }
		public virtual void OnEvent(ServerDisablePlayer evnt) { }
		public virtual void OnEvent(SpawnPickupOnCollision evnt) { }
		public virtual void OnEvent(ServerPickedUpEvent evnt) { }
		public virtual void OnEvent(CreatePickUpEvent evnt) { }
	}

	/// <summary>
	/// The same for the two entity events, for any state type.
	/// </summary>
	public class EntityEventListener<TState> : EntityEventListenerBase<TState>, IGameEndEventListener, IGiveExperienceEventListener
		where TState : IState
	{
		public virtual void OnEvent(GameEndEvent evnt) { }
		public virtual void OnEvent(GiveExperienceEvent evnt) { }
	}
}
