// Stand-in for Unity's scene loading.

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single }

public struct Scene
{
    public int buildIndex;
    public string name;
}

public static class SceneManager
{
    // The build settings.
    public static List<(string name, Action build)> scenes = new();
    public static Action<Scene, LoadSceneMode> sceneLoaded;
    static int? pending;
    static Scene active;

    public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
    public static void LoadScene(string sceneName) => LoadScene(scenes.FindIndex(scene => scene.name == sceneName));

    public static Scene GetActiveScene() => active;

    internal static void Load()
    {
        if (pending is not int index) return;
        pending = null;
        foreach (GameObject gameObject in Engine.live.Where(gameObject => !gameObject.kept).ToList()) Object.Destroy(gameObject);
        active = new Scene { buildIndex = index, name = scenes[index].name };
        scenes[index].build();
        Engine.Wake();
        sceneLoaded?.Invoke(active, LoadSceneMode.Single);
    }
}
