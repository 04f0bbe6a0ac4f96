/*
 * A "Yes" answer quits the application; any other answer, or pressing Escape on any frame, calls
 * OnBack instead.
 */
using UnityEngine;

public class Quit : CMenu
{
    public void ExitGame(string s)
    {
        if (s == "Yes")
        {
            Application.Quit();
        }
        else
        {
            OnBack();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }
}
