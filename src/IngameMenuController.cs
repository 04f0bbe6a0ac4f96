/*
 * Drives the in-game HUD and its menus through one scene-wide instance that Awake sets up: it
 * hooks the daily-word display into GameSettings, sizes the word panel and hides HUD parts during
 * the in-game tutorial. During play it offers a slow-motion toggle, a 3-2-1-Go countdown that
 * ignores time scale, and a touch flag passed to BusController. At the end of a run, GetResults
 * fills the results menu, submits the score, may show an interstitial and sizes the results panel
 * in 100-unit steps; HideCoinDubler later takes one step back. WordGameRewardPopup credits coins
 * for a finished daily word. Both return a CMenu for the caller to show.
 */
using Supersonic;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class IngameMenuController : MonoBehaviour
{
	//Reference to the UI menus
	public CMenu ResultsMenu;
	public CMenu Splash;
	public CMenu ContinueMenu;
	public CMenu WordGamePopup;
	public CMenu Pause;
    public GameObject wordComplateParticle;
    public Animator HPBarAnim;
    public List<GameObject> KidsHead = new List<GameObject>();
    public List<GameObject> TutorialParts = new List<GameObject>();
    [SerializeField] GameObject restartButton;
    [SerializeField] Text ResultsText, SumText ,Puzzle;
    [SerializeField] RectTransform WordGameBackground;
    [SerializeField] GameObject puzzleGameObject;
    [SerializeField] ColorSelector wordgameCompleteColorSelector;
    [SerializeField] Text StopCountDown;
    [SerializeField] int countDownTime = 3;
    [SerializeField] Text CollectedWordText;
    [SerializeField] Text CoinRewardText;
    public GameObject coinDubler;
    [SerializeField] Image resultsImage;

    public GameObject drivermessenge;
    public Text driverText;
    public GameObject GuiCoins, GuiKidsCounter, GuiWordGame, GuiFame;
    public GameObject KidsWarning, KidsOK;
    public Text reachedStage;
    public Text WordCollected;
    public Canvas GuiCanvas;

    public Image timer;
    public Image timerIcon;
    /// <summary>
    /// Time scale saved by SuperSlow before it drops to 0.1, so the next call can restore it.
    /// </summary>
    float savedTimeScale;
    /// <summary>
    /// Seconds left in CountDown; it counts below zero so that "Go!" stays up for about half a
    /// second.
    /// </summary>
    float mTimer;

    private static IngameMenuController m_instance = null;
    public static IngameMenuController Instance { get { return m_instance; } }
    void Awake()
	{
		// Only the first instance wires delegates and UI; a later copy is destroyed at once and
		// returns before any setup runs.
		if (m_instance != null)
		{
			//If one instance exits dont create a second instance and destroy this one
			DestroyImmediate(gameObject);
			return;
		}
		else
		{
			m_instance = this;

            timer.gameObject.SetActive(false);

            // GameSettings can now call WriteWord to redraw the word whenever letters change.
            GameSettings.Instance.cDelegate = WriteWord;

            // A random scene is kept only for a continued run; any other fresh start clears it.
            if (GameSettings.Instance.RandomScene != null && GameSettings.Instance.UsedContinue==false)
            {
                GameSettings.Instance.RandomScene = null;
            }
            //if word game not complated, words will be displayed in UI 
            if (GameSettings.Instance.WordGameAvailable)
            {
                WriteWord();
            }
            else
            {
                wordgameCompleteColorSelector.gameObject.SetActive(false);
            }

            // Width follows the rendered word text, e.g. a preferred width of 200 gives 200 × 1.32
            // + 80 = 344, while the height stays unchanged.
            WordGameBackground.sizeDelta = new Vector2(WordCollected.preferredWidth * 1.32f + 80, WordGameBackground.sizeDelta.y);

 


            if (GameSettings.Instance.ingameTutorial)
            {
                GuiKidsCounter.SetActive(false);
                GuiFame.SetActive(false);
                GuiWordGame.SetActive(false);
            }
		}

        StopCountDown.gameObject.SetActive(false);
	}
    /// <summary>
    /// Toggles between the current speed and 0.1. The exact float comparison works because the slow
    /// value is set from the same 0.1f literal.
    /// </summary>
    public void SuperSlow()
    {
        if (Time.timeScale == 0.1f)
        {
            Time.timeScale = savedTimeScale;
        }
        else
        {
            savedTimeScale = Time.timeScale;
            Time.timeScale = 0.1f;
        }
    }
	/// <summary>
	/// Uses unscaled time, so it still runs while the game is paused or slowed. The labels use
	/// fixed thresholds: with countDownTime 5, "3" would show for the first three seconds.
	/// </summary>
	public IEnumerator CountDown()
	{
        mTimer = countDownTime;

        StopCountDown.gameObject.SetActive(true);

        while (mTimer>-0.5f)
        {
            mTimer -= Time.unscaledDeltaTime;


            if (mTimer > 2)
            {
                StopCountDown.text = "3";
            }
            else if (mTimer > 1)
            {
                StopCountDown.text = "2";
            }
            else if (mTimer > 0)
            {
                StopCountDown.text = "1";
            }
            else
            {
                StopCountDown.text = "Go!";
            }

            yield return null;
        }
        StopCountDown.gameObject.SetActive(false);

    }
    public CMenu GetResults()
    {
        // Base panel height: +100 when the coin doubler is offered, −100 in the menu tutorial and
        // +100 for a puzzle. For example, video available, no tutorial and a random scene give 665
        // + 100 + 100 = 865.
        int height = 665;
        reachedStage.text = "You have reached Stage " + MapGenerator.Instance.CurrentStage;
        ResultsText.text = ScoreController.Instance.totalScore.ToString();
        ScoreController.Instance.pluscoins = ScoreController.Instance.totalScore / GameSettings.Instance.CoinDivider;
        // Shows the current coins and the reward as separate values, e.g. "120+35", rather than
        // their sum.
        SetSumCoinText(ScoreController.Instance.coins+"+"+ScoreController.Instance.pluscoins);

        Gameservices.Instance.SubmitScoreToLeaderboard(GameSettings.Instance.Scenes[GameSettings.Instance.SelectedScene].LeaderboradID);

        
        {
            // The interstitial shows once GameCount reaches 2, and the counter restarts at 0 after
            // it.
            if (IronsourceManager.Instance.GameCount >= 2)
            {
                IronsourceManager.Instance.ShowInterstitial("Every");
                IronsourceManager.Instance.GameCount = 0;
            }
        }

        // The doubler needs a ready rewarded video, no menu tutorial and a network connection; in
        // the macOS editor it is always offered so the layout can be tested.
        if ((Supersonic.Agent.isRewardedVideoAvailable() && GameSettings.Instance.menuTutorial == false && Application.internetReachability != NetworkReachability.NotReachable) || Application.platform == RuntimePlatform.OSXEditor)
        {
            height += 100;
        }
        else
        {
            coinDubler.SetActive(false);
        }
        if(GameSettings.Instance.menuTutorial)
        {
            restartButton.SetActive(false);
            height -= 100;
        }
        if (GameSettings.Instance.RandomScene != null)
        {
            Puzzle.text = GameSettings.Instance.RandomScene.Name;
            puzzleGameObject.SetActive(true);
            height += 100;

            resultsImage.rectTransform.sizeDelta = new Vector2(resultsImage.rectTransform.sizeDelta.x, height);
        }
        else
        {
            puzzleGameObject.SetActive(false);
            resultsImage.rectTransform.sizeDelta = new Vector2(resultsImage.rectTransform.sizeDelta.x, height);
        }

        return ResultsMenu;
    }
    public CMenu WordGameRewardPopup()
    {
        // WordIndex is read as one past the finished word; it has wrapped to 0 after the last
        // word, so 0 means the last word.
        var words = GameSettings.Instance.dailyWords;
        // dailyWords must be non-empty, because the modulo divides by its length.
        string collectedWord = words[(GameSettings.Instance.WordIndex - 1 + words.Length) % words.Length];
        // Reward scales with word length, e.g. a 5-letter word at CoinPerChar 10 gives 50.
        int coin = GameSettings.Instance.CoinPerChar * collectedWord.Length;

        CollectedWordText.text = collectedWord;
        CoinRewardText.text = coin.ToString();

        // Coins are credited here, so each call adds the reward again.
        ScoreController.Instance.coins += coin;

        return WordGamePopup;
    }
    public void HideCoinDubler()
    {
        coinDubler.SetActive(false);
        // Takes back the 100 units GetResults added for the doubler; it should run once per
        // results screen.
        resultsImage.rectTransform.sizeDelta = new Vector2(resultsImage.rectTransform.sizeDelta.x, resultsImage.rectTransform.sizeDelta.y-100);
    }
    public void SetSumCoinText(string text)
    {
        SumText.text = text;
    }
    /// <summary>
    /// Builds rich text with one colour tag per letter, comparing the upper-cased daily word with
    /// collectedLetters position by position. collectedLetters sets how many letters are drawn, so
    /// it must be no longer than the word.
    /// </summary>
    void WriteWord()
    {
        var gs = GameSettings.Instance;
        // Awake hides the colour selector when the word game is unavailable; a later redraw brings
        // it back.
        if (!wordgameCompleteColorSelector.gameObject.activeSelf)
        {
            wordgameCompleteColorSelector.gameObject.SetActive(true);
        }

        
        string wordColor = string.Empty;

        string word = gs.DailyWord.ToUpper();
        for (int i = 0; i < gs.collectedLetters.Length; i++)
        {
            if (word[i] == gs.collectedLetters[i])
            {
                wordColor += " <color=#" + wordgameCompleteColorSelector.ColorInHex(wordgameCompleteColorSelector.WordGameCollectedCharColor) + ">" + word[i] + "</color> ";
            }
            else
            {
                wordColor += " <color=#" + wordgameCompleteColorSelector.ColorInHex(wordgameCompleteColorSelector.WordGameNoneCollectedCharColor) + ">" + word[i] + "</color> ";
            }
        }

        // Upper-casing the whole string also upper-cases the hex digits in the colour tags, which
        // rich text still reads as the same colours.
        WordCollected.text = wordColor.ToUpper();
    }
    public void LaneChangeTouchDown()
    { 
        BusController.Instance.touched = true;
    }
}
