/*
 * Activates only ctrls[type] and hides the others; an index out of range hides them all.
 */
using UnityEngine;

/// <summary>
/// 操作界面：只显示选择的操作方式
/// </summary>
public class CarControlUI : MonoBehaviour
{
    public GameObject[] ctrls;//各种操作方式

    public void ChangeCtrl(int type)
    {
        for (int i = 0; i < ctrls.Length; i++)
        {
            ctrls[i].SetActive(i == type);
        }
    }
}
