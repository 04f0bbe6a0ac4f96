/*
 * Loads a scene through an intermediate "Loading" scene. The static LoadScene stores the target
 * name and tutorial flag in static fields, which survive the scene change, and then opens the
 * loading scene; its Start reads them. On first start, when Roulades is over 2, or when the
 * tutorial isn't wanted, the target loads and activates straight away. Otherwise it loads with
 * activation held back, and the item tutorial stays up until a tap on the button calls
 * SetActiveScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    [SerializeField] GameObject itemTutorial;
    [SerializeField] Text loadingText;
    [SerializeField] GameObject Canvas;
    [SerializeField] Button setActiveSceneButton;
    [SerializeField] Animator blinking;
    static string sceneName;
    static bool showItemTutorial;
    public delegate void gameSceneActivated();
    /// <summary>
    /// Invoked directly as soon as activation is allowed, before the new scene has actually loaded;
    /// it must have a subscriber, or the call throws.
    /// </summary>
    public static gameSceneActivated GameSceneActivated;

    AsyncOperation asyncLoad;


    public static void LoadScene(string name,bool _showItemTutorial=true)
    {
        sceneName = name;
        showItemTutorial = _showItemTutorial;
        SceneManager.LoadScene("Loading");
    }


    void Start()
    {

        setActiveSceneButton.interactable = false;
        blinking.SetBool("blink", false);

        if (PlayerPrefs.GetInt("FirstStart", 1) == 1 || GameSettings.Instance.Roulades>2)
        {
            itemTutorial.SetActive(false);
            asyncLoad = SceneManager.LoadSceneAsync(sceneName);
            GameSceneActivated();
        }

        else if (!showItemTutorial)
        {
            itemTutorial.SetActive(false);
            asyncLoad = SceneManager.LoadSceneAsync(sceneName);
            GameSceneActivated();
        }
        else
        {
            asyncLoad = SceneManager.LoadSceneAsync(sceneName);
            // With activation held back, Unity stops the load at 0.9 progress, which is the point
            // LoadingProgress waits for.
            asyncLoad.allowSceneActivation = false;
            StartCoroutine(LoadingProgress());
        }


       
    }

    /// <summary>
    /// Button handler: lets the finished load replace the loading scene and fires
    /// GameSceneActivated.
    /// </summary>
    public void SetActiveScene()
    {
        asyncLoad.allowSceneActivation = true;
        GameSceneActivated();

    }
    IEnumerator LoadingProgress()
    {
        while (asyncLoad.progress < 0.9f)
        {
            yield return null;
        }
        setActiveSceneButton.interactable = true;
        loadingText.text = "Tap to Continue!";
        blinking.SetBool("blink", true);


    }

}
