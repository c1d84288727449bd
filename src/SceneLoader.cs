using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes by name and remembers the scene that was active before the last load.
/// </summary>
public static class SceneLoader
{
    public const string StartSceneName = "Start";

    public static string ActiveSceneName
    {
        get
        {
            return SceneManager.GetActiveScene().name;
        }
    }

    public static string PreviousSceneName
    {
        get;
        private set;
    }

    public static void Load(string sceneName)
    {
        SceneLoader.PreviousSceneName = SceneLoader.ActiveSceneName;
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Starts loading in the background. The caller may hold activation back with
    /// allowSceneActivation and release it with CompleteAsyncLoad.
    /// </summary>
    public static AsyncOperation StartAsyncLoad(string sceneName)
    {
        SceneLoader.PreviousSceneName = SceneLoader.ActiveSceneName;
        return SceneManager.LoadSceneAsync(sceneName);
    }

    public static void CompleteAsyncLoad(AsyncOperation asyncOp)
    {
        asyncOp.allowSceneActivation = true;
    }
}
