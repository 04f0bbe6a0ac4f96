/*
 * Plays the splash and score animations around scene changes and is reachable through a static
 * instance that each Awake overwrites. Escape quits the app in build index 0 and calls the bus's
 * Kill in any other scene. Restart and back-to-menu both load the target scene asynchronously with
 * activation held back. They play the end clips, wait one second, then let the switch happen.
 * Restart also calls the music manager's SetTime before the scene activates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuControllerOld : MonoBehaviour
{
    private static MenuControllerOld instance;
    public static MenuControllerOld Instance
    {
        get { return instance; }
    }
    public Animation splashAnim;
    public Animation scoreAnim;
    public GameObject mainCam;

    void Awake()
    {
        instance=this;
        splashAnim.Play("gameSTART");
        scoreAnim.Play("scoreSTART");
        // The inspector value of mainCam is always replaced by the camera tagged main.
        mainCam=Camera.main.gameObject;
        mainCam.gameObject.SetActive(true);
    }


    void Update()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex==0)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {

                BusController.Instance.Kill();
            }
        }
    }
    public void GameOver()
    {
        scoreAnim.Play("scoreGAMEOVER");
    }
    public void RestartGame()
    {
        StartCoroutine(restartGame());
    }
    IEnumerator restartGame()
    {
        AsyncOperation async=UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        // Holding activation lets the end clips play while the scene loads in the background.
        // Without it the scene would switch before the animations are seen.
        async.allowSceneActivation=false;

        splashAnim.Play("gameEND");
        scoreAnim.Play("scoreEND");
        yield return new WaitForSeconds(1f);
        MusicManager.Instance.SetTime();
        async.allowSceneActivation=true;
    }
    public void BackToMenu()
    {
        StartCoroutine(backToMenu());

    }
    IEnumerator backToMenu()
    {
        AsyncOperation async=UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(0);
        async.allowSceneActivation=false;

        splashAnim.Play("gameEND");
        scoreAnim.Play("scoreEND");
        yield return new WaitForSeconds(1f);
        async.allowSceneActivation=true;

    }
}
