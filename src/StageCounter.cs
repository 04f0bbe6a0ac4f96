/*
 * Shows the HUD's stage label for a set time: SetStage restarts the ShowStage coroutine, which
 * writes MapGenerator's current stage, waits stagePopupTime seconds and hides the label.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "STAGE n" popup of the level's HUD, shown for stagePopupTime seconds when a stage begins.
/// </summary>
public class StageCounter : MonoBehaviour
{
    private static StageCounter instance;
    public static StageCounter Instance { get { return instance; } }

    [SerializeField]
    private Text stageText;

    private Coroutine showing;

    void Awake()
    {
        instance = this;
        stageText.gameObject.SetActive(false);
    }

    public void SetStage()
    {
        // Stopping a running display first keeps the earlier coroutine from hiding the new label
        // before its full time has passed.
        if (showing != null)
        {
            StopCoroutine(showing);
        }
        showing = StartCoroutine(ShowStage());
    }

    private IEnumerator ShowStage()
    {
        stageText.text = "STAGE " + MapGenerator.Instance.CurrentStage;
        stageText.gameObject.SetActive(true);
        yield return new WaitForSeconds(GameSettings.Instance.stagePopupTime);
        stageText.gameObject.SetActive(false);
        showing = null;
    }
}
