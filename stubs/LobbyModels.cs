// Stand-in for Unity Lobby's models.
using Unity.Services.Authentication;

namespace Unity.Services.Lobbies.Models;

public class Lobby
{
    public string Id = Guid.NewGuid().ToString("N"), HostId;
    public List<Player> Players = new();
    public Dictionary<string, DataObject> Data;
    internal float lastHeartbeat = UnityEngine.Time.time;
}

// A new Player is the signed-in one unless its Id is set.
public class Player
{
    public string Id = AuthenticationService.Instance.PlayerId;
    public Dictionary<string, PlayerDataObject> Data;
}

public class DataObject
{
    public enum VisibilityOptions { Public, Member }

    public string Value;

    /// <summary>
    /// Visibility is dropped; the real service enforces it.
    /// </summary>
    public DataObject(VisibilityOptions visibility, string value) => Value = value;
}

public class PlayerDataObject : DataObject
{
    public PlayerDataObject(VisibilityOptions visibility, string value) : base(visibility, value) { }
}
