// Stand-in for Netcode for GameObjects: one instance, nothing on a wire.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode;

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Singleton;

    public NetworkSceneManager SceneManager = new();
    public Action<ulong> OnClientConnectedCallback;
    public List<ulong> ConnectedClientsIds = new();
    public ulong LocalClientId;
    public bool IsConnectedClient, IsHost, IsServer;

    void Awake()
    {
        Singleton = this;
        DontDestroyOnLoad(gameObject);
    }

    public void StartHost()
    {
        IsServer = IsHost = IsConnectedClient = true;
        ConnectedClientsIds.Add(LocalClientId = 0);
        OnClientConnectedCallback?.Invoke(LocalClientId);
    }

    /// <summary>
    /// Marks the client as connected at once with id 1; in Netcode the client connects
    /// asynchronously and the server assigns its id.
    /// </summary>
    public void StartClient()
    {
        LocalClientId = 1;
        IsConnectedClient = true;
    }
}

public class NetworkSceneManager
{
    public Action<string, LoadSceneMode, List<ulong>, List<ulong>> OnLoadEventCompleted;

    public void LoadScene(string sceneName, LoadSceneMode loadSceneMode)
    {
        if (!NetworkManager.Singleton.IsServer)
        {
            Debug.Log("Only the server loads scenes");
            return;
        }
        SceneManager.sceneLoaded += SceneLoaded;
        SceneManager.LoadScene(sceneName);
    }

    void SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        SceneManager.sceneLoaded -= SceneLoaded;
        foreach (NetworkObject networkObject in UnityEngine.Object.FindObjectsOfType<NetworkObject>()) networkObject.SpawnWithOwnership(0);
        OnLoadEventCompleted?.Invoke(scene.name, loadSceneMode, NetworkManager.Singleton.ConnectedClientsIds, new());
    }
}

public class NetworkObject : MonoBehaviour
{
    public ulong OwnerClientId;

    /// <summary>
    /// Only sets the owner and calls OnNetworkSpawn; Netcode's version throws when not called on
    /// the server.
    /// </summary>
    public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false)
    {
        OwnerClientId = clientId;
        foreach (NetworkBehaviour behaviour in gameObject.components.OfType<NetworkBehaviour>()) behaviour.OnNetworkSpawn();
    }

    void OnDestroy()
    {
        foreach (NetworkBehaviour behaviour in gameObject.components.OfType<NetworkBehaviour>()) behaviour.OnNetworkDespawn();
    }
}

public class NetworkBehaviour : MonoBehaviour
{
    public ulong OwnerClientId => GetComponent<NetworkObject>().OwnerClientId;
    public bool IsOwner => OwnerClientId == NetworkManager.Singleton.LocalClientId;
    public bool IsServer => NetworkManager.Singleton.IsServer;
    public bool IsHost => NetworkManager.Singleton.IsHost;

    public virtual void OnNetworkSpawn() { }
    public virtual void OnNetworkDespawn() { }
}

public enum NetworkVariableReadPermission { Everyone }

public enum NetworkVariableWritePermission { Server, Owner }

public class NetworkVariable<T>
{
    T current;
    public Action<T, T> OnValueChanged;

    public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = default, NetworkVariableWritePermission writePerm = default) => current = value;

    public T Value
    {
        get => current;
        set
        {
            T previousValue = current;
            current = value;
            if (!EqualityComparer<T>.Default.Equals(previousValue, value)) OnValueChanged?.Invoke(previousValue, value);
        }
    }
}

public interface INetworkSerializable
{
    void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
}

public interface IReaderWriter { }

public class BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
{
    /// <summary>
    /// Empty body: nothing is read or written, unlike Netcode's serializer.
    /// </summary>
    public void SerializeValue<T>(ref T value) { }
}
