/*
 * Shows the player's money, refreshed every half second from the user data, and opens the shop
 * scene on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class Coins : MonoBehaviour
{
    public Text text;
    void Start()
    {
        InvokeRepeating("FreashCoins", 0.01f, 0.5f);
    }
    private void FreashCoins()
    {
        text.text = "" + Main.Sington().GetUserData().money;
    }
    public void OnShop()
    {
        ChangeScene.StartChange("Shop", 2);
    }
}
