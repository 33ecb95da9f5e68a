/*
 * Drives UI panels by name: the static calls reach every UITween whose tweenName matches, active
 * or not, and each one plays progress to 1 to show or to 0 to hide over showTime. Starting a play
 * kills the running one, so a hide during a show starts from the current progress.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 界面动画：按名字显示或隐藏，对同名的所有 UITween 生效（包括未激活的）
/// </summary>
public class UITween : MonoBehaviour
{
    public string tweenName;//动画名字
    public float showTime = 0.3f;//显示用时
    public float progress;//动画进度，0 隐藏，1 显示
    private Tween tween;

    public static void ShowTween(string name)
    {
        foreach (UITween t in Resources.FindObjectsOfTypeAll<UITween>())
            if (t.tweenName == name)
                t.Show();
    }

    public static void HideTween(string name)
    {
        foreach (UITween t in Resources.FindObjectsOfTypeAll<UITween>())
            if (t.tweenName == name)
                t.Hide();
    }

    //立即隐藏
    public static void SetTweenHide(string name)
    {
        foreach (UITween t in Resources.FindObjectsOfTypeAll<UITween>())
            if (t.tweenName == name)
            {
                if (t.tween != null)
                    t.tween.Kill();
                t.progress = 0;
                // No tween runs, so no OnComplete fires, and the object hides at once with
                // progress reset to 0.
                t.gameObject.SetActive(false);
            }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Play(1);
    }

    //倒放显示动画，结束后隐藏
    public void Hide()
    {
        // Deactivation waits for the tween to complete; a Show started sooner kills this tween, so
        // the object stays shown.
        Play(0).OnComplete(() => gameObject.SetActive(false));
    }

    //界面动画不受时间缩放影响
    private Tween Play(float to)
    {
        if (tween != null)
            tween.Kill();
        tween = DOTween.To(() => progress, x => progress = x, to, showTime).SetUpdate(true);
        return tween;
    }
}
