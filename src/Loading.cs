/*
 * Keeps the target in a static field, which outlives the scene change, then opens the loading
 * scene, whose Start loads the target.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 加载界面：先进入加载场景，再由它加载要去的场景
/// </summary>
public class Loading : MonoBehaviour
{
    private static string nextScene;

    public static void LoadScene(string scene, string loadingScene)
    {
        nextScene = scene;
        SceneManager.LoadScene(loadingScene);
    }

    void Start()
    {
        SceneManager.LoadScene(nextScene);
    }
}
