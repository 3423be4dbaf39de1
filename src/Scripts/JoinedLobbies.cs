/*
 * Keeps one lobby reference alive across scene loads as a singleton: the first instance survives
 * and later copies destroy themselves. On quit it asks the Lobby service to remove this player
 * from that lobby and logs service errors.
 */
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using UnityEngine;

public class JoinedLobbies : MonoBehaviour
{
    public static JoinedLobbies instance;

    public Unity.Services.Lobbies.Models.Lobby lobby;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public async void OnApplicationQuit()
    {
        try
        {
            if (lobby == null) return;
            await LobbyService.Instance.RemovePlayerAsync(lobby.Id, AuthenticationService.Instance.PlayerId);
        }
        catch(LobbyServiceException e)
        {
            Debug.Log(e.Message);
        }
    }
}
