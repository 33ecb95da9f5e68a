// Stand-ins for the ad, rating and more-games services: they print what they would show.
using System;
using UnityEngine;

public class SDKManager
{
    public enum InterstitialAdsType { InterstitialHouseAd }
    static SDKManager instance = new();
    public static SDKManager Instance() => instance;
    public void ShowInterstitialAds(InterstitialAdsType type) => Debug.Log("Ad: " + type);
}

public class RatemeLevelHandler
{
    static RatemeLevelHandler instance = new();
    public static RatemeLevelHandler GetInstance() => instance;

    public void CompleteLevel(string level, Action callback)
    {
        Debug.Log("Rating prompt for level " + level);
        callback();
    }
}

public static class MoreGameButton
{
    public static void OpenMoreGames(bool inApp, string from) => Debug.Log("More games");
}
