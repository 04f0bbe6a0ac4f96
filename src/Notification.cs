/*
 * A prompt asking about notifications. The answer is stored as 1 or 0 under "notification", and
 * Escape stores 0. Every way out marks the question as asked.
 */
using UnityEngine;

public class Notification : CMenu
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
            PlayerPrefs.SetInt("notification", 0);
        }
    }

    public void SetNotification(bool notification)
    {
        OnBack();
        PlayerPrefs.SetInt("notification", (notification) ? 1 : 0);
        GameSettings.Instance.notificationAsked=true;
    }
    public override void OnBack()
    {
        base.OnBack();
        GameSettings.Instance.notificationAsked=true;
    }
}
