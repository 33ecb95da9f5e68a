using UnityEngine;

/// <summary>
/// 游戏的时间缩放
/// </summary>
public class TimeManager
{
    public static float scale
    {
        get { return Time.timeScale; }
        set { Time.timeScale = value; }
    }
}
