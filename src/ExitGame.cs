/*
 * Handles the quit dialog: quit the application, close the dialog, or open more games and close
 * it.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour
{
    void Start()
    {

    }

    public void Yes()
    {
        Application.Quit();
    }
    public void No()
    {
        Destroy(gameObject);
    }
    public void ShowMoreGames()
    {
        MoreGameButton.OpenMoreGames(false, string.Empty);
        Destroy(gameObject);
    }
}
