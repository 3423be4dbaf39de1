/*
 * Runs the pre-game lobby. On entry it creates a private lobby for four players with this player
 * as host, or redraws a lobby already held in the JoinedLobbies singleton. Other players join by
 * lobby id and subscribe to change events. The host starts a Relay allocation, starts Netcode as
 * host and publishes the Relay join code in the lobby data. Clients receive that code through
 * LobbyChanged and connect in TryConnectToRelay.
 */
using System.Collections.Generic;
using System.Collections;
using TMPro;
using UnityEngine;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Authentication;
using Unity.Services.Relay;
using Unity.Networking.Transport.Relay;
using Unity.Services.Relay.Models;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using System.Linq;

public class LobbyManager : MonoBehaviour
{
    /// <summary>
    /// Kept on the persistent singleton, so the lobby survives scene reloads and Start can tell
    /// whether one is already held.
    /// </summary>
    public Lobby lobby
    {
        get
        {
            return JoinedLobbies.instance.lobby;
        }
        set
        {
            JoinedLobbies.instance.lobby = value;
        }
    }

    /// <summary>
    /// Lobbies created or joined here; index 0 is used for heartbeats and as the fallback after a
    /// kick.
    /// </summary>
    [SerializeField] List<Lobby> joinedLobbies = new List<Lobby>();
    [SerializeField] private GameObject NameChanger;
    [SerializeField] private TMP_InputField playerNameField;
    [SerializeField] private TextMeshProUGUI mapName;
    [SerializeField] private TextMeshProUGUI playerName;
    [SerializeField] private LobbyMembersView lobbyMembersView;
    [SerializeField] private TMP_InputField lobbyIdInputField;

    private void KickPlayer(string playerId)
    {
        // Only the host may remove players; for anyone else no request is sent.
        if (lobby.HostId == AuthenticationService.Instance.PlayerId)
        {
            LobbyService.Instance.RemovePlayerAsync(lobby.Id, playerId);
        }
    }

    private void Start()
    {
        try
        {
            playerName.text = AuthenticationService.Instance.PlayerName;
        }
        catch (AuthenticationException e)
        {
            Debug.Log(e.Message);
        }
        // A null lobby means the scene was entered fresh, so a new lobby is created; otherwise the
        // held lobby is redrawn.
        if (lobby == null)
        {
            CreateLobbyAsync();
        }
        else
        {
            UpdateLobbyVisuals();
        }
    }



    private void OnEnable()
    {
        lobbyMembersView.OnKickPlayer += KickPlayer;
    }

    private void OnDisable()
    {
        lobbyMembersView.OnKickPlayer -= KickPlayer;
    }


