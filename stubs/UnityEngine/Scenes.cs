// Part of the stand-in for the Unity engine: SceneManager and Scene (scenes registered by the host in build order).
namespace UnityEngine.SceneManagement;

public struct Scene
{
    internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    public string name { get; }
    public int buildIndex { get; }
}

// A load takes effect at the start of the next frame.
public static class SceneManager
{
    public static Scene GetActiveScene() => Runtime.activeScene;
    public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
    public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);
    public static AsyncOperation LoadSceneAsync(string sceneName) =>
        Runtime.RequestLoad(Runtime.scenes.FindIndex(s => s.name == sceneName), sceneName);
    public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Runtime.RequestLoad(sceneBuildIndex, "#" + sceneBuildIndex);
}
