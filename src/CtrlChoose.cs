/*
 * Lets the player pick one of three control types. The choice is saved under CtrlType, and only
 * the matching marker object stays active.
 */
using UnityEngine;

public class CtrlChoose : MonoBehaviour
{
    public GameObject[] yess;
    public int nowChoose=0;
    void Start()
    {
        nowChoose = PlayerPrefs.GetInt("CtrlType", 0);
        Freash();
    }

    void Freash()
    {
        for (int i = 0; i < yess.Length; i++)
        {
            yess[i].SetActive(false);
        }
        // The saved index must lie within the yess array.
        yess[nowChoose].SetActive(true);
    }

    public void Choose1()
    {
        nowChoose = 0;
        PlayerPrefs.SetInt("CtrlType", nowChoose);
        Freash();
    }

    public void Choose2()
    {
        nowChoose = 1;
        PlayerPrefs.SetInt("CtrlType", nowChoose);
        Freash();

    }
    public void Choose3()
    {
        nowChoose = 2;
        PlayerPrefs.SetInt("CtrlType", nowChoose);
        Freash();
    }
}
