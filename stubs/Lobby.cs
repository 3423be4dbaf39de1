// Stand-in for Unity's Lobby service, in memory.
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;
using UnityEngine;

namespace Unity.Services.Lobbies;

public class LobbyServiceException : Exception { }

public class CreateLobbyOptions
{
    public bool IsPrivate;
    public Player Player;
    public Dictionary<string, DataObject> Data;
}

public class JoinLobbyByIdOptions
{
    public Player Player;
}

public class UpdateLobbyOptions
{
    public Dictionary<string, DataObject> Data;
}

public class LobbyEventCallbacks
{
    public Action<ILobbyChanges> LobbyChanged;
    public Action KickedFromLobby;
}

public interface ILobbyChanges
{
    LobbyChanges Data { get; }
    void ApplyToLobby(Lobby lobby);
}

public class LobbyChanges : ILobbyChanges
{
    public bool Changed;
    public LobbyChanges Data => this;

    // The lobbies handed out are the service's own.
    public void ApplyToLobby(Lobby lobby) { }
}

public class LobbyService
{
    public static LobbyService Instance = new();

    Dictionary<string, Lobby> lobbies = new();
    List<(Lobby lobby, string playerId, LobbyEventCallbacks callbacks)> subscriptions = new();

    // A lobby with no heartbeat for 30 seconds is gone.
    Lobby Find(string lobbyId) => lobbies.TryGetValue(lobbyId, out Lobby lobby) && Time.time - lobby.lastHeartbeat <= 30 ? lobby : throw new LobbyServiceException();

    /// <summary>
    /// The name, player limit and privacy option are ignored here; Unity's Lobby service keeps them
    /// and refuses a join once maxPlayers are in.
    /// </summary>
    public async Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
    {
        var lobby = new Lobby { HostId = options.Player.Id, Players = { options.Player }, Data = options.Data };
        return lobbies[lobby.Id] = lobby;
    }

    public async Task<Lobby> JoinLobbyByIdAsync(string lobbyId, JoinLobbyByIdOptions options) => Change(lobbyId, false, lobby => lobby.Players.Add(options.Player));

    public async Task<Lobby> UpdateLobbyAsync(string lobbyId, UpdateLobbyOptions options) => Change(lobbyId, true, lobby => options.Data.ToList().ForEach(data => lobby.Data[data.Key] = data.Value));

    public async Task RemovePlayerAsync(string lobbyId, string playerId) => Change(lobbyId, false, lobby => lobby.Players.RemoveAll(player => player.Id == playerId));

    public async Task SendHeartbeatPingAsync(string lobbyId) => Find(lobbyId).lastHeartbeat = Time.time;

    public async Task SubscribeToLobbyEventsAsync(string lobbyId, LobbyEventCallbacks callbacks) => subscriptions.Add((Find(lobbyId), AuthenticationService.Instance.PlayerId, callbacks));

    // As from the server: a handler's exception is logged.
    Lobby Change(string lobbyId, bool dataChanged, Action<Lobby> change)
    {
        Lobby lobby = Find(lobbyId);
        change(lobby);
        foreach (var subscription in subscriptions.Where(subscription => subscription.lobby == lobby).ToList())
        {
            try
            {
                if (lobby.Players.Exists(player => player.Id == subscription.playerId)) subscription.callbacks.LobbyChanged?.Invoke(new LobbyChanges { Changed = dataChanged });
                else if (subscriptions.Remove(subscription)) subscription.callbacks.KickedFromLobby?.Invoke();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
        return lobby;
    }
}
