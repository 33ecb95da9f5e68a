/*
 * Runs one parking level. Start loads the level prefab and the chosen bus, links the follow
 * camera, counts mission points and starts the star-time watcher, and Update counts the level time
 * down toward a timeout failure. Other level objects report progress through named notifications,
 * and the handlers below switch cameras, lock or restore car control, and lead to the win or fail
 * screens. Win and fail both go through GameOverTrigger and freeze Time.timeScale, so every
 * scene-leaving button resets it to 1 first. The static single field gives other scripts the
 * running instance.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CarParkGameRule : MonoBehaviour
{
    public GameState gameState;
    public SmoothFollow followCamera;//跟随相机
    public GameObject player;//玩家小车
    public RCCCarControllerV2 userCar;//用户控制的小车

    /// <summary>
    /// Remaining seconds, counted down in Update. Start overwrites it from the level data, or sets
    /// it to 1 in editor mode, where it counts up instead.
    /// </summary>
    public float time = 100;//关卡时间
    public float hp = 3;//生命值
    public int level = 1;//当前关卡

    /// <summary>
    /// Camera names cycled by CameraNextChange. ResetInitCamera overwrites the first entry with
    /// Camera3.
    /// </summary>
    public string[] cameraList;//相机控制序列
    public CarParkUICtrl uiCtrl;//界面控制掌握者
    public int nowCameraIndex;//当前摄像机
    /// <summary>
    /// Assigned in Awake, so other objects can reach the running rule from their Start or later.
    /// </summary>
    public static CarParkGameRule single;//单例

    public bool loadExcelData;
    /// <summary>
    /// Set by a timeout or a crash. It stops the timeout check from firing again and keeps a crash
    /// from scheduling a second failure message.
    /// </summary>
    public bool isFail;
    /// <summary>
    /// Starts as the number of MissionPoint-tagged objects. Each BusPeopleGoInOver lowers it, and
    /// at zero the final point is shown.
    /// </summary>
    public int missionCount;//还需要放置几次货物
    public GameObject finalPoint;//最终停车点
    public bool EditorLevel;//是否是关卡编辑

    public Text musicText;//音乐文本

    public Transform NowCheckPos;//当前检查点
    private int nowGoods;//当前货物数量
    /// <summary>
    /// Remaining-time thresholds read from the level data and watched by DetactTime.
    /// </summary>
    private float s1Time;
    private float s2Time;
    private float s3Time;

    public float NowScore;//当前分数
    /// <summary>
    /// Score that ends the level, read from the level's unlockMoney in Start.
    /// </summary>
    private float LevelNeedScore;//本关达到1秒需要积分
    public RecordPosition NowRecordpos;//当前记录点
    public DancePeople NowPeople;//当前关卡的人物

    public GameObject blackbg;//黑色背景
    public UITween blackanim;//黑背景动画
    public BusObjects busObjects; //巴士摄像头控制器
    public GameObject scoreanim;//得分动画
    public Button resetPlayButton;//重置按钮
    /// <summary>
    /// Guards the one-time reveal of the reset button on the first checkpoint save.
    /// </summary>
    private bool isResetPosition;
    void Awake()
    {
        // Assigned in Awake so the instance exists before any Start runs. Awake also creates the
        // empty record-position object that every checkpoint save and reset works with.
        single = this;

        //播放插屏广告
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);

        //创建当前检查点
        NowRecordpos = new GameObject("当前检查点").AddComponent<RecordPosition>();
    }

    void OnDestroy()
    {
        // Stops this looping sound by name when the rule object is destroyed.
        MasterAudio.StopAllOfSound("Slime_Flow_Loop");
    }

    //播放过场动画
    public void PlayInterlude(float time = 2)
    {
        // Shows the black cover, runs its show tween over the given seconds and hides it after the
        // same delay through ResetInterlude. Invoke runs on scaled time, so a frozen timeScale
        // also delays the hide.
        blackbg.SetActive(true);
        Debug.Log("播放过场");
        blackanim.showTime = time;
        blackanim.Show();
        Invoke("ResetInterlude", time);
    }

    //播放游戏音乐
    private void PlayMusic()
    {
        MasterAudio.StartPlaylist("GameMusic");
        musicText.text = "GameMusic";
    }

    //结束过场动画
    private void ResetInterlude()
    {
        blackbg.SetActive(false);
    }

    /// <summary>
    ///增加积分，没达到本关所需积分则返回true
    /// </summary>
    /// <returns></returns>
    public bool AddScore()
    {
        // Each call adds 200 times the current car's reward multiplier; with a multiplier of 2,
        // three drops give 1200.
        NowScore += 200 * Main.Sington().GetNowCarData().rewardmultiple;
        scoreanim.SetActive(true);
        scoreanim.GetComponent<Text>().text = "200$" + " x " +  Main.Sington().GetNowCarData().rewardmultiple;
        UITween.ShowTween("Addscore");

        MasterAudio.PlaySound("Buy", 1);

        // GoodChange makes the handler below refresh the score text as current/target.
        NotificationCenter.DefaultCenter.PostNotification(this, "GoodChange");

        // Reaching the target stops the on-screen clock through isGameEnd and posts
        // MissionComplete, which leads to the win screen. The false return tells the caller the
        // target is met.
        if (NowScore >= LevelNeedScore)
        {
            uiCtrl.isGameEnd = true;
            NotificationCenter.DefaultCenter.PostNotification(this, "MissionComplete");
            return false;
        }
        return true;
    }

    //恢复上个检查点位置为当前车辆位置
    public void RecoverNowCarPosition()
    {
        // Only the first saved checkpoint reveals and enables the reset button; later saves just
        // overwrite the single record.
        if (!isResetPosition)
        {
            UITween.ShowTween("ResetAnim");
            isResetPosition = true;
            resetPlayButton.interactable = true;
        }

        // NowRecordpos is filled from the car's transform here and later applied back to it by
        // SetToPos in ResetPlayerCarPosition.
        NowRecordpos.CopyToPos(userCar.transform);

    }

    //恢复检查点位置为当前车辆位置
    public void RecoverNowCheckPosition(RecordPosition recoverPos)
    {
        if (!isResetPosition)
        {
            UITween.ShowTween("ResetAnim");
            isResetPosition = true;
            resetPlayButton.interactable = true;
        }

        // Copies another record's data into NowRecordpos, so the next reset uses that checkpoint.
        NowRecordpos.CopyInfo(recoverPos);
    }

    //恢复当前车辆位置位当前检查点位置
    public void ResetPlayerCarPosition()
    {
        UITween.ShowTween("ResetAnim");
        NowRecordpos.SetToPos(userCar.transform);

        ResetInitCamera();

        // Control stays locked with the handbrake input set for one second after the car is moved.
        // RecoverControl restores it through a scaled-time Invoke.
        userCar.canControl = false;
        userCar.handbrakeInput = -1;
        Invoke("RecoverControl", 1);
    }

    public void RecoverControl()
    {
        userCar.canControl = true;
    }

    void Start()
    {
        // Each registered name matches a private handler below that takes the notification.
        NotificationCenter.DefaultCenter.AddObserver(this, "ParkComplete");
        NotificationCenter.DefaultCenter.AddObserver(this, "BusPeopleGoInOver");
        NotificationCenter.DefaultCenter.AddObserver(this, "MissionComplete");
        NotificationCenter.DefaultCenter.AddObserver(this, "OutSide");
        NotificationCenter.DefaultCenter.AddObserver(this, "GoodChange");
        // Music starts 0.1 s later through a scaled-time Invoke.
        Invoke("PlayMusic", 0.1f);

        if (!EditorLevel)
        {
            // The level prefab is loaded by number, so level 3 loads Level/Level3. It is
            // instantiated before the MissionPoint count below, so its points are included.
            Instantiate(Resources.Load("Level/Level" + Main.Sington().GetUserData().nowlevel));
            time = Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).Time;
        }
        else
        {
            // Editor mode starts the clock at 1 and Update counts it up, so no timeout occurs.
            time = 1;
        }

        level = Main.Sington().GetUserData().nowlevel;

        //生成用户车辆
        GameObject pStartPoint = GameObject.Find("CarStartPoint");
        // The bus prefab comes from Bus/ plus the saved car name and becomes userCar. It needs a
        // BusObjects component for the camera switching in ControlFirstCamera.
        GameObject uCar = (GameObject)Instantiate(Resources.Load("Bus/" + Main.Sington().GetUserData().nowcar));
        userCar = uCar.GetComponent<RCCCarControllerV2>();
        userCar.gameObject.SetActive(true);
        busObjects = uCar.GetComponent<BusObjects>();

        followCamera.target = uCar.transform;

        Destroy(pStartPoint);
        missionCount = GameObject.FindGameObjectsWithTag("MissionPoint").Length;

        // Each OverrideYiliCamera on the bus writes its data into the follow camera.
        OverrideYiliCamera[] c = uCar.GetComponents<OverrideYiliCamera>();

        for (int i = 0; i < c.Length; i++)
        {
            c[i].OverrideTargetData(followCamera);
        }

        StartCoroutine(DetactTime());
        LevelNeedScore = Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).unlockMoney;
        Debug.Log("当前关卡需要的金钱:" + LevelNeedScore);
        // Posted once at start so the score text shows the starting score against the target
        // before any drop.
        NotificationCenter.DefaultCenter.PostNotification(this, "GoodChange");
    }
    /// <summary>
    /// Walks the three thresholds in turn, s3Time, then s2Time, then s1Time. Each loop waits frame
    /// by frame until the remaining time drops to the threshold, then plays the next BestStar tween
    /// and shows the following threshold. With thresholds 60, 40 and 20, the text shows 01:00; at
    /// 60 s left BestStar1 plays and the text shows 00:40.
    /// </summary>
    private IEnumerator DetactTime()
    {
        s1Time = Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g1st;
        s2Time = Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g2st;
        s3Time = Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g3st;
        uiCtrl.bestTime.text = uiCtrl.GetTimeString(s3Time);
        while (time > s3Time)
        {
            yield return null;
        }
        UITween.ShowTween("BestStar1");
        uiCtrl.bestTime.text = uiCtrl.GetTimeString(s2Time);
        while (time > s2Time)
        {
            yield return null;
        }
        UITween.ShowTween("BestStar2");
        uiCtrl.bestTime.text = uiCtrl.GetTimeString(s1Time);
        while (time > s1Time)
        {
            yield return null;
        }
        UITween.ShowTween("BestStar3");
        uiCtrl.bestTime.text = uiCtrl.GetTimeString(s1Time);
    }

    private void ShowTip1()
    {
        Instantiate(Resources.Load("Tip1"));
    }
    private void ShowTip2()
    {
        Instantiate(Resources.Load("Tip2"));
    }

    void Update()
    {
        if (!EditorLevel)
        {
            // The decrement can overshoot below zero by up to one frame, which is why the check
            // below uses <= 0.
            if (time > 0)
                time -= Time.deltaTime;
        }
        else
        {
            time += Time.deltaTime;
        }

        // Fires once, because isFail blocks repeats. The fail screen follows after a one-second
        // DOTween delayed call, which by default ignores time scale.
        if (time <= 0 && !isFail)
        {
            isFail = true;
            uiCtrl.ShowInfo("Time Out!");
            DOVirtual.DelayedCall(1, ShowFail);
            MasterAudio.PlaySound("TimeOut", 1);
        }
    }



    /// <summary>
    /// Releases input and toggles the engine through GameOverTrigger, then freezes time and opens
    /// the fail panel. OpenFail shows that panel only once.
    /// </summary>
    private void ShowFail()
    {
        //播放插屏广告
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);

        GameOverTrigger();
        Time.timeScale = 0;
        uiCtrl.OpenFail();
    }


    /// <summary>
    /// Switches to Camera2 with its first-person handling and takes control away until
    /// BusPeopleGoInOver gives it back.
    /// </summary>
    private void ParkComplete(NotificationCenter.Notification note)
    {
        ControlFirstCamera("Camera2");
        followCamera.ChangeCameraByName("Camera2");
        userCar.canControl = false;
    }
    /// <summary>
    /// At timeScale 0.5, the 1.5 s Invoke waits about 3 real seconds before the crash message. The
    /// Invoke is skipped when a failure is already under way, because isFail is set only after the
    /// check.
    /// </summary>
    private void OutSide(NotificationCenter.Notification note)
    {
        followCamera.ChangeCameraByName("Dead");
        userCar.canControl = false;
        if (!isFail)
            Invoke("ShowOutSideOver", 1.5f);
        Time.timeScale = 0.5f;
        // Raises the rigidbody's center of mass 5 units in local space.
        userCar.GetComponent<Rigidbody>().centerOfMass = new Vector3(0, 5, 0);
        isFail = true;
    }

    private void GoodChange(NotificationCenter.Notification note)
    {
        uiCtrl.FreashGoodData(NowScore + "/" + LevelNeedScore);
    }

    private void ShowGoodLoseOver()
    {
        if (nowGoods == 0)
        {
            isFail = true;
            uiCtrl.ShowInfo("All the goods lost!");
            DOVirtual.DelayedCall(2, ShowFail);
            MasterAudio.PlaySound("TimeOut", 1);
        }
    }

    /// <summary>
    /// Keeps the slowed time, shows the crash message and opens the fail screen two unscaled
    /// seconds later.
    /// </summary>
    private void ShowOutSideOver()
    {
        Time.timeScale = 0.5f;
        uiCtrl.ShowInfo("Your vehicle crashed!");

        DOVirtual.DelayedCall(2, ShowFail);
        MasterAudio.PlaySound("TimeOut", 1);
    }

    /// <summary>
    /// Returns control and the camera chosen before parking, and counts one mission as done; at
    /// zero the final parking point appears. Level 1 also shows the second tip one scaled second
    /// later.
    /// </summary>
    private void BusPeopleGoInOver(NotificationCenter.Notification note)
    {
        //停车点仍旧可以操作
        userCar.canControl = true;

        followCamera.ChangeCameraByName(cameraList[nowCameraIndex]);
        missionCount--;
        if (missionCount == 0)
        {       
            finalPoint.SetActive(true);
        }
        if (Main.Sington().GetUserData().nowlevel == 1)
        {
            Invoke("ShowTip2", 1);
        }
    }

    /// <summary>
    /// Half-speed time and stopped playlists last 2 unscaled seconds before ShowWinUI, while
    /// GameOverTrigger runs at once.
    /// </summary>
    private void MissionComplete(NotificationCenter.Notification note)//关卡完成
    {
        Time.timeScale = 0.5f;
        MasterAudio.StopAllPlaylists();
        DOVirtual.DelayedCall(2, ShowWinUI);

        GameOverTrigger();
    }

    /// <summary>
    /// Releases the on-screen Jump and Vertical pads so no input stays held, then calls the car's
    /// engine toggle.
    /// </summary>
    void GameOverTrigger()
    {
        CnControls.DpadAxis[] allDppad = FindObjectsOfType<CnControls.DpadAxis>();
        for (int i = 0; i < allDppad.Length; i++)
        {
            if (allDppad[i].AxisName == "Jump" || allDppad[i].AxisName == "Vertical")
                allDppad[i].ResetButton();
        }
        userCar.KillOrStartEngine();
    }

    /// <summary>
    /// Freezes time, opens the win panel and hides its parts, then awards one star for each
    /// threshold the remaining time exceeds. Each star adds 0.3 s to the delay before
    /// ShowWinInfoMenu, so three stars give 1.9 s.
    /// </summary>
    private void ShowWinUI()
    {
        //播放插屏广告
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);

        MasterAudio.PlaySound("LevelComplete", 1);
        Time.timeScale = 0;
        uiCtrl.OpenWin();
        UITween.SetTweenHide("winOver");
        UITween.SetTweenHide("winOverButton");
        UITween.SetTweenHide("Star1");
        UITween.SetTweenHide("Star2");
        UITween.SetTweenHide("Star3");
        int gp = 0;
        float t = 1;
        if (time > Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g1st)
        {
            t += 0.3f;
            UITween.ShowTween("Star1");
            gp++;
        }
        if (time > Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g2st)
        {
            UITween.ShowTween("Star2");
            t += 0.3f;
            gp++;
        }
        if (time > Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).g3st)
        {
            UITween.ShowTween("Star3");
            t += 0.3f;
            gp++;
        }

        int starAdd = 0;
        int starInfo = 0;

        // Only stars above the saved best pay out. With 3 earned, 1 saved and money 50, starInfo
        // is 2, starAdd is 100 and the saved count becomes 3. Equal or fewer stars add nothing.
        if (gp > Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel ).nowStars)
        {
            starInfo = gp - Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars;
            starAdd = (gp - Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars) * Main.Sington().GetNowLevelData(this.level).money;
            Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel ).nowStars = gp;
        }
        // The last level has no next level to unlock.
        if (Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel + 1) != null)
            Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel + 1).isunlcok = true;

        // The time bonus truncates remaining seconds times exmoney, so 42.7 s at 2 gives 85. Both
        // bonuses are shown and then added to the player's money.
        uiCtrl.SetWinInfo(starAdd, (int)(time * Main.Sington().GetNowLevelData(this.level).exmoney),
        "x" + starInfo + "    x" + Main.Sington().GetNowLevelData(this.level).money,
        "x" + (int)time + "    x" + Main.Sington().GetNowLevelData(this.level).exmoney);
        Main.Sington().GetUserData().money += starAdd + (int)(time * Main.Sington().GetNowLevelData(this.level).exmoney);

        DOVirtual.DelayedCall(t, ShowWinInfoMenu);
    }

    public void ShowWinInfoMenu()
    {
        Debug.Log("ShowWinInfoMenu");

        UITween.ShowTween("winOver");

        //延迟0.5秒运行完成了关卡方法，以免有些手机反应不过来，屏幕卡死没有弹出positive和negtive按钮
        DOVirtual.DelayedCall(0.5f, delegate ()
        {
            // The completion callback reveals the win buttons, so they stay hidden until the
            // rating handler calls back.
            RatemeLevelHandler.GetInstance().CompleteLevel(Main.Sington().GetUserData().nowlevel.ToString(), delegate
            {
                UITween.ShowTween("winOverButton");
            });
        });
    }

    private void HitSomeThing(NotificationCenter.Notification note)
    {

    }

    /// <summary>
    /// Returns to Camera3 at index 0, overwriting whatever the first list entry held.
    /// </summary>
    public void ResetInitCamera()
    {
        cameraList[0] = "Camera3";
        nowCameraIndex = 0;
        followCamera.ChangeCameraByName(cameraList[nowCameraIndex]);
    }

    /// <summary>
    /// 摄像头下一个
    /// </summary>
    public void CameraNextChange()
    {
        // Ignored while control is locked, such as during parking, a crash or a reset.
        if (!userCar.canControl)
            return;
        nowCameraIndex++;
        // Wraps around: with three names, index 2 advances to 0.
        if (nowCameraIndex == cameraList.Length)
        {
            nowCameraIndex = 0;
        }
        ControlFirstCamera(cameraList[nowCameraIndex]);
        // Saves the choice under NowCamera in PlayerPrefs.
        PlayerPrefs.SetInt("NowCamera", nowCameraIndex);
        followCamera.ChangeCameraByName(cameraList[nowCameraIndex]);
    }

    /// <summary>
    /// Only the exact name FristCamera switches to the inside view: it enables the first-person
    /// camera and swaps the outside bus model for the inside one. Any other name reverses this.
    /// Buses without an outside object are left unchanged.
    /// </summary>
    public void ControlFirstCamera(string order)
    {
        if (order == "FristCamera")
        {
            Debug.Log("FristCamera");
            if (busObjects.outsideBusObject != null)
            {
                busObjects.firstcamer.enabled = true;
                busObjects.outsideBusObject.SetActive(false);
                busObjects.insideBusObject.SetActive(true);
                UITween.HideTween("BusInfoShow");
            }
        }
        else 
        {
            if (busObjects.outsideBusObject != null)
            {
                busObjects.firstcamer.enabled = false;
                busObjects.outsideBusObject.SetActive(true);
                busObjects.insideBusObject.SetActive(false);
                UITween.ShowTween("BusInfoShow");
            }
        }
    }

    public void ChangeBackCameraFar()
    {
    }


    public void ChangeBackCameraNear()
    {
    }

    public void ChangeBackCameraAngle45()
    {
    }

    public void ChangeBackCameraAngle0()
    {
    }

    public void ShowPause()
    {
        // Refused while the car is not controllable, so pause cannot open during parking, a crash
        // or a reset.
        if (!userCar.canControl)
            return;
        //播放插屏广告
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);

        Time.timeScale = 0;
        uiCtrl.OpenPause();
        gameState = GameState.暂停;
    }

    public void HidePause()
    {
        Time.timeScale = 1;
        uiCtrl.ClosePause();
        // The state returns to normal 0.1 s after time resumes.
        Invoke("ResetPause", 0.1f);
    }

    void ResetPause()
    {
        gameState = GameState.普通;
    }

    public void OnMenu()
    {
        // Time.timeScale is global and outlives the scene, so each scene change here sets it back
        // to 1 after pause, win or fail froze it.
        Time.timeScale = 1;
        Loading.LoadScene("Cover", "Loading");
    }

    public void OnLevelSelect()
    {
        Time.timeScale = 1;
        Loading.LoadScene("Garage", "Loading");
    }

    public void OnReset()
    {
        Time.timeScale = 1;
        Loading.LoadScene(Application.loadedLevelName, "Loading");
    }

    public void OnNextLevel()
    {
        Time.timeScale = 1;
        // With no next level the player returns to the cover. A next level in a different scene
        // goes to scene select without advancing nowlevel. Otherwise nowlevel advances and the
        // garage opens.
        if (Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel + 1) == null)
        {
            Loading.LoadScene("Cover", "Loading");
            return;
        }
        if (Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel + 1).belongscene != Main.Sington().GetUserData().nowScene)
        {
            Loading.LoadScene("SceneSelect", "Loading");
            return;
        }
        Main.Sington().GetUserData().nowlevel++;
        Loading.LoadScene("Garage", "Loading");
    }
}
