/*
 * Singleton that tracks fame, coins and kids aboard during a run and mirrors them on the HUD.
 * Start builds one seat dot per bus seat and derives the bus hit points from the level. AddKid and
 * DropKid change takenSeats, and UpdateHealthBar recolours the dot that changed. AddPoint adds
 * fame to both GameSettings.Fame and totalScore, doubled while doubling is set and skipped in the
 * in-game tutorial, then redraws the fame bar through SetNumber. Reset at a school zone turns the
 * kids aboard into fame and achievement progress before emptying the seats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// managed the score and kids
/// </summary>
public class ScoreController : MonoBehaviour
{

    /// <summary>
    /// singleton
    /// </summary>
    private static ScoreController _instance;
    /// <summary>
    /// fame
    /// </summary>
    public int totalScore;
    /// <summary>
    /// total seats in the bus
    /// </summary>
    public float seats;
    /// <summary>
    /// whether the fame has been doubled or not
    /// </summary>
    [HideInInspector]
    public bool doubling = false;
    /// <summary>
    /// The score panel
    /// </summary>
    public GameObject scorePanel;
    /// <summary>
    /// kid in the bus
    /// </summary>
    int takenSeats;
    /// <summary>
    /// The seat count at the previous UpdateHealthBar call; comparing it with takenSeats tells
    /// whether a kid was added or removed.
    /// </summary>
    int latestTakenSeats;
    /// <summary>
    /// The hud score
    /// </summary>
    [SerializeField]
    Text counter;

    [SerializeField]
    Text coin;

    //Seat Indicator
    /// <summary>
    /// position of the seats in the bus
    /// </summary>
    public Transform seatsTransform;
    /// <summary>
    /// kid predition material
    /// </summary>
    public GameObject seatIndicator;
    public float seatIndicatorOffset = 0;
    /// <summary>
    /// total coins
    /// </summary>
    public int coins = 0;
    public int pluscoins;
    /// <summary>
    /// prediction material
    /// </summary>
    public Material[] seatIndicatorMat;

    /// <summary>
    /// Set in Start from the level and copied to BusController.damagePoints; seat dots with an
    /// index up to busHitPoints - 2 start dark red.
    /// </summary>
    public float busHitPoints;
    MeshRenderer[] seatIndicators;
    public MeshRenderer[] numbers;
    public MeshRenderer[] coinNumbers;

    [SerializeField]
    GameObject DotParent;
    [SerializeField]
    GameObject Dot;
    /// <summary>
    /// Clones of Dot in seat order, so index i is seat i.
    /// </summary>
    List<GameObject> Dots = new List<GameObject>();

    /// <summary>
    /// Filled by SetNumber itself when null, because Awake calls SetNumber before Start assigns it.
    /// </summary>
    GameSettings gs;

    [SerializeField]
    [Header("Fame")]
    Image FameIndicator;
    [SerializeField]
    GameObject FameConf;
    [SerializeField]
    Text LevelText;

    /// <summary>
    /// The level seen at the last AddPoint call, used to detect a level increase.
    /// </summary>
    int lastLevel;
    RectTransform rt;
    /// <summary>
    /// singleton
    /// </summary>
    public static ScoreController Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// total kids
    /// </summary>
    public int KidsNumber
    {
        get
        {
            return takenSeats;
        }

       
    }

    /// <summary>
    /// A second instance destroys its own GameObject and returns before it touches the singleton or
    /// the HUD.
    /// </summary>
    void Awake()
    {
        //When creating this class, should check for other instances in the scene
        if (_instance != null)
        {
            //Removing itself destroys the game instead of quiting it
            DestroyImmediate(this.gameObject);
            return;
        }
        //This object should be the singleton
        _instance = this;

        // Seeds score, coins and level text from GameSettings; Start later redraws the fame bar
        // from gs.Fame rather than from totalScore.
        totalScore = GameSettings.Instance.StartPoint;
        SetNumber(totalScore);
        coins = GameSettings.Instance.StartCoin;
        LevelText.text = GameSettings.Instance.Level.ToString();
        lastLevel = GameSettings.Instance.Level;
    }

    // Use this for initialization
    void Start()
    {
        gs = GameSettings.Instance;
        seats = gs.Buses[gs.SelectedBus].spotNum;
        SetNumber((int)gs.Fame);
        takenSeats = 0;
        // Passing false adds nothing and only refreshes the coin text.
        AddCoin(false);
        if (GameSettings.Instance.ingameTutorial)
        {
            busHitPoints = 5f;
        }
        else
        {
            // Level 5 gives 7 - 1.5 = 5.5, rounded up to 6; from level 20 the result drops below 2
            // and the clamp holds it at 2.
            busHitPoints = 7 - 0.3f * GameSettings.Instance.Level;
        }
        busHitPoints = (float)Math.Ceiling(busHitPoints);
        if (busHitPoints < 2) busHitPoints = 2;
        BusController.Instance.damagePoints = (int)busHitPoints;

        // With busHitPoints 6, dots 0 to 4 (i <= 4) are dark red and the rest grey.
        for (int i = 0; i < seats; i++)
        {
            GameObject newDot = Instantiate(Dot);
            newDot.transform.SetParent(DotParent.transform, false);
            if (i <= busHitPoints - 2)
            {
                newDot.GetComponent<Image>().color = new Color(101f / 255, 0f, 2f / 255);
            }
            else
            {
                newDot.GetComponent<Image>().color = Color.grey;
            }
            newDot.SetActive(true);
            Dots.Add(newDot);
        }
        float barFillAmount = (busHitPoints - 1) / seats;
    }

    /// <summary>
    /// update the score bar
    /// </summary>
    /// <param name="fame"></param>
    void SetNumber(int fame)
    {
        // Shows progress within the current level band. At level 1 the bar is fame over levels[0].
        // At other levels below 10 it is fame minus levels[Level-2] over the band width, so
        // levels[2] = 50, levels[3] = 120 at level 4 with fame 80 shows "30/70" and a fill of
        // about 0.43.
        if (gs == null)
        {
            gs = GameSettings.Instance;
        }

        if (GameSettings.Instance.Level != 1 && GameSettings.Instance.Level != 10)
        {
            counter.text = (fame - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]) + "/" + (GameSettings.Instance.levels[GameSettings.Instance.Level - 1] - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]);
            FameIndicator.fillAmount = (float)(fame - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]) / (float)(GameSettings.Instance.levels[GameSettings.Instance.Level - 1] - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]);
        }
        else if (GameSettings.Instance.Level == 10)
        {
            // Level 10 ignores the fame argument, shows GameSettings.Fame directly and keeps the
            // bar full.
            counter.text = GameSettings.Instance.Fame.ToString();
            FameIndicator.fillAmount = 1;
        }
        else
        {
            counter.text = fame + "/" + GameSettings.Instance.levels[GameSettings.Instance.Level - 1];
            FameIndicator.fillAmount = (float)fame / (float)GameSettings.Instance.levels[GameSettings.Instance.Level - 1];

        }
    }
    /// <summary>
    /// adds coin if the param is true
    /// </summary>
    /// <param name="add"></param>
    public void AddCoin(bool add)
    {
        if (add)
        {
            // Adds 2 coins while doubling is set and 1 otherwise.
            if (doubling)
            {
                coins += 2;
            }
            else
            {
                coins += 1;
            }
        }


        coin.text = coins.ToString();


    }

    public void UpdateHealthBar()
    {
        // A smaller count means a seat was emptied: dot takenSeats, the seat just freed, goes back
        // to its start colour and its first child is shown again.
        if (takenSeats < latestTakenSeats)
        {
            // Uses the same busHitPoints - 2 threshold as Start, so the freed seat gets back
            // exactly its original dark red or grey.
            if (takenSeats <= busHitPoints - 2)
            {
                Dots[takenSeats].GetComponent<Image>().color = new Color(101f / 255, 0f, 2f / 255);
                Dots[takenSeats].transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                Dots[takenSeats].GetComponent<Image>().color = Color.grey;
                Dots[takenSeats].transform.GetChild(0).gameObject.SetActive(true);
            }
        }
        else if (takenSeats != 0)
        {
            if (takenSeats <= busHitPoints - 1)
            {
                Dots[takenSeats - 1].GetComponent<Image>().color = Color.red;
                Dots[takenSeats - 1].transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                Dots[takenSeats - 1].GetComponent<Image>().color = Color.white;
                Dots[takenSeats - 1].transform.GetChild(0).gameObject.SetActive(false);
            }

        }

        // From the KidCollect tutorial step on, the warning shows while there are fewer kids than
        // damage points, and the OK marker shows otherwise.
        if (GameSettings.Instance.tutorialState >= TutorialStates.KidCollect && GameSettings.Instance.ingameTutorial)
        {
            if (takenSeats <= BusController.Instance.damagePoints - 1)
            {
                IngameMenuController.Instance.KidsWarning.SetActive(true);
                IngameMenuController.Instance.KidsOK.SetActive(false);
            }
            else
            {
                IngameMenuController.Instance.KidsWarning.SetActive(false);
                IngameMenuController.Instance.KidsOK.SetActive(true);
            }
        }
        // Stored last so the next call can tell which way the count moved.
        latestTakenSeats = takenSeats;
    }
    /// <summary>
    /// adds a kid and fame
    /// </summary>
    /// <param name="add"></param>
    public void AddKid(bool add)
    {
        // Fame is added even when add is false; only the seat count depends on it.
        if (add)
        {
            takenSeats++;
            UpdateHealthBar();
        }


        AddPoint();
    }
    /// <summary>
    /// adds fame if the game isn't in tutorial
    /// </summary>
    /// <param name="point"></param>
    public void AddPoint(int point = 1)
    {
        if (!GameSettings.Instance.ingameTutorial)
        {
            if (doubling)
            {
                // With doubling set, point 3 adds 6 to both Fame and totalScore.
                gs.Fame += point * 2;
                totalScore += point * 2;
            }
            else
            {
                gs.Fame += point;
                totalScore += point;
            }
            // Level is read back from GameSettings after Fame changes; if it is higher than at the
            // last call, the confirmation, level text and level-up sound fire.
            if (lastLevel < GameSettings.Instance.Level)
            {
                FameConf.SetActive(true);
                LevelText.text = GameSettings.Instance.Level.ToString();
                SoundManager.Instance.PlaySoundGroup("driver_LevelUp");
            }
        }
        // Set outside the tutorial check, so level changes during the tutorial pass without the
        // level-up effects.
        lastLevel = GameSettings.Instance.Level;
        SetNumber((int)gs.Fame);
    }

    public void DropKid()
    {
        // Keeps takenSeats from going below zero.
        if (takenSeats - 1 >= 0)
        {
            takenSeats--;
            UpdateHealthBar();
        }

    }

    public void Reset(bool isSchoolZone)
    {
        if (isSchoolZone)
        {
            // Fame is takenSeats times (Difficulty + 1): 4 kids at Difficulty 2 gives 12, before
            // any doubling inside AddPoint.
            AddPoint((takenSeats * (BusController.Instance.Difficulty + 1)));
            GameSettings.Instance.DropedKids += takenSeats;
            // The thresholds of 5, 500 and 5000 are checked on every drop-off, so an achievement
            // already reached is requested again each time.
            if (GameSettings.Instance.DropedKids >= 5)
            {
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_CLEVER_SCHOOL");
            }
            if (GameSettings.Instance.DropedKids >= 500)
            {
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_THE_PRINCIPAL");
            }
            if (GameSettings.Instance.DropedKids >= 5000)
            {
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_UNSTOPPABLE_SCHOOL_BUS");
            }
        }
        // Kids leave one at a time so each DropKid call resets one dot through UpdateHealthBar.
        while (takenSeats != 0)
        {
            DropKid();
        }
        // With takenSeats at 0, this call changes no dot but still refreshes the tutorial
        // indicators.
        UpdateHealthBar();
    }
}
