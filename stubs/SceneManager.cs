// Stand-in for the Unity engine's scenes: each is made by the builder registered in Engine.scenes.
using System.Linq;

namespace UnityEngine.SceneManagement;

public class Scene
{
    public string name;

    public GameObject[] GetRootGameObjects() => Engine.objects.Where(go => go.scene == name && go.transform.parent == null).ToArray();
}

public static class SceneManager
{
    internal static string active;

    public static Scene GetActiveScene() => new Scene { name = active };

    public static Scene GetSceneByName(string name) => new Scene { name = name };

    public static AsyncOperation LoadSceneAsync(string sceneName)
    {
        AsyncOperation load = new AsyncOperation { scene = sceneName };
        Engine.loads.Add(load);
        return load;
    }

    // Shows the scene and destroys every other one's objects but those kept by DontDestroyOnLoad.
    public static void SetActiveScene(Scene scene)
    {
        active = scene.name;
        foreach (GameObject go in Engine.objects.Where(go => go.scene != active && go.scene != "DontDestroyOnLoad"))
            go.scene = null;
        Engine.objects.RemoveAll(go => go.scene == null);
    }
}