    private async void CreateLobbyAsync()
    {
        var options = new CreateLobbyOptions();
        options.IsPrivate = true;
        options.Player = new Player
        {
            Data = new Dictionary<string, PlayerDataObject>()
        };
        // Map starts as Map1 and is later used as a scene name by LoadNextScene.
        options.Data = new Dictionary<string, DataObject> { { "Map", new DataObject(DataObject.VisibilityOptions.Member, "Map1") } };
        options.Player.Data.Add("playerName", new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, playerName.text));
        try
        {
            // The lobby is named after the player with "'s lobby" added and has room for four
            // players.
            lobby = await LobbyService.Instance.CreateLobbyAsync(AuthenticationService.Instance.PlayerName + "'s lobby", 4, options);
            SubscribeToLobbyEvents();
            UpdateLobbyVisuals();
            joinedLobbies.Add(lobby);
            // The heartbeat runs on the persistent singleton, so it keeps running after this scene
            // unloads.
            JoinedLobbies.instance.StartCoroutine(HeartbeatLobby());
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e.Message);
        }
    }


    private void LobbyChanged(ILobbyChanges changes)
    {
        Debug.Log("Lobby changed");
        Debug.Log(changes.Data.Changed);

        // Changes are merged into the held lobby before redrawing, and a newly added JoinCode then
        // connects this client to Relay.
        changes.ApplyToLobby(lobby);

        UpdateLobbyVisuals();
        TryConnectToRelay();
        
    }

    public void CopyLobbyID()
    {
        // TextEditor serves as a route to the system clipboard: select all of its text, then copy
        // it.
        var textEditor = new TextEditor();
        textEditor.text = lobby.Id;
        textEditor.SelectAll();
        textEditor.Copy();
    }

    public void UpdateLobbyVisuals()
    {
        lobbyMembersView.lobby = lobby;
        lobbyMembersView.Refresh();
        mapName.text = lobby.Data["Map"].Value;
    }

    public void JoinLobbyPressed()
    {
        JoinLobby(lobbyIdInputField.text);
    }

    public void LoadNextScene()
    {
        // The Map value must name a scene that Netcode can load; Single mode replaces the current
        // scene.
        NetworkManager.Singleton.SceneManager.LoadScene(lobby.Data["Map"].Value, UnityEngine.SceneManagement.LoadSceneMode.Single);
    }

    public async void JoinLobby(string lobbyId)
    {
        try
        {
            JoinLobbyByIdOptions options = new JoinLobbyByIdOptions();
            options.Player = new Player
            {
                Data = new Dictionary<string, PlayerDataObject>()
            };
            // Joining players store their name with Member visibility, while the creator uses
            // Public.
            options.Player.Data.Add("playerName", new PlayerDataObject(PlayerDataObject.VisibilityOptions.Member, AuthenticationService.Instance.PlayerName)); 
            lobby = await LobbyService.Instance.JoinLobbyByIdAsync(lobbyId, options);
            joinedLobbies.Add(lobby);
            SubscribeToLobbyEvents();
            UpdateLobbyVisuals();
            // Tried at once in case the host had already published a join code before this player
            // joined.
            TryConnectToRelay();
        }
        catch (LobbyServiceException e)
        {
            Debug.Log(e.Message);
        }
    }

    private void TryConnectToRelay()
    {
        // Does nothing without a JoinCode entry, and an already connected client skips it, so
        // repeated lobby changes do not reconnect.
        if (lobby.Data == null) return;

        if (lobby.Data.TryGetValue("JoinCode", out DataObject dataObject))
        {
            if (NetworkManager.Singleton.IsConnectedClient) return;
            Debug.Log(dataObject.Value);
            JoinRelayServer(dataObject.Value);
        }
    }

    private async void SubscribeToLobbyEvents()
    {
        var callbacks = new LobbyEventCallbacks();
        callbacks.LobbyChanged += LobbyChanged;
        callbacks.KickedFromLobby += KickedFromLobby;
        await LobbyService.Instance.SubscribeToLobbyEventsAsync(lobby.Id, callbacks);
    }

    private void KickedFromLobby()
    {
        // Falls back to the first lobby in joinedLobbies and redraws it.
        lobby = joinedLobbies[0];
        UpdateLobbyVisuals();
        Debug.Log("You were kicked from the lobby");
    }

    public async void AsyncStartGame()
    {
        // Already connected through Relay: skip the allocation and go straight to the scene load.
        if (NetworkManager.Singleton.IsConnectedClient)
        {
            LoadNextScene();
            return;
        }
        try
        {
            // Order matters: the transport needs the Relay data before StartHost, and the join
            // code is published only once hosting has begun, so clients that see it can connect.
            var allocation = await RelayService.Instance.CreateAllocationAsync(4);
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(new RelayServerData(allocation, "dtls"));
            NetworkManager.Singleton.StartHost();

            var joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            UpdateLobbyOptions options = new UpdateLobbyOptions();
            options.Data = new Dictionary<string, DataObject>
            {
                { "JoinCode" , new DataObject(DataObject.VisibilityOptions.Public, joinCode) }
            };
            lobby = await LobbyService.Instance.UpdateLobbyAsync(lobby.Id, options);

            if (!NetworkManager.Singleton.IsHost) return;
            LoadNextScene();
        }
        catch (RelayServiceException e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Writes the chosen name as the lobby's Map; other members receive it through LobbyChanged.
    /// </summary>
    public async void SelectMap(string name)
    {
        if (lobby == null) return;
        try
        {
            Debug.Log("Updating lobby");
            UpdateLobbyOptions options = new UpdateLobbyOptions();
            options.Data = new Dictionary<string, DataObject>();
            options.Data.Add("Map", new DataObject(DataObject.VisibilityOptions.Member, name));
            lobby = await LobbyService.Instance.UpdateLobbyAsync(lobby.Id, options);
            UpdateLobbyVisuals();
            Debug.Log("Updated");
        }
        catch (LobbyServiceException e)
        {
            Debug.Log("error");
            Debug.Log(e.Message);
        }
    }

    public async void JoinRelayServer(string joinCode)
    {
        var joinAllocation = await RelayService.Instance.JoinAllocationAsync(joinCode);
        NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(new RelayServerData(joinAllocation, "dtls"));
        NetworkManager.Singleton.StartClient();
    }


    /// <summary>
    /// Pings the first lobby every 15 seconds by starting itself again on the singleton after each
    /// wait.
    /// </summary>
    private IEnumerator HeartbeatLobby()
    {
        yield return new WaitForSeconds(15);
        LobbyService.Instance.SendHeartbeatPingAsync(joinedLobbies[0].Id);
        JoinedLobbies.instance.StartCoroutine(HeartbeatLobby());
    }

    public void ChangeName()
    {
        ChangeName(playerNameField.text);
    }

    public async void ChangeName(string name)
    {
        try
        {
            // Null or empty names are ignored, and any failure from the name update is swallowed.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            await AuthenticationService.Instance.UpdatePlayerNameAsync(name);
        }
        catch (System.Exception)
        {
        }
    }

    public void ToggleNameChanger()
    {
        NameChanger.SetActive(!NameChanger.activeSelf);
    }


}
