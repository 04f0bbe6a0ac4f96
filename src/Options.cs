/*
 * An options menu that shows the Play Games sign-in state as Login or Logout and shows only the
 * game-services logo. It hides restore purchases and fills in the last cloud load and save times.
 * Update rewrites those times whenever Cloudsave raises its updated flag, then clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class Options : CMenu
{
    [SerializeField]
    Text logInOut;

    [SerializeField]
    GameObject gameCenterLogo;
    [SerializeField]
    GameObject gameServicesLogo;

    [SerializeField]
    GameObject restorePurchases;
    [SerializeField]
    GameObject buttonLogOut;

    [SerializeField]
    Text savetotext,loadfromtext;

    public override void Activate(MenuSwitchHandler handler)
    {
        base.Activate(handler);
    }
    void OnEnable()
    {
        logInOut.text=Prime31.PlayGameServices.isSignedIn()? "Logout":"Login";
        gameCenterLogo.SetActive(false);
        gameServicesLogo.SetActive(true);
        restorePurchases.SetActive(false);

        SaveLoadText();
    }

    void SaveLoadText()
    {
        // The stored values are DateTime ticks, and 0 means no load or save yet, which leaves the
        // text empty. The "g" format prints a short date with a short time.
        if (Cloudsave.LastLoadFromCloud!=0)
        {
            System.DateTime lastload=new System.DateTime(Cloudsave.LastLoadFromCloud);
            loadfromtext.text="LAST LOAD: "+lastload.ToString("g");
        }
        else
        {
            loadfromtext.text=string.Empty;
        }

        if (Cloudsave.LastSaveToCloud!=0)
        {
            System.DateTime lastsave=new System.DateTime(Cloudsave.LastSaveToCloud);
            savetotext.text="LAST SAVE: "+lastsave.ToString("g");
        }
        else
        {
            savetotext.text=string.Empty;
        }

    }

    /// <summary>
    /// Signing out also stores 0 under "GSMlogin". Signing in changes the label only if the login
    /// callback reports success.
    /// </summary>
    public void Loging()
    {

        if (Prime31.PlayGameServices.isSignedIn())
        {
            Prime31.PlayGameServices.signOut();
            PlayerPrefs.SetInt("GSMlogin", 0);
            logInOut.text="Login";
        }
        else
        {
            Gameservices.Instance.Login((bool success)=>
            {
                if (success)
                {
                    logInOut.text="Logout";
                }
            });
        }

    }
    public override void DeActivate(MenuSwitchHandler handler)
    {
        base.DeActivate(handler);
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
        if (Cloudsave.updated)
        {
            SaveLoadText();
            Cloudsave.updated=false;
        }

    }

}
