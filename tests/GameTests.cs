/*
 * Drives the whole game through Program.Do with the console's text commands, after the constructor
 * restarts the world with Program.Start, so each test opens at the main menu in the player's own
 * lobby. Tests read the screen through active texts and lobby rows, and play other players (X and
 * Y) by calling LobbyService directly, which fires the lobby callbacks the game subscribed to.
 */
using TMPro;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using UnityEngine;
using Xunit;
using static Program;
using static UnityEngine.Object;

public class GameTests
{
    static Lobby Lobby => JoinedLobbies.instance.lobby;
    static string Name => AuthenticationService.Instance.PlayerName;
    static string[] Texts => FindObjectsOfType<TextMeshProUGUI>().Select(text => text.text).ToArray();
    static LobbyMemberView[] Rows => FindObjectsOfType<LobbyMemberView>();

    public GameTests() => Start();

    // Player X's own lobby; with a lobby id, X's change to it.
    static Lobby ActAsX(string key, string value, string lobbyId = null)
    {
        var data = new Dictionary<string, DataObject> { { key, new DataObject(DataObject.VisibilityOptions.Public, value) } };
        // Creating gives a lobby hosted by X that the local player is not in; updating goes
        // through the service's change path, so subscribers get LobbyChanged. These service
        // methods never await, so Result returns at once.
        return (lobbyId == null
            ? LobbyService.Instance.CreateLobbyAsync("X", 4, new CreateLobbyOptions { Player = new Player { Id = "X", Data = new() }, Data = data })
            : LobbyService.Instance.UpdateLobbyAsync(lobbyId, new UpdateLobbyOptions { Data = data })).Result;
    }

    [Fact]
    public void LobbyScreenNameCopyAndMap()
    {
        // Text order follows live objects and their components: the menu's name and map, then the
        // one row's name and host label.
        Assert.Equal(new[] { Name, "Map1", Name, "Host" }, Texts);
        Assert.False(Rows.Single().KickPlayer.interactable);
        Do("ToggleNameChanger");
        Assert.Equal(2, FindObjectsOfType<TMP_InputField>().Length);
        Do("type playerNameField Tanker");
        Do("ChangeName");
        // An empty name leaves the earlier one in place, as the next assertion shows.
        Do("type playerNameField ");
        Do("ChangeName");
        Assert.Equal("Tanker", Name);
        Do("CopyLobbyID");
        Assert.Equal(Lobby.Id, GUIUtility.systemCopyBuffer);
        Do("SelectMap Map2");
        Assert.Contains("Map2", Texts);
    }

    [Fact]
    public async Task JoinAndKick()
    {
        Do("wait 10");
        Lobby own = Lobby, other = ActAsX("Map", "Map1");
        Do("JoinLobby unknown");
        Assert.Same(own, Lobby);
        Do("type lobbyIdInputField " + other.Id);
        Do("JoinLobbyPressed");
        Assert.Equal(new[] { "X", "Host", Name, "" }, Rows.SelectMany(row => new[] { row.PlayerName.text, row.IsHostLabel.text }));
        Assert.DoesNotContain(Rows, row => row.KickPlayer.interactable);
        ActAsX("Map", "Map2", other.Id);
        Assert.Contains("Map2", Texts);
        ActAsX("JoinCode", await RelayService.Instance.GetJoinCodeAsync((await RelayService.Instance.CreateAllocationAsync(4)).AllocationId), other.Id);
        Assert.True(NetworkManager.Singleton.IsConnectedClient && !NetworkManager.Singleton.IsHost);
        // The clock passes 30 s here, so the own lobby is still found only if a heartbeat reached
        // it in the last 30 s; X's lobby, made after the 10 s wait, is younger.
        Do("wait 21");
        // Removing the local player from X's lobby sends it KickedFromLobby; Y joining the own
        // lobby gives its host a second, kickable row.
        await LobbyService.Instance.RemovePlayerAsync(other.Id, AuthenticationService.Instance.PlayerId);
        await LobbyService.Instance.JoinLobbyByIdAsync(own.Id, new JoinLobbyByIdOptions { Player = new Player { Id = "Y", Data = new() } });
        Assert.True(Rows[1].KickPlayer.interactable);
        Do("kick 1");
        Assert.Single(Rows);
    }

    [Fact]
    public void GameAndBackToMainMenu()
    {
        Lobby lobby = Lobby;
        Do("AsyncStartGame");
        Assert.True(lobby.Data.ContainsKey("JoinCode") && NetworkManager.Singleton.IsHost);
        NetworkManager.Singleton.OnClientConnectedCallback(1);
        var tanks = FindObjectsOfType<TankPlayer>().Select(tank => tank.transform).ToArray();
        Assert.Equal(new[] { new Vector3(-5, 0), new Vector3(5, 0) }, tanks.Select(tank => tank.position));
        // The axis holds for four frames: 4 × speed 4 × 1/32 s is 0.5 of movement, and the facing
        // stays (1, 0) for the shot.
        Do("axis Horizontal 1");
        Do("axis Horizontal 0");
        Assert.True(tanks[0].position.x > -5);
        Assert.Equal(tanks[0].position, FindObjectOfType<CameraFollower>().transform.position);

        Do("press Fire1");
        Bullet bullet = FindObjectsOfType<Bullet>().Single(bullet => bullet.IsAlive.Value);
        Assert.True(bullet.GetComponent<SpriteRenderer>().enabled && bullet.transform.position.x > tanks[0].position.x + 1);
        Engine.Call(bullet, "OnCollisionEnter2D", new Collision2D { transform = FindObjectOfType<Map>().transform, contacts = Enumerable.Repeat(new ContactPoint2D { normal = new Vector3(-1, 0) }, 2).ToArray() });
        Assert.Equal(new Vector3(-1, 0), bullet.GetComponent<Rigidbody2D>().velocity);
        Do("wait 5");
        Assert.False(bullet.GetComponent<SpriteRenderer>().enabled);
        // Four presses but three bullets alive, since each tank's pool holds three.
        for (int i = 0; i < 4; i++) Do("press Fire1");
        Assert.Equal(3, FindObjectsOfType<Bullet>().Count(bullet => bullet.IsAlive.Value));

        // The check runs before each hit, so two hits leave the tank in place and the third sends
        // it to the other spawn point.
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(new Vector3(5, 0), tanks[1].position);
            Engine.Call(bullet, "OnCollisionEnter2D", new Collision2D { transform = tanks[1] });
        }
        Assert.Equal(new Vector3(-5, 0), tanks[1].position);
        Assert.Equal(new[] { Name, "1", "0", "", "0", "1" }, Texts);

        Do("GoMainMenu");
        Assert.Same(lobby, Lobby);
        Assert.Equal(new[] { Name, "Map1", Name, "Host" }, Texts);
        Assert.Single(FindObjectsOfType<JoinedLobbies>());
        Do("wait 40");
        Assert.False(Do("quit"));
        Assert.Empty(lobby.Players);
    }
}
