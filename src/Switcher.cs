/*
 * A two-state toggle that shows the state with its on and off objects and stores it as 1 or 0
 * under playerPrefId. For "music" and "sound" it also sets MusicVol or soundVol on the mixer: 0 dB
 * when on and -80 dB when off.
 */
using UnityEngine;

public class Switcher : MonoBehaviour
{
    [SerializeField]
    GameObject on, off;

    [SerializeField]
    string playerPrefId;

    bool state;

    public void OnEnable()
    {
        // A missing key reads as 1, so a toggle with no saved value starts on.
        state=(PlayerPrefs.GetInt(playerPrefId, 1)==1)? true : false;

        if (state)
        {
            SetOnState();
        }
        else
        {
            SetOffState();
        }
    }

    public void Switch()
    {
        if (state)
        {
            SetOffState();
        }
        else
        {
            SetOnState();
        }
    }

    public void SetOnState()
    {
        off.SetActive(false);
        on.SetActive(true);
        state=true;
        PlayerPrefs.SetInt(playerPrefId, 1);
        if (playerPrefId=="music")
        {
            GameSettings.Instance.Mixer.SetFloat("MusicVol", 0f);
        }
        else if (playerPrefId=="sound")
        {
            GameSettings.Instance.Mixer.SetFloat("soundVol", 0f);
        }
        else if (playerPrefId=="notification")
        {
            PlayerPrefs.SetInt(playerPrefId, 1);
        }
    }

    public void SetOffState()
    {
        off.SetActive(true);
        on.SetActive(false);
        state=false;
        PlayerPrefs.SetInt(playerPrefId, 0);
        if (playerPrefId=="music")
        {
            // -80 dB is the lowest level of a Unity audio mixer, which silences the group.
            GameSettings.Instance.Mixer.SetFloat("MusicVol", -80f);
        }
        else if (playerPrefId=="sound")
        {
            GameSettings.Instance.Mixer.SetFloat("soundVol", -80f);
        }
        else if (playerPrefId=="notification")
        {
            PlayerPrefs.SetInt(playerPrefId, 0);
        }
    }
}
