/*
 * Loads a scene once a delayed call ends; DOTween's delayed calls ignore timeScale by default, so
 * a pause doesn't hold the load back.
 */
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景切换：过渡时间之后进入场景
/// </summary>
public class ChangeScene
{
    public static void StartChange(string scene, float time)
    {
        DOVirtual.DelayedCall(time, delegate ()
        {
            SceneManager.LoadScene(scene);
        });
    }
}
