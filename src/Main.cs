/*
 * Reads the game data from the GameData text resource as JSON on first use and keeps it in one
 * static instance. Every caller gets the same user, car and level objects, so a change made
 * through one is seen by all.
 */
using UnityEngine;

/// <summary>
/// 游戏数据：玩家、车辆和关卡，从 Resources/GameData 读取，整个运行期间只有一份
/// </summary>
public class Main
{
    private static Main main;
    private GameData data;

    public static Main Sington()
    {
        if (main == null)
        {
            main = new Main();
            main.data = JsonUtility.FromJson<GameData>(Resources.Load<TextAsset>("GameData").text);
        }
        return main;
    }

    public UserData GetUserData()
    {
        return data.user;
    }

    //当前选择的车辆数据
    public CarData GetNowCarData()
    {
        // Returns null when no car is named like the user's nowcar.
        return System.Array.Find(data.cars, c => c.name == data.user.nowcar);
    }

    //关卡数据，没有这一关时返回 null
    public LevelData GetNowLevelData(int level)
    {
        // Levels count from 1: with three levels, 1 gives levels[0] and 3 gives levels[2], while 0
        // or 4 give null.
        if (level < 1 || level > data.levels.Length)
            return null;
        return data.levels[level - 1];
    }
}

[System.Serializable]
public class GameData
{
    public UserData user;
    public CarData[] cars;
    public LevelData[] levels;
}

[System.Serializable]
public class UserData
{
    public int nowlevel;//当前关卡
    public string nowcar;//当前车辆
    public int money;
    public int nowScene;//当前场景
}

[System.Serializable]
public class CarData
{
    public string name;
    public int rewardmultiple;//得分倍数
}

[System.Serializable]
public class LevelData
{
    public float Time;//关卡时间
    public float g1st;//一星剩余时间
    public float g2st;
    public float g3st;
    public int unlockMoney;//过关需要的积分
    public int nowStars;//最好成绩的星数
    public int money;//每颗星的奖励
    public int exmoney;//每剩余一秒的奖励
    public bool isunlcok;
    public int belongscene;//所在场景
}
