/*
 * Drives the level HUD and end panels for CarParkGameRule. Update redraws the countdown as mm:ss
 * until isGameEnd is set, and the rule calls in to show messages, the score text and the pause,
 * win and fail panels. Controls are refreshed from the saved control type at start and when pause
 * closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CarParkUICtrl : MonoBehaviour
{
    public CarParkGameRule gameRule;
    public Text gameTimeText;
    public Text goodText;
    public Text infoText;
    public GameObject pause;
    public GameObject win;
    public GameObject fail;
    public Text starBonue;
    public Text timeBonus;
    public Text totalBonus;
    public Text starInfo;
    public Text timeInfo;
    public Text bestTime;
    public GameObject blackmask;
    public bool isShowFail;
    public GameObject[] ctrls;
    public bool isGameEnd;

    private void Start()
    {
        // The black mask is removed half a second in, and the control layout is applied two
        // seconds in.
        Destroy(blackmask, 0.5f);
        Invoke("FreashCtrl", 2);
    }
    public void OpenPause()
    {
        pause.SetActive(true);
        UITween.ShowTween("Pause");
    }
    public void ClosePause()
    {
        FreashCtrl();
        UITween.HideTween("Pause");
        // The panel is deactivated one second after its hide tween starts.
        DOVirtual.DelayedCall(1, delegate ()
          {
              pause.SetActive(false);
          });
    }
    public void OpenFail()
    {
        // Guards against a second fail panel when several failures arrive.
        if (!isShowFail)
        {
            fail.SetActive(true);
            UITween.ShowTween("Fail");
            isShowFail = true;
        }
    }

    public void FreashCtrl()
    {
        CarControlUI[] controls = FindObjectsOfType<CarControlUI>();
        for (int i = 0; i < controls.Length; i++)
        {
            // Applies the saved CtrlType, 0 by default, to every control UI found.
            controls[i].ChangeCtrl(PlayerPrefs.GetInt("CtrlType", 0));
            FindObjectOfType<CnControls.DpadAxis>().TryRelease(i);
        }
        
    }

    public void OpenWin()
    {
        win.SetActive(true);
        UITween.ShowTween("win");
    }

    public string GetTimeString(float mtime)
    {
        // For example, 125.7 s gives minutes 2 and seconds 5, shown as 02:05; fractions of a
        // second are dropped.
        int minutes = (int)(mtime / 60);
        int seconds = (int)(mtime - minutes * 60);
        return minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    public void SetWinInfo(int starB, int timeB, string starsinfoB, string timeinfoB)
    {
        starBonue.text = "" + starB;
        timeBonus.text = "" + timeB;
        // The total is the sum of the star and time bonuses.
        totalBonus.text = "" + (starB + timeB);
        starInfo.text = starsinfoB;
        timeInfo.text = timeinfoB;
    }


    private void Update()
    {
        if (!isGameEnd)
        {
            FreashTime();
        }
    }

    public void ShowInfo(string info)
    {
        infoText.text = info;
        UITween.ShowTween("ShowInfo");
    }

    //刷新金币数据
    public void FreashGoodData(string info)
    {
        goodText.text = info + " $";
    }

    /// <summary>
    /// 刷新界面时间
    /// </summary>
    void FreashTime()
    {
        int minutes = (int)(gameRule.time / 60);
        int seconds = (int)(gameRule.time - minutes * 60);

        gameTimeText.text = minutes.ToString("00") + ":" + seconds.ToString("00");
    }



}
