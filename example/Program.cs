// The start program: plays Unity's player, the screen and the keyboard.
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Prints what a player would see after Start and after each command: the scene name, active
    /// texts and input fields, enabled sprite positions and the clipboard. A closed input (ReadLine
    /// gives null) counts as quit, and the loop ends when Do returns false.
    /// </summary>
    public static void Main()
    {
        Start();
        do
        {
            Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
            foreach (var text in FindObjectsOfType<TextMeshProUGUI>()) Console.WriteLine("text " + text.text);
            foreach (var field in FindObjectsOfType<TMP_InputField>()) Console.WriteLine("field " + field.text);
            foreach (var sprite in FindObjectsOfType<SpriteRenderer>().Where(sprite => sprite.enabled)) Console.WriteLine("sprite at " + sprite.transform.position);
            Console.WriteLine("clipboard " + GUIUtility.systemCopyBuffer);
        }
        while (Do(Console.ReadLine() ?? "quit"));
    }

    public static void Start()
    {
        // Destroys every live object and drops coroutines, so each call (one per test) starts from
        // an empty world.
        Engine.Reset();
        // List order is the build index, so Bootstrap, index 0, loads first; the maps differ only
        // in spawn points, Map1 at x = -5 and 5, Map2 at y = -5 and 5.
        SceneManager.scenes = new()
        {
            ("Bootstrap", Bootstrap),
            ("MainMenu", MainMenu),
            ("Map1", () => Map(Point(-5, 0), Point(5, 0))),
            ("Map2", () => Map(Point(0, -5), Point(0, 5))),
        };
        SceneManager.LoadScene(0);
        Do("wait 0.1");
    }

    // A person's line, then a few frames; false once the game quits.
    public static bool Do(string line)
    {
        // At most three parts, so the last keeps its spaces: "type playerNameField Big Tank" sets
        // the text "Big Tank".
        string[] words = line.Split(' ', 3);
        // By default 0.1 s of frames: at 1/32 s each, times 0, 1/32, 2/32 and 3/32 are below 0.1,
        // so 4 frames run.
        float seconds = 0.1f;
        try
        {
            switch (words[0])
            {
                // Sets the text of the first active LobbyManager's private input field named by
                // the second word, or empty text when there is no third word.
                case "type":
                    ((TMP_InputField)typeof(LobbyManager).GetField(words[1], BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FindObjectOfType<LobbyManager>())).text = words.Length > 2 ? words[2] : "";
                    break;
                case "kick":
                    Button kick = FindObjectsOfType<LobbyMemberView>()[int.Parse(words[1])].KickPlayer;
                    if (kick.interactable) kick.onClick.Invoke();
                    break;
                case "axis":
                    // An axis keeps its value until set again; a press lasts one frame, since
                    // Engine.Frame clears buttonsDown at its end.
                    Input.axes[words[1]] = float.Parse(words[2]);
                    break;
                case "press":
                    Input.buttonsDown.Add(words[1]);
                    break;
                case "wait":
                    seconds = float.Parse(words[1]);
                    break;
                case "quit":
                    Application.Quit();
                    return false;
                default:
                    // Any other first word names a public method called with the rest as strings,
                    // so only methods taking one string per word match; the first active behaviour
                    // with one is used, and with none the null target throws and "Can't use" is
                    // logged.
                    object[] arguments = words[1..];
                    var target = Array.Find(FindObjectsOfType<MonoBehaviour>(), behaviour => behaviour.GetType().GetMethod(words[0], Type.GetTypeArray(arguments)) != null);
                    target.GetType().GetMethod(words[0], Type.GetTypeArray(arguments)).Invoke(target, arguments);
                    break;
            }
        }
        catch (Exception e)
        {
            // An exception from inside the invoked method arrives wrapped, so the inner one is
            // logged; a bad number or index logs the line.
            Debug.Log(e is TargetInvocationException ? e.InnerException : "Can't use: " + line);
        }
        for (float time = 0; time < seconds; time += Time.deltaTime) Engine.Frame();
        return true;
    }

    // A component with its serialized fields: name, value…
    static T Add<T>(GameObject gameObject, params object[] fields) where T : Component, new()
    {
        T component = gameObject.AddComponent<T>();
        // Values are set before Engine.Wake, since AddComponent here runs no Awake, so Awake and
        // OnEnable already see them.
        for (int i = 0; i < fields.Length; i += 2) typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }

    static Transform Point(float x, float y)
    {
        Transform point = new GameObject().transform;
        point.position = new Vector3(x, y);
        return point;
    }

    static void Bootstrap()
    {
        new GameObject().AddComponent<NetworkManager>().gameObject.AddComponent<UnityTransport>();
        new GameObject().AddComponent<AuthenticationManager>();
    }

    static void MainMenu()
    {
        new GameObject().AddComponent<JoinedLobbies>();
        var nameChanger = new GameObject();
        // While inactive, the object's input field is not found by FindObjectsOfType and gets no
        // Awake from Wake.
        nameChanger.SetActive(false);
        // A template for lobby rows: Engine.Prefab keeps it out of the live objects, and each
        // clone reruns this delegate.
        var lobbyMember = Engine.Prefab<LobbyMemberView>(row => Add<LobbyMemberView>(row,
            "PlayerName", row.AddComponent<TextMeshProUGUI>(),
            "KickPlayer", row.AddComponent<Button>(),
            "IsHostLabel", row.AddComponent<TextMeshProUGUI>()));
        var menu = new GameObject();
        Add<LobbyManager>(menu,
            "playerName", menu.AddComponent<TextMeshProUGUI>(),
            "mapName", menu.AddComponent<TextMeshProUGUI>(),
            "NameChanger", nameChanger,
            "playerNameField", nameChanger.AddComponent<TMP_InputField>(),
            "lobbyIdInputField", menu.AddComponent<TMP_InputField>(),
            "lobbyMembersView", Add<LobbyMembersView>(menu, "LobbyMember", lobbyMember));
    }

    static void Map(params Transform[] spawnPositions)
    {
        var bullet = Engine.Prefab<NetworkObject>(prefab =>
        {
            prefab.AddComponent<NetworkObject>();
            prefab.AddComponent<Bullet>();
            prefab.AddComponent<SpriteRenderer>().enabled = false;
            prefab.AddComponent<Collider2D>().enabled = false;
            prefab.AddComponent<Rigidbody2D>();
            prefab.AddComponent<PredictedNetworkTransform>();
        });
        var tank = Engine.Prefab<NetworkObject>(prefab =>
        {
            prefab.AddComponent<NetworkObject>();
            Add<TankPlayer>(prefab, "bullet", bullet);
            prefab.AddComponent<ClientNetworkTransform>();
            prefab.AddComponent<SpriteRenderer>();
            Add<PlayerScoreUI>(prefab,
                "PlayerName", prefab.AddComponent<TextMeshProUGUI>(),
                "PlayerKills", prefab.AddComponent<TextMeshProUGUI>(),
                "PlayerDeaths", prefab.AddComponent<TextMeshProUGUI>());
        });
        var map = new GameObject();
        map.AddComponent<Map>().spawnPositions = spawnPositions.ToList();
        // With a NetworkObject here, a network scene load spawns the map with owner 0 and calls
        // OnNetworkSpawn on its network behaviours.
        map.AddComponent<NetworkObject>();
        Add<PlayerSpawner>(map, "player", tank);
        map.AddComponent<SceneLoader>();
        new GameObject().AddComponent<CameraFollower>();
    }
}
