/*
 * Moves a single bus forward at a speed scaled by stage difficulty, swings it between two lanes on
 * tap or Space, and turns collisions and trigger pickups into damage, kid seating, timed power-ups
 * and tutorial progress. Awake claims the static Instance slot, builds the seat spots from
 * SpotsRoot's children and sets mixer volumes; Start records a checkpoint, which sets the
 * difficulty and starts a speed ramp, and then eases time scale back up from slow motion. Each
 * frame Update scores distance, ticks the pickup timer and interpolates the lateral position,
 * while FixedUpdate sets the forward velocity. Damage drops seated kids and calls Kill once none
 * remain, which ends the run and opens a continue or results menu.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BusController : MonoBehaviour
{
    /// <summary>
    /// Static, so the last checkpoint's position, side and difficulty outlive this instance;
    /// Checkpoint creates it on first use and overwrites its fields on every later call.
    /// </summary>
    private static checkpointStatus lastCP;

    private bool LaneChangeDelayer;
    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys itself there and leaves
    /// this unchanged.
    /// </summary>
    private static BusController _instance;
    public static BusController Instance { get { return _instance; } }
    /// <summary>
    /// Base speeds; the coroutines set each currentSpeed component to this value times
    /// currDiffSpeed.
    /// </summary>
    public BusSpeed originalSpeed;
    /// <summary>
    /// Number of kids Damage tries to drop per damaging hit. Update blinks the HP bar while this
    /// exceeds KidsNumber, the same condition under which Damage finds the bus empty mid-loop and
    /// kills it.
    /// </summary>
    public int damagePoints;

    public Transform[] frontWheels;
    public Transform[] backWheels;
    public Transform[] trailRenderers;

    public Animation wobbleAnim;

    public Transform SpotsRoot;

    /// <summary>
    /// Target lane: true steers x toward -lanePosition with yaw laneRotation2, false toward
    /// +lanePosition with yaw laneRotation1.
    /// </summary>
    public bool sideOnLeft;
    private bool collided;

    /// <summary>
    /// Unscaled seconds divided by 1.5 since the last lane change started; multiplied by
    /// currentSpeed.lane it becomes the interpolation parameter in Update.
    /// </summary>
    private float sumDeltaTime;

    [HeaderAttribute("Effect vaiables")]
    [SerializeField]
    private bool useModifiers;
    [SerializeField]
    private PostRenderData PostRenderParams;
    public Vector3 RGBModifier { get { return rgbModifier; } }
    [SerializeField]
    private Vector3 rgbModifier = Vector3.one;
    public Vector3 BSCModifiers { get { return bscModifier; } }    
    [SerializeField]
    private Vector3 bscModifier = Vector3.one;
    public Vector2 TintScale { get { return tintScale; } }
    [SerializeField]
    private Vector2 tintScale = Vector2.one;
    public Vector3 TintColor { get { return tintColor; } }
    [SerializeField]
    private Vector3 tintColor = Vector3.one;
    public bool UseModifiers { get { return useModifiers; } }

    /// <summary>
    /// Checkboxes of the tutorial panel currently shown; rebuilt at each tutorial state change and
    /// ticked in order by index counters.
    /// </summary>
    private List<Toggle> Toogles = new List<Toggle>();

    [HeaderAttribute("Kids prefabs")]
    [SerializeField]
    private GameObject[] kids;
    [HeaderAttribute("Audio Variables")]
    [SerializeField]
    private AudioClip ownMusic;
    [SerializeField]
    private AudioMixerSnapshot busSnapshot;
    public AudioSource engine;


    /// <summary>
    /// True only when the kids array is assigned and has at least one entry.
    /// </summary>
    public bool HasOwnKids { get { return kids != null && kids.Length>0 ? true : false; } }
    // Laneswitch variables 

    public float laneRotation1;
    public float laneRotation2;
    public float lanePosition;

    /// <summary>
    /// Cleared by Kill and School; while false, Update stops steering, FixedUpdate stops driving
    /// and collisions are ignored.
    /// </summary>
    private bool isAlive = true;
    private bool wheelRotation = true;
    /// <summary>
    /// Index into Toogles during the lane-switch tutorial steps and the puzzle step.
    /// </summary>
    private int countLaneChanges;

    public GameObject kidMagnet;
    [HideInInspector]
    public Spot[] spots;

    /// <summary>
    /// Kids collected during the KidCollect tutorial step; also the index of the next checkbox to
    /// tick.
    /// </summary>
    private int tutorialPickupKids;
    public BusSpeed currentSpeed;

    private Transform tr;
    private Rigidbody rb;

    /// <summary>
    /// True for 1.5 s after a non-fatal hit; blocks further damage and InstaKill, and switches the
    /// rim renderers to the grayscale shader.
    /// </summary>
    private bool godMode;
    /// <summary>
    /// Set by the Shield pickup; Damage then drops no kids, though the hit still grants the 1.5 s
    /// godMode window.
    /// </summary>
    public bool inviolable;

    private BoxCollider bc;
    /// <summary>
    /// Collider depth captured in Awake, used as the full length when the collider is resized.
    /// </summary>
    private float busLength;
    private float lastXPos;

    /// <summary>
    /// Current speed multiplier, interpolated by the checkpoint ramp and the slow-down coroutines.
    /// </summary>
    public float currDiffSpeed;

    private int currentStage;
    private int currentDifficulty;

    public bool inSchoolZone;
    private bool frontCollision;

    /// <summary>
    /// Index of the last 10 m stretch already scored.
    /// </summary>
    private int actualMeter;

    /// <summary>
    /// Scaled seconds since the active pickup effect started; compared with pickupEffectTime, while
    /// usePickUp marks that an effect still needs to be ended.
    /// </summary>
    private float pickupTimer;
    private bool usePickUp;
    private float pickupEffectTime;

    /// <summary>
    /// Damaging hits since the last checkpoint; zero when Checkpoint runs means the stage was
    /// driven without a hit.
    /// </summary>
    private int hitPointsInStage;

    public bool IsBusAlive { get { return isAlive; } }

    private Collision LastCollision;
    public bool touched;

    #region Bus Drifting
    /// <summary>
    /// Gates ChangeLane: only while true does a lane change start. Tile bounces clear it and Update
    /// sets it again once the interpolation parameter reaches 0.9.
    /// </summary>
    private bool laneChangeingEnd = true;
    // Indicator

    private int freeSpots;

    private GameObject IndicatorParent;
    private GameObject IndicatorWarning;
    private GameObject IndicatorOk;

    #endregion

    /// <summary>
    /// x where the current lane swing started; the lateral lerp runs from here to the target lane.
    /// </summary>
    private float laneChangePos;

    public int Difficulty
    {
        get { return currentDifficulty; }
    }
    public float DifficultySpeed
    {
        get { return currDiffSpeed; }
    }

    public int CurrentStage
    {
        get { return currentStage; }
    }

    public GameObject[] Kids { get { return kids; } }
    private BusEngine busEngine;

    private float distanceBeetwenCenterAndNose;

    private void Awake()
    {
        // A duplicate is destroyed at once and returns before touching any state, so the first bus
        // keeps Instance.
        if (_instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        _instance = this;

        // One vacant Spot per child of SpotsRoot, in child order; with no children the spots array
        // is left unassigned.
        int spotcount = SpotsRoot.childCount;
        if (spotcount > 0)
        {
            spots = new Spot[spotcount];
            for (int i = 0; i < spots.Length; i++)
            {
                spots[i] = new Spot(true, SpotsRoot.GetChild(i), null);
            }
        }

        tr = transform;
        rb = GetComponent<Rigidbody>();
        bc = GetComponent<BoxCollider>();
        busLength = bc.size.z;

        // Starts at x = 4 with z reset to 0, keeping the prefab's height.
        tr.position = new Vector3(4, tr.position.y, 0);

        currentSpeed = new BusSpeed();

        // The camera is switched off while the component is added so its Awake and OnEnable run
        // only on reactivation, after effectParams has been assigned; its earlier active state is
        // then restored.
        if (PostRenderParams.texture != null)
        {
            GameObject cam = Camera.main.gameObject;
            bool camActive = cam.activeSelf;
            cam.SetActive(false);
            PostRenderEffect cusPostFx = cam.AddComponent<PostRenderEffect>();
            cusPostFx.effectParams = PostRenderParams;
            cam.SetActive(camActive);
        }
        // Exactly one tier can unlock per Awake: 1 to 29 Roulades, 30 to 332, or 333 and above;
        // zero unlocks none.
        if (GameSettings.Instance.Roulades >= 1 && GameSettings.Instance.Roulades < 30)
        {
            Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_ZDAR_BUST");
        }
        else if (GameSettings.Instance.Roulades >= 30 && GameSettings.Instance.Roulades < 333)
        {
            Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_CHILDREN_MANAGEMENT");
        }
        else if (GameSettings.Instance.Roulades >= 333)
        {
            Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_MANAGEMENT_PROFESSIONAL");
        }
        // A run resumed through continue is not counted as a new game.
        if (!GameSettings.Instance.UsedContinue)
        {
            IronsourceManager.Instance.GameCount++;
        }

#region SOUND

        // Both flags default to 1, so music and sound play at 0 dB unless a stored 0 mutes them at
        // -80 dB.
        if (PlayerPrefs.GetInt("music", 1) == 1)
        {
            GameSettings.Instance.Mixer.SetFloat("MusicVol", 0);
        }
        else
        {
            GameSettings.Instance.Mixer.SetFloat("MusicVol", -80);
        }
        if (PlayerPrefs.GetInt("sound", 1) == 1)
        {
            GameSettings.Instance.Mixer.SetFloat("soundVol", 0);
        }
        else
        {
            GameSettings.Instance.Mixer.SetFloat("soundVol", -80);
        }

#endregion
        #region BusDrifting
        // Lerp origin starts at the spawn x, so the first frames hold the bus there until a lane
        // change.
        laneChangePos = transform.position.x;
        #endregion
        busEngine = gameObject.GetComponent<BusEngine>();
    }

    private void SetDifficulty()
    {
        // Stage 1 maps to index 0; the index is clamped to the last entry, so with five entries
        // stage 9 still uses index 4.
        currentDifficulty = MapGenerator.Instance.CurrentStage - 1;
        Logger.Log(currentDifficulty + "speed dif");
        if (currentDifficulty >= GameSettings.Instance.difficultySpeed.Length)
        {
            currentDifficulty = GameSettings.Instance.difficultySpeed.Length - 1;
        }
    }

    public GameObject FindObject(GameObject parent, string name)
    {
        // GetComponentsInChildren includes the parent itself and, by default, only active objects;
        // the first name match in that order wins and null means none matched.
        Transform[] trs = parent.GetComponentsInChildren<Transform>();
        foreach (Transform t in trs)
        {
            if (t.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    private void Start()
    {
        // Checkpoint first, so difficulty and the speed ramp are set before time scale is dropped
        // to 0.2 and eased back.
        Checkpoint();
        ForceGodMode();
        if(busSnapshot)
        {
            SoundManager.Instance.SnapShotTrans(busSnapshot, 2);
        }

        SetupMaterials();
    }

    private List<Renderer> rimRenderers = new List<Renderer>();


    private Shader grayShader;
    private Shader rimShader;
    private Shader activeShader;
    private void SetupMaterials()
    {
        // Shaders are looked up by name; a renderer is remembered only if its material already
        // uses the rim shader. Reading .material gives each renderer its own material instance.
        grayShader = Shader.Find("Scribe/Curve_Additive_Gayscale_Alpha");
        rimShader = Shader.Find("Scribe/Curve_Enverioment_Rim_Dance");
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].material.shader == rimShader)
            {
                rimRenderers.Add(renderers[i]);
            }
        }
        activeShader = rimShader;
    }

    private void UpdateMaterials(Shader shader)
    {
        // Swaps only on change, so the per-frame call from Update costs nothing while the mode
        // stays the same.
        if (activeShader != shader)
        {
            for (int i = 0; i < rimRenderers.Count; i++)
            {
                rimRenderers[i].material.shader = shader;
            }
            activeShader = shader;
        }
    }

    /// <summary>
    /// Restarts the time-scale ramp from 0.2 to 1 over 3 unscaled seconds and replaces any running
    /// countdown; the godMode flag itself is not touched here.
    /// </summary>
    public void ForceGodMode()
    {
        stopSpeedUpMode();
        SpeedUpModeCR = StartCoroutine(SpeedUpMode(0.2f, 3f));
        if (CountDownCR != null)
        {
            StopCoroutine(CountDownCR);
        }
        CountDownCR = StartCoroutine(IngameMenuController.Instance.CountDown());
    }

    public void stopSpeedUpMode()
    {
        if(SpeedUpModeCR!=null)
        {
            StopCoroutine(SpeedUpModeCR);
            SpeedUpModeCR = null;
        }
    }

    private Coroutine SpeedUpModeCR;
    private Coroutine CountDownCR;

    private IEnumerator SpeedUpMode(float startScale, float lerpTime)
    {
        // Driven by unscaled time so the ramp length is not stretched by the slow-down it undoes.
        // With 0.2 and 3, after 1.5 s the scale is Lerp(0.2, 1, 0.5) = 0.6.
        Time.timeScale = startScale;
        float time = .01f;
        while (time < lerpTime)
        {
            time += Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Lerp(startScale, 1f, time / lerpTime);
            if (Time.timeScale >= 1)
            {
                Time.timeScale = 1;
            }
            yield return null;
        }
    }

    private IEnumerator GodMode(float startScale, float lerpTime)
    {
        gameObject.layer = 11;

        Time.timeScale = startScale;
        float time = 0;
        while (time < lerpTime)
        {
            Time.timeScale = Mathf.Lerp(startScale, 1f, time / lerpTime);

            if (Time.timeScale >= 1)
            {
                Time.timeScale = 1;
            }
            time += Time.unscaledDeltaTime;
            yield return null;
        }

        gameObject.layer = 0;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            GetComponent<Rigidbody>().AddForce(new Vector3(1,0,-1) * 5000, ForceMode.Force);
        }

#region Indicator

        if (IndicatorParent != null)
        {
            // Rotates the indicator so its forward axis points toward the camera.
            Vector3 playerDirection = Camera.main.transform.position - IndicatorParent.transform.position;
            Quaternion playerRotation = Quaternion.LookRotation(playerDirection);
            IndicatorParent.transform.rotation = playerRotation;
        }
        #endregion

        if (damagePoints > ScoreController.Instance.KidsNumber)
        {
            IngameMenuController.Instance.HPBarAnim.SetBool("Blink", true);
        }
        else
        {
            IngameMenuController.Instance.HPBarAnim.SetBool("Blink", false);
        }

        // During the tutorial, passing z = 15 starts the lane-switch step and gathers the
        // checkboxes of the first tutorial panel.
        if (GameSettings.Instance.ingameTutorial && GameSettings.Instance.tutorialState < TutorialStates.LaneSwitch)
        {
            if (transform.position.z > 15)
            {
                GameSettings.Instance.tutorialState = TutorialStates.LaneSwitch;
                Transform InfoDisplay = IngameMenuController.Instance.TutorialParts[0].transform;
                countLaneChanges = 0;
                Toogles.Clear();
                for (int i = 0; i < InfoDisplay.childCount; i++)
                {
                    if (InfoDisplay.GetChild(i).CompareTag("CheckBox"))
                    {
                        Toogles.Add(InfoDisplay.GetChild(i).GetComponent<Toggle>());
                    }
                }
            }
        }
        // Integer division turns z into 10 m steps: z = 57 gives 5, and a point is added once per
        // new step.
        int currentMeter = ((int)tr.position.z) / 10; // 10 meters
        if (currentMeter > actualMeter)
        {
            ScoreController.Instance.AddPoint(1);
            actualMeter = currentMeter;
        }
        CountDown();
        if (isAlive)
        {
            float x;
            // z position it just makes the bus go forward
            float z = tr.position.z;
            // touched is set from outside and consumed here, so one tap causes one lane change.
            if (Input.GetKeyDown(KeyCode.Space) || touched)
            {
                ChangeLane(true);
                if (GameSettings.Instance.ingameTutorial)
                {
                    switch (GameSettings.Instance.tutorialState)
                    {
                        case TutorialStates.LaneSwitch:
                            {
                                // Each tap ticks the next checkbox, so the panel needs at least as
                                // many checkboxes as taps counted in this step.
                                Toogles[countLaneChanges].isOn = true;
                                countLaneChanges++;
                                // A single switch completes this step; the five-switch step
                                // follows and its panel's message is shown after 0.2 s.
                                if (countLaneChanges == 1)
                                {
                                    GameSettings.Instance.tutorialState = TutorialStates.FiveLaneSwitch;
                                    Transform InfoDisplay = IngameMenuController.Instance.TutorialParts[1].transform;
                                    countLaneChanges = 0;
                                    Toogles.Clear();
                                    for (int i = 0; i < InfoDisplay.childCount; i++)
                                    {
                                        if (InfoDisplay.GetChild(i).CompareTag("CheckBox"))
                                        {
                                            Toogles.Add(InfoDisplay.GetChild(i).GetComponent<Toggle>());
                                        }
                                    }
                                    StopCoroutine(newStaitWaiting());
                                    StartCoroutine(newStaitWaiting());
                                }
                            }break;
                        case TutorialStates.FiveLaneSwitch:
                            {
                                Toogles[countLaneChanges].isOn = true;
                                countLaneChanges++;
                                // Three taps in this step move the tutorial on to kid collection.
                                if (countLaneChanges == 3)
                                {
                                    KidTutorial();
                                    StopCoroutine(newStaitWaiting());
                                    StartCoroutine(newStaitWaiting());
                                }
                            }break;
                    }
                }
                touched = false;
            }
            // Mathf.Lerp clamps its parameter at 1. With lane speed 1.5, the product reaches 0.9
            // after 0.6 here, that is 0.9 unscaled seconds, which unlocks the next tile bounce.
            sumDeltaTime += Time.unscaledDeltaTime / 1.5f;            
            if (sumDeltaTime * currentSpeed.lane >= 0.9f)
            {
                laneChangeingEnd = true;
            }

            if (sideOnLeft)
            {
                // Position is a plain lerp from laneChangePos; yaw uses LerpAngle from the current
                // yaw with the same growing parameter, so it eases in and lands on the target once
                // the product reaches 1.
                x = Mathf.Lerp(laneChangePos, -lanePosition, sumDeltaTime * currentSpeed.lane);
                tr.localEulerAngles = new Vector3(0, Mathf.LerpAngle(tr.localEulerAngles.y,laneRotation2,sumDeltaTime * currentSpeed.drift), 0);
            }
            else
            {
                x = Mathf.Lerp(laneChangePos, lanePosition, sumDeltaTime * currentSpeed.lane);
                tr.localEulerAngles = new Vector3(0, Mathf.LerpAngle(tr.localEulerAngles.y, laneRotation1, sumDeltaTime * currentSpeed.drift), 0);
            }

            // Height is pinned to 0.3 and z taken from the physics step, so only x is driven here.
            tr.position = new Vector3(x, 0.3f, z);
        }
        // Moving the wheels
        foreach (Transform t in frontWheels)
        {
            // Front wheel spin is rebuilt each frame from total elapsed time at 20 degrees per
            // unit of forward speed, and left alone inside the school zone.
            if (!inSchoolZone)
            {
                t.rotation = Quaternion.LookRotation(-Vector3.forward);
                t.rotation = Quaternion.Euler(currentSpeed.forward * 20 * Time.time, t.rotation.y, t.rotation.z);
            }
        }

        foreach (Transform t in backWheels)
        {
            // Back wheels turn incrementally by the same rate scaled by frame time.
            t.Rotate(-currentSpeed.forward * 20f * Time.deltaTime, 0f, 0f);
        }

        PicupCount();
        UpdateMaterials(godMode ? grayShader : rimShader);
    }

    private IEnumerator newStaitWaiting()
    {
        // Counts unscaled time, so the 0.2 s delay holds even while time scale is lowered.
        float time = 0.2f;
        while(time > 0)
        {
            time -= Time.unscaledDeltaTime;
            yield return null;
        }
        Driver.Instance.SendDrivermessenge(new Drivermessenge(IngameMenuController.Instance.TutorialParts[5], true, 1));
        GameSettings.Instance.newState = true;
    }

    private void FixedUpdate()
    {
        // Velocity is overwritten each physics step with pure forward motion; lateral movement
        // comes only from Update setting x directly.
        if (isAlive)
            rb.velocity = Vector3.forward * currentSpeed.forward;
    }

    /// <summary>
    /// With tap true, the lane always flips. With tap false (a tile hit), a tile type that matches
    /// the current side makes the bus wobble and keep its lane; any other tile flips it. Either way
    /// nothing happens unless laneChangeingEnd is true, and only the tile path clears that flag.
    /// </summary>
    private void ChangeLane(bool tap = false)
    {
        TileActivator actualTile = MapGenerator.Instance.actualTileType;
        laneChangePos = transform.position.x;
        if (laneChangeingEnd) { 
        // Restarting the parameter makes Update lerp again from the current x, toward the same
        // lane for a bounce or the other lane for a flip.
        sumDeltaTime = 0;
           if (!tap)
             
        {
            if ((sideOnLeft && actualTile.activatedTileType == TileType.Left) ||
                 (!sideOnLeft && actualTile.activatedTileType == TileType.Right) ||
                 (sideOnLeft && actualTile.activatedTileType == TileType.BarrierRight) ||
                 (!sideOnLeft && actualTile.activatedTileType == TileType.BarrierLeft))
                {
                    if (!tap)
                    {
                        laneChangeingEnd = false;
                    }
                // Integer Random.Range excludes the maximum, so this is a 1 in 4 chance, and only
                // with more than two kids aboard.
                int chance = Random.Range(0, 4);
                if (chance == 0 && ScoreController.Instance.KidsNumber > 2)
                {
                    SoundManager.Instance.PlaySoundGroup("laugh", -1);
                }

                wobbleAnim.Stop();
                wobbleAnim.Play();

                return;
            }
        }
            if (!tap)
            {
                laneChangeingEnd = false;
            }
                sideOnLeft = !sideOnLeft;
            int chance2 = Random.Range(0, 4);
            if (chance2 == 0 && ScoreController.Instance.KidsNumber > 2)
            {
                SoundManager.Instance.PlaySoundGroup("laugh", -1);
            }

            wobbleAnim.Stop();
            wobbleAnim.Play();
        }
    }

#region Checkpoint
    public void Checkpoint()
    {
        GameSettings gs = GameSettings.Instance;

        // Achievements for a hit-free stage are keyed on the stage just finished, that is the
        // current stage minus one: 3, 5 or 10.
        if (hitPointsInStage == 0)
        {
            if (MapGenerator.Instance.CurrentStage - 1 == 3)
            {
                Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_FINEST_DRIVER_AGAIN");
            }
            else if (MapGenerator.Instance.CurrentStage - 1 == 5)
            {
                Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_FINEST_DRIVER_MORE");
            }
            else if (MapGenerator.Instance.CurrentStage - 1 == 10)
            {
                Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_FINEST_DRIVERS");
            }
        }

        // The stage counter does not advance in the tutorial until the bus is past z = 10, which
        // skips the call from Start.
        if ((GameSettings.Instance.ingameTutorial && tr.position.z > 10) ||
            !GameSettings.Instance.ingameTutorial)
        {
            StageCounter.Instance.SetStage();
        }

        SetDifficulty();

        if (MapGenerator.Instance.CurrentStage == 5)
        {
            Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_WHO_ARE_YOU_AGAIN");
        }
        else if (MapGenerator.Instance.CurrentStage == 10)
        {
            Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_WHO_ARE_YOU");

            if (gs.Buses[gs.SelectedBus].VehicleName == "TUKTUK" &&
                gs.Scenes[gs.SelectedScene].Name == "CHINA")
            {
                Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_CHINESE_DRIVER");
            }
        }
        else if (MapGenerator.Instance.CurrentStage == 25)
        {
            Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_MULTIHORTING");
        }
        // Cleared after the hit-free check so the next stage counts from zero.
        hitPointsInStage = 0;

        if(lastCP == null)
        {
            lastCP = new checkpointStatus();
        }

        lastCP.position = tr.position;
        lastCP.isLeft = sideOnLeft;
        lastCP.difficulty = currentDifficulty;
        
        StartCoroutine(PitchSoundForCheckPoint());
    }

    private IEnumerator PitchSoundForCheckPoint()
    {
        float diffLerp = 0;
        // Ramps from the previous stage's multiplier, or 0.7 on the first stage, to the current
        // one.
        float oldDiffSpeed = currentDifficulty > 0 ? GameSettings.Instance.difficultySpeed[currentDifficulty - 1] : 0.7f;
        float nextDiffSpeed = GameSettings.Instance.difficultySpeed[currentDifficulty];
        // diffLerp grows by 2 per scaled second, so the ramp takes about 0.5 s. Drift is doubled
        // here, unlike in the slow-down coroutines.
        while (diffLerp < 1)
        {
            currDiffSpeed = Mathf.Lerp(oldDiffSpeed, nextDiffSpeed, diffLerp);
            currentSpeed.forward = originalSpeed.forward * currDiffSpeed;
            currentSpeed.drift = originalSpeed.drift * currDiffSpeed * 2;
            currentSpeed.lane = originalSpeed.lane * currDiffSpeed;
            MusicManager.Instance.SetSpeed(currDiffSpeed);
            diffLerp += Time.deltaTime * 2;
            yield return null;
        }
    }
#endregion

#region Pickups
    public void ResetPickup()
    {
        // Ends all three timed effects at once, so any new pickup replaces the one running;
        // pickupEffectTime and usePickUp are left for the caller.
        pickupTimer = 0;
        kidMagnet.SetActive(false);
        inviolable = false;
        ScoreController.Instance.doubling = false;

        IngameMenuController.Instance.timer.gameObject.SetActive(false);
    }

    private void CountDown()
    {
        // The timer uses scaled time. With a 9 s effect and 3 s elapsed the bar fill is 1 - 3/9 =
        // 0.67.
        if (pickupTimer <= pickupEffectTime)
        {
            pickupTimer += Time.deltaTime;
            IngameMenuController.Instance.timer.fillAmount = 1 - pickupTimer / pickupEffectTime;
        }
        else if (pickupTimer > pickupEffectTime && usePickUp)
        {
            ResetPickup();
            usePickUp = false;
        }
    }

#endregion

#region Pickup lisnersr

    /// <summary>
    /// Halves the collider size of the bus for 0.2s
    /// </summary>
    private IEnumerator Shorten()
    {
        Vector3 oldValue = bc.size;
        bc.size = new Vector3(oldValue.x, oldValue.y, busLength / 2f);

        yield return new WaitForSeconds(0.2f * (originalSpeed.forward / currentSpeed.forward));

        bc.size = new Vector3(oldValue.x, oldValue.y, busLength);
    }
    #endregion

    #region Collision

    private void OnCollisionEnter(Collision other)
    {

        if (isAlive)
        {
            // A tile hit may bounce instead of changing lane and costs kids unless godMode is on.
            if (other.collider.CompareTag("Tile"))
            {
                ChangeLane();
                if (!godMode)
                {
                    StartCoroutine(Damage());
                    hitPointsInStage ++;
                }
            }

            else if (other.collider.CompareTag("Vehicle"))
            {
                SoundManager.Instance.PlaySoundGroup("driver_Coll", -1);
                ChangeLane(true);
                if (!godMode)
                {
                    StartCoroutine(Damage());
                    hitPointsInStage++;
                }
            }
            else if (other.collider.CompareTag("InstaKill"))
            {
                if (!godMode)
                {
                    Kill();
                    CurvePush();
                }
            }

            else if (other.collider.CompareTag("Kid"))
            {
                int chance = Random.Range(0, 4);
                if (chance == 0 && ScoreController.Instance.KidsNumber > 2)
                {
                    SoundManager.Instance.PlaySoundGroup("singleLaugh", -1);
                }
                // Every kid touched counts toward the driver's cheer streak, whether seated,
                // hidden or refused.
                kidCount++;
                other.gameObject.GetComponent<MagnetField>().inMagnetField = false;
                // Fullness is judged by KidsNumber against the bus's spotNum, not by the spots
                // array. AreSpotsFull also refreshes freeSpots.
                if (!AreSpotsFull())
                {
                    // Requires at least two vacant spots: with 3 vacant, freeSpots is 2 and the
                    // kid is seated; with 1 vacant, freeSpots is 0 and the kid is hidden but still
                    // counted.
                    if (freeSpots > 1)
                    {
                        int rnd;
                        // Random retry until a vacant spot is hit; the check above guarantees one
                        // exists.
                        do
                        {
                            rnd = Random.Range(0, spots.Length);
                        } while (!spots[rnd].isVacant); // random free spot    
                        
                        other.gameObject.GetComponent<Kid>().PickUp(spots[rnd].pos);
                        spots[rnd].isVacant = false;
                        spots[rnd].thisKid = other.gameObject.GetComponent<Kid>();
                    }
                    else
                    {
                        other.gameObject.SetActive(false);
                    }

                    ScoreController.Instance.AddKid(true);

                    if (GameSettings.Instance.ingameTutorial && GameSettings.Instance.tutorialState == TutorialStates.KidCollect)
                    {
                        Toogles[tutorialPickupKids].isOn = true;
                        tutorialPickupKids++;
                        // Five kids finish this step and move the tutorial to the puzzle panel.
                        if (tutorialPickupKids >= 5)
                        {
                            GameSettings.Instance.tutorialState = TutorialStates.Puzzle;
                            Transform InfoDisplay = IngameMenuController.Instance.TutorialParts[6].transform;
                            countLaneChanges = 0;
                            Toogles.Clear();
                            for (int i = 0; i < InfoDisplay.childCount; i++)
                            {
                                if (InfoDisplay.GetChild(i).CompareTag("CheckBox"))
                                {
                                    Toogles.Add(InfoDisplay.GetChild(i).GetComponent<Toggle>());
                                }
                            }
                            StopCoroutine(newStaitWaiting());
                            StartCoroutine(newStaitWaiting());
                        }
                    }
                        // Only the bus's viewport height is used; the popup's x is fixed at -2 or
                        // 2 by the current side.
                        Vector3 viewPortPos = Camera.main.WorldToViewportPoint(transform.position);

                    // Without braces this condition covers only the if/else below, so no kid-head
                    // popup appears during the tutorial's kid step. A full bus adds the kid as not
                    // seated.
                    if (GameSettings.Instance.tutorialState != TutorialStates.KidCollect)
                    if (!IngameMenuController.Instance.KidsHead[0].activeSelf)
                    {
                        // Two heads let a second popup show while the first is still active.
                        IngameMenuController.Instance.KidsHead[0].SetActive(true);
                        IngameMenuController.Instance.KidsHead[0].transform.position = new Vector3(sideOnLeft ? -2 : 2, viewPortPos.y, 0);
                    }
                    else
                    {
                        IngameMenuController.Instance.KidsHead[1].SetActive(true);
                        IngameMenuController.Instance.KidsHead[1].transform.position = new Vector3(sideOnLeft ? -2 : 2, viewPortPos.y, 0);
                    }
                }
                else
                {
                    // A full bus refuses the kid: it is hidden and reported as not added.
                    other.gameObject.SetActive(false);
                    ScoreController.Instance.AddKid(false);
                }
            }
        }
    }

    private IEnumerator Damage()
    {
        CurvePush();
        bool kill = false;
        // With the Shield or the debug flag, no kids are dropped, but the hit still grants the 1.5
        // s godMode window below. Otherwise the loop drops up to damagePoints kids: with
        // damagePoints 2 and one kid, the second pass finds the bus empty and kills it.
        if (!inviolable && !GameSettings.Instance.debugGoodmode)
        {
            int i = 0;
            while (i < damagePoints)
            {
                if (AreSpotsEmpty())
                {
                    DropAKid(true);
                    Kill();
                    kill = true;
                    break;
                }
                else
                {
                    DropAKid();
                }
                ++i;
            }
        }

        if (!kill)
        {
            SoundManager.Instance.PlaySoundGroup("ooh",-1);
            SoundManager.Instance.PlaySoundGroup("destroyed", -1);
            // Layer 11 and godMode last 1.5 scaled seconds, then both revert.
            godMode = true;
            gameObject.layer = 11;
            yield return new WaitForSeconds(1.5f);
            godMode = false;
            gameObject.layer = 0;
        }
    }

    private void CurvePush()
    {     
        Animator currAnimator = Game.Instance.CurveBend.GetComponent<Animator>();
        currAnimator.SetTrigger("coll");

    }

    public void Kill()
    {
        UserAnalytics.GamesPlayedCounter(false, false);

        // Cleared first so steering, velocity and collisions stop before the random launch impulse
        // and spin.
        isAlive = false;
        if (engine != null)
            engine.Stop();
        rb.AddForce(Vector3.up * Random.Range(10f, 100f), ForceMode.Impulse);

        rb.AddTorque(new Vector3(Random.Range(-1000, 1000), Random.Range(-1000, 1000), Random.Range(-1000, 1000)), ForceMode.Impulse);

        foreach (Transform t in trailRenderers)
        {
            // Trails are unparented so they stay in the world instead of tumbling with the bus.
            t.parent = null;
        }

        // Kids are freed before the score reset, so FreeKids still sees this run's kid count.
        FreeKids();

        ScoreController.Instance.Reset(false);

        // Continue is offered only once per run and only when a rewarded video is available or in
        // the Windows editor; otherwise the results menu opens.
        if(!GameSettings.Instance.UsedContinue)
        {
            if (Supersonic.Agent.isRewardedVideoAvailable() || Application.platform == RuntimePlatform.WindowsEditor)
            {
                MenuController.Instance.Show(IngameMenuController.Instance.ContinueMenu);
            }
            else
            {
                MenuController.Instance.Show(IngameMenuController.Instance.GetResults());
            }
        }
        else
        {
            MenuController.Instance.Show(IngameMenuController.Instance.GetResults());
        }

            busEngine.Stop();
        Animator currAnimator = Game.Instance.CurveBend.GetComponent<Animator>();
        currAnimator.SetBool("dead", true);
    }

    private bool AreSpotsFull()
    {
        int vacantCount = 0;
        for (int i = 0; i < spots.Length; i++)
        {
            if (spots[i].isVacant)
                vacantCount++;
        }
        // Side effect relied on by OnCollisionEnter: vacant count minus one.
        freeSpots = vacantCount - 1;

        if (ScoreController.Instance.KidsNumber >= GameSettings.Instance.ActualBus.spotNum) //spot size
        {
            return true;
        }
        return false;
    }

    private bool AreSpotsEmpty()
    {
        // Any count of zero or below counts as empty.
        if (ScoreController.Instance.KidsNumber > 0)
        {
            return false;
        }
        return true;
    }

    private void DropAKid(bool all = false)
    {
        int i = 0;
        bool found = false;

        // The score drops first; then the first occupied spot in index order is freed. With no
        // seated kid, only the score changes.
        ScoreController.Instance.DropKid();

        while (i < spots.Length && !found)
        {
            Spot spot = spots[i];
            if (!spot.isVacant)
            {
                found = true;
                spot.thisKid.FreeKid();
                spot.isVacant = true;
            }
            ++i;
        }
    }
    #endregion

    #region Movement

    public IEnumerator CollisionSlow(float lerpSpeed)
    {
        // Recovers from a 0.2 multiplier to the current difficulty, stepping after each fixed
        // update; the recovery lasts about 1/lerpSpeed seconds.
        float diffLerp = 0;
        float oldDiffSpeed = 0.20f;
        float nextDiffSpeed = GameSettings.Instance.difficultySpeed[currentDifficulty];
        while (diffLerp < 1)
        {
            currDiffSpeed = Mathf.Lerp(oldDiffSpeed, nextDiffSpeed, diffLerp);
            currentSpeed.forward = originalSpeed.forward * currDiffSpeed;
            currentSpeed.drift = originalSpeed.drift * currDiffSpeed;
            currentSpeed.lane = originalSpeed.lane * currDiffSpeed;

            yield return new WaitForFixedUpdate();
            diffLerp += Time.deltaTime * lerpSpeed;
        }
    }

    public IEnumerator Slow(float lerpSpeed)
    {
        float diffLerp = 0;
        float oldDiffSpeed = 0.25f;
        float nextDiffSpeed = GameSettings.Instance.difficultySpeed[currentDifficulty];
        // V-shaped curve at fixed rates: the multiplier falls to 0.25 as diffLerp rises 0 to 0.25
        // (1 s at 0.25/s), then holds until 0.5. It climbs back by 0.75 (about 1.7 s at 0.15/s)
        // and holds until 1, about 5.3 s in all.
        while (diffLerp < 1)
        {
            if(diffLerp <= 0.5f)
            {
                currDiffSpeed = Mathf.Lerp(nextDiffSpeed, oldDiffSpeed, diffLerp * 4);
            }
            else
            {
                currDiffSpeed = Mathf.Lerp(oldDiffSpeed, nextDiffSpeed, 4 * (diffLerp - 0.5f));
            }

            currentSpeed.forward = originalSpeed.forward * currDiffSpeed;
            currentSpeed.drift = originalSpeed.drift * currDiffSpeed;
            currentSpeed.lane = originalSpeed.lane * currDiffSpeed;

            yield return new WaitForFixedUpdate();
            MusicManager.Instance.SetSpeed(currDiffSpeed);

            if (diffLerp >= 0.5f)
            {
                diffLerp += Time.deltaTime * 0.15f;
            }
            else
            {
                diffLerp += Time.deltaTime * 0.25f;
            }
        }
    }
#endregion

    public void FreeKids()
    {
        // Frees every seated kid; spot order does not matter here.
        for (int i = 0; i < spots.Length; i++)
        {
            Spot spot = spots[i];
            if (!spot.isVacant)
            {
                spot.thisKid.FreeKid();
                spot.isVacant = true;
            }
        }
        // School disables the collider, so the ooh sound plays on a crash and the school sound
        // plays on arrival with more than two kids.
        if(bc.enabled)
        {
            SoundManager.Instance.PlaySoundGroup("ooh", -1);
        }
        else if (ScoreController.Instance.KidsNumber > 2)
        {
            SoundManager.Instance.PlaySoundGroup("school", -1);
        }
    }

#region Pickups

    private void Magnet()
    {
        // Each effect setter ends any running effect first, then enables its own and shows the
        // timer; the caller sets pickupEffectTime and usePickUp.
        ResetPickup();
        pickupTimer = 0;
        kidMagnet.SetActive(true);

        IngameMenuController.Instance.timer.gameObject.SetActive(true);
    }

    private void Doublig()
    {
        ResetPickup();
        pickupTimer = 0;
        ScoreController.Instance.doubling = true;

        IngameMenuController.Instance.timer.gameObject.SetActive(true);
    }

    private void Shield()
    {
        ResetPickup();
        pickupTimer = 0;
        inviolable = true;

        IngameMenuController.Instance.timer.gameObject.SetActive(true);

    }
#endregion

    #region Trigger

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Pickup"))
        {
            Pickups pickUp = other.GetComponent<Pickups>();
            if (pickUp.guiIcon != null)
            {
                IngameMenuController.Instance.timerIcon.sprite = pickUp.guiIcon;
            }
            switch (pickUp.pickUpType)
            {
                case puType.Coin:
                    {
                        SoundManager.Instance.PlaySoundGroup("PickupCoin",-1);
                        ScoreController.Instance.AddCoin(true);
                        // Coins feed only the cheer streak and do not count toward
                        // PickupedPickups.
                        pickupCount++;
                    }
                    break;
                case puType.Magnet:
                    {
                        Magnet();
                        // Duration grows by a ninth of the base per level above 1: a base of 9 at
                        // Level 4 gives 9 + 1 × 3 = 12 s.
                        pickupEffectTime = pickUp.effectTime + (pickUp.effectTime / 9) * (GameSettings.Instance.Level - 1);
                        usePickUp = true;
                        SoundManager.Instance.PlaySoundGroup("Pickup", -1);
                        GameSettings.Instance.PickupedPickups += 1;
                    }
                    break;
                case puType.StopTime:
                    {
                        // StopTime sets no flag; it ends other effects and runs the Slow curve,
                        // while the timer bar tracks its duration.
                        ResetPickup();
                        pickupTimer = 0;
                        
                        SoundManager.Instance.PlaySoundGroup("Pickup", -1);
                        
                        IngameMenuController.Instance.timer.gameObject.SetActive(true);

                        StartCoroutine(Slow(0.2f));
                        pickupEffectTime = pickUp.effectTime + (pickUp.effectTime / 9) * (GameSettings.Instance.Level - 1);
                        usePickUp = true;
                        GameSettings.Instance.PickupedPickups += 1;
                    }
                    break;
                case puType.Doubling:
                    {
                        Doublig();
                        pickupEffectTime = pickUp.effectTime + (pickUp.effectTime / 9) * (GameSettings.Instance.Level - 1);
                        usePickUp = true;
                        SoundManager.Instance.PlaySoundGroup("Pickup", -1);
                        GameSettings.Instance.PickupedPickups += 1;
                    }
                    break;
                case puType.Shield:
                    {
                        Shield();
                        pickupEffectTime = pickUp.effectTime + (pickUp.effectTime / 9) * (GameSettings.Instance.Level - 1);
                        usePickUp = true;
                        SoundManager.Instance.PlaySoundGroup("Pickup", -1);
                        GameSettings.Instance.PickupedPickups += 1;
                    }
                    break;
                case puType.Word:
                    {
                        SoundManager.Instance.PlaySoundGroup("Pickup", -1);
                        GameSettings.Instance.CollectChar(pickUp.GetComponentInChildren<WordGame>().Character);
                        SoundManager.Instance.PlaySoundGroup("driver_EmoGood", -1);
                    }
                    break;
                case puType.Puzzle:
                    {
                        if (GameSettings.Instance.ingameTutorial)
                        {
                            // In the tutorial, the puzzle piece ticks the next box and ends the
                            // in-game tutorial.
                            Toogles[countLaneChanges].isOn = true;
                            GameSettings.Instance.tutorialState = TutorialStates.IngameEnd;
                            StopCoroutine(newStaitWaiting());
                            StartCoroutine(newStaitWaiting());
                        }
                        GameSettings.Instance.AddPuzzlePieceToRandomScene();
                        SoundManager.Instance.PlaySoundGroup("Pickup", -1);
                        SoundManager.Instance.PlaySoundGroup("driver_EmoGood", -1);
                    }
                    break;
            }
            // Checked with equality, so each achievement fires on the pickup that brings the count
            // to exactly 5, 50 or 500.
            if (GameSettings.Instance.PickupedPickups == 5)
            {
                Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_LUCKY_YOU");
            }
            else if (GameSettings.Instance.PickupedPickups == 50)
            {
                Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_BONUS_COLLECTOR");
            }
            else if (GameSettings.Instance.PickupedPickups == 500)
            {
                Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_BONUS_HUNTER");
            }
            // The pickup is hidden after use rather than destroyed.
            other.gameObject.SetActive(false);
        }

        if (other.CompareTag("Drift"))
        {
            driftCount++;
        }
    }
#endregion

    #region Tunning

    public AudioClip OwnMusic
    {
        get { return ownMusic; }
    }

#endregion

    public void SetBusFree()
    {
        // Reverses School: detaches from the parking point and turns physics, collider and
        // steering back on.
        tr.parent = null;
        isAlive = true;
        rb.isKinematic = false;
        bc.enabled = true;

        if (IndicatorParent != null)
        {
            IndicatorParent.SetActive(false);
            IngameMenuController.Instance.KidsWarning.SetActive(false);
            IngameMenuController.Instance.KidsOK.SetActive(false);
        }
    }

    #region Tutorial function

    public void KidTutorial()
    {
        // Enters kid collection, shows the kid counter and loads that panel's checkboxes for
        // OnCollisionEnter to tick.
        GameSettings.Instance.tutorialState = TutorialStates.KidCollect;
        IngameMenuController.Instance.GuiKidsCounter.SetActive(true);
        Transform InfoDisplay = IngameMenuController.Instance.TutorialParts[3].transform;
        countLaneChanges = 0;
        Toogles.Clear();
        for (int i = 0; i < InfoDisplay.childCount; i++)
        {
            if (InfoDisplay.GetChild(i).CompareTag("CheckBox"))
            {
                Toogles.Add(InfoDisplay.GetChild(i).GetComponent<Toggle>());
            }
        }
    }

    public void CoinTutorial()
    {
        GameSettings.Instance.tutorialState = TutorialStates.CollectCoin;
        IngameMenuController.Instance.GuiCoins.SetActive(true);
        // Swaps the handler so the driver panel's next hide starts the puzzle step instead of this
        // one again.
        Driver.Instance.OnHide -= CoinTutorial;
        Driver.Instance.OnHide += PuzzleTutorial;
        GameSettings.Instance.newState = true;
    }

    public void PuzzleTutorial()
    {
        GameSettings.Instance.tutorialState = TutorialStates.Puzzle;
        Transform InfoDisplay = IngameMenuController.Instance.TutorialParts[6].transform;
        countLaneChanges = 0;
        Toogles.Clear();
        for (int i = 0; i < InfoDisplay.childCount; i++)
        {
            if (InfoDisplay.GetChild(i).CompareTag("CheckBox"))
            {
                Toogles.Add(InfoDisplay.GetChild(i).GetComponent<Toggle>());
            }
        }
        // Unsubscribes itself so a later hide does not reload the puzzle panel.
        Driver.Instance.OnHide -= PuzzleTutorial;
        StopCoroutine(newStaitWaiting());
        StartCoroutine(newStaitWaiting());
    }

    public void School(Transform t)
    {
        Animator currAnimator = Game.Instance.CurveBend.GetComponent<Animator>();
        currAnimator.SetTrigger("dance");

        // Parks the bus on t: kinematic with its collider off so physics cannot move it, and not
        // alive so Update stops steering.
        isAlive = false;
        rb.isKinematic = true;
        bc.enabled = false;
        tr.parent = t;
        tr.position = t.position;
        tr.rotation = t.rotation;

        if (GameSettings.Instance.ingameTutorial == false && IngameMenuController.Instance.GuiFame.activeSelf == false)
        {
            IngameMenuController.Instance.GuiFame.SetActive(true);
        }
    }
    #endregion

    #region THE PICUP COUNTER
    private int kidCount = 0;
    private int pickupCount = 0;
    private int driftCount = 0;

    /// <summary>
    /// Initial streak targets for kids, pickups and drifts; after each cheer they are redrawn from
    /// 5 to 7, 5 to 7 and 3 to 5.
    /// </summary>
    private int kC = 3;
    private int pC = 2;
    private int dC = 2;

    private float kT = 0;
    private float pT = 0;
    private float dT = 0;

    /// <summary>
    /// Three independent streaks: the timer starts once a count is nonzero. Reaching the target
    /// within the window (4 s kids, 10 s pickups, 5 s drifts) plays a cheer and sets a new target;
    /// expiring short of it clears the count and the timer.
    /// </summary>
    private void PicupCount()
    {
        if (kidCount > 0)
        {
            kT += Time.deltaTime;
            if (kT < 4&& kidCount >= kC)
            {
                SoundManager.Instance.PlaySoundGroup("driver_EmoGood", -1);
                kC = Random.Range(5, 8);
                kidCount = 0;
                kT = 0;
            }
            else if (kT >= 4 && kidCount < kC)
            {
                kidCount = 0;
                kT = 0;
            }
        }

        if (pickupCount > 0)
        {
            pT += Time.deltaTime;
            if (pT < 10 && pickupCount >= pC)
            {
                SoundManager.Instance.PlaySoundGroup("driver_EmoGood", -1);
                pC = Random.Range(5, 8);
                pickupCount = 0;
                pT = 0;
            }
            else if (pT >= 10 && pickupCount < pC)
            {
                pickupCount = 0;
                pT = 0;
            }
        }

        if (driftCount > 0)
        {
            dT += Time.deltaTime;
            if (dT < 5 && driftCount >= dC)
            {
                SoundManager.Instance.PlaySoundGroup("driver_EmoGood", -1);
                dC = Random.Range(3, 6);
                driftCount = 0;
                dT = 0;
            }
            else if (dT >= 5 && driftCount < dC)
            {
                driftCount = 0;
                dT = 0;
            }
        }
    }
    #endregion
}
