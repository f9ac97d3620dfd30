/*
 * A static list of PlayerObject seats: the host's seat has a null connection, each client's seat
 * holds its BoltConnection, and lookups search the list by connection.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The server's seats for the host and the connected clients. The host's seat has no connection.
/// </summary>
public static class PlayerObjectRegistry
{
    public static List<PlayerObject> players = new List<PlayerObject>();

    public static PlayerObject ServerPlayer
    {
        get { return players.FirstOrDefault(p => p.IsServer); }
    }

    public static PlayerObject CreateServerPlayer()
    {
        return CreatePlayer(null);
    }

    public static PlayerObject CreateClientPlayer(BoltConnection connection)
    {
        return CreatePlayer(connection);
    }

    public static PlayerObject GetPlayer(BoltConnection connection)
    {
        // A null connection means the host, so the lookup goes to ServerPlayer; an unknown
        // connection gives null.
        return connection == null ? ServerPlayer : players.FirstOrDefault(p => p.connection == connection);
    }

    private static PlayerObject CreatePlayer(BoltConnection connection)
    {
        var player = new PlayerObject { connection = connection };
        // If a connection has more than one seat, lookups return the one added first.
        players.Add(player);
        return player;
    }
}
