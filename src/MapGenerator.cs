/*
 * Builds an endless road from pooled tile slots that are recycled ahead of the bus as it drives.
 * Awake parses stage sets from the XML asset and creates maxVisibleTiles slots, each holding one
 * instance of every tile prefab; Start spawns the bus and lays out the first tiles and borders.
 * GetTiles assembles each stage from a starter set, difficulty-chosen sets and a closing school
 * set, and CountSlots derives that stage's coin, kid and pickup budgets. Update moves any slot
 * left more than 30 units behind the bus to the next map position and uses per-tile countdowns to
 * drop coins, kids and pickups.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class MapGenerator : MonoBehaviour 
{	
	/// <summary>
	/// Set by the first Awake to run; a later generator destroys its own GameObject while this one
	/// is still set.
	/// </summary>
	public static MapGenerator Instance{ get{ return _instance;} }
		
	private static MapGenerator _instance;	
	public AnimationCurve difficultyCurve;
	
	[Header("Generation Features")]
	[Range(1, 20)]
	public int maxVisibleTiles = 10; 
	public int minStageTiles = 2; 
	public int maxStageTiles = 10; 
	public int tileLength = 10; 
	public int borderLength = 140;
		
	[Header("Difficulty properties")]
	public int stageCountForMaxDifficulty = 10; 		
	
    [Header("Prefabs")]
    public GameObject[] freeTile;
	public GameObject[] leftTiles;
	public GameObject[] rightTiles;
	public GameObject[] middleTiles;
	public GameObject[] barriers;
	public GameObject[] junction;	
	public GameObject[] kids;
	public GameObject[] borders;
    public GameObject school;
	public GameObject frontTraffic;
	
	public Pickups[] pickups;
	
	[Header("Map datas")]
	public TextAsset MapDatas;
	
	
	public Vector4 curve;
	
	/// <summary>
	/// Stage sets keyed by difficulty or role; each inner list is one set, an ordered run of tiles
	/// laid one per slot. Only types whose XML element is non-empty get a key, and later lookups
	/// such as Starter, School and Tutorial need theirs.
	/// </summary>
	private Dictionary<MapType, List<List<MapTile>>> mapPartTiles;
			
	/// <summary>
	/// The set being laid out, the next tile index in it and its length; null means the next
	/// SetVisibleTile pulls a fresh set from GetTiles.
	/// </summary>
	private List<MapTile> currentTiles;
	private int currentTileIndex;
	private int currentTilesCount;
	/// <summary>
	/// Tiles left until the next coin; reloaded from maxTileCountBeetwenCoins when it reaches zero
	/// and not reset between stages.
	/// </summary>
	private int tileCounter;
	private int tileCounterPickup;
	/// <summary>
	/// Next map position in tile units; a slot placed there sits at z = mapGenPos * tileLength.
	/// </summary>
	private int mapGenPos;
	
	
	private int currentStage;
	
	/// <summary>
	/// Index into StageTiles of the last returned set, and the index of the stage's final set; once
	/// the index reaches the count GetTiles starts a new stage.
	/// </summary>
	private int currentPartIndex;
	private int currentPartCount;
	private int currentStageTilesCount;
	
	private float currentDifficulty;
	private List<TileActivator> activators;
	
	/// <summary>
	/// Next border position in units of borderLength, advanced each time a border group is placed.
	/// </summary>
	private int borderGenPos;
	private int borderCount;
	private List<Transform> borderTiles = new List<Transform>();
	private List<List<MapTile>> StageTiles= new List<List<MapTile>>();
	private Transform targetVehicle;	
	private float currtime;	
	/// <summary>
	/// Per-stage budgets from CountSlots: total item slots, slots left after coins, and the coin,
	/// pickup and kid quotas.
	/// </summary>
	private int maxStageSlots;
	private int freeStageSlots;
	private int stageCoinsCount;
	private int stagePickupCount;	
	private float stageKidsCount;	
	private int nextKidSpawn;		
	private int dripedKids;			
	private int dropedCoins;		
	private int dropedPickup;
	/// <summary>
	/// Tile spacing between drops, derived per stage from the quotas and the stage's tile count.
	/// </summary>
	private int maxTileCountBeetwenCoins;
	private int maxTileCountBettwenKids;
	private int maxTileCountBeetwenPickup;
	/// <summary>
	/// Pickups of each kind dropped this stage, compared with the caps set in GetTiles; Update adds
	/// a kind only while count + 1 is below its cap, so a cap of 4 allows 3.
	/// </summary>
	private int magnetCountOnStage;
	private int doublerCountOnStage;
	private int timeCountOnStage;
	private int shieldCountOnStage;
	private int maxMagnetCountOnStage;
	private int maxDoublerCountOnStage;
	private int maxTimeCountOnStage;
    private int maxShieldCountOnStage;
	/// <summary>
	/// Whether each pickup kind won its spawn roll for the current stage; cleared in GenerateStage
	/// before the rolls.
	/// </summary>
	private bool magnet;
	private bool time;
	private bool doubler;
	private bool shield;
	private bool spawnWord;
	private bool spawnPuzzle;
    
    /// <summary>
    /// Cleared after a puzzle drops, or on a continued run with a random scene; while false no
    /// further puzzle is scheduled and its chance stops growing.
    /// </summary>
    private bool dropPuzzle = true;

	private int spawnWordTileCounter;
	private int spawnPuzzleTileCounter;
		
	private int wordSpawnPercent;
	private int puzzleSpawnPercent;

    [SerializeField]
    private int minCoin;
    [SerializeField]
    private int maxCoin;

    [SerializeField]
    private int minPickup;
    [SerializeField]
    private int maxPickup;

    /// <summary>
    /// Set in Awake when any scene is still locked; GetTiles schedules a puzzle only while this is
    /// true.
    /// </summary>
    private bool needMapUnlocking;
    private bool needBusUnlocking;

    /// <summary>
    /// Slot whose z is nearest the bus, refreshed every Update.
    /// </summary>
    public TileActivator actualTileType;

    public int CurrentStage
    {
        get
        {
            return currentStage;
        }

        set
        {
            currentStage = value;
        }
    }

    /// <summary>
    /// Compares the text with each enum name from Free up to, but excluding, Unknown; any other
    /// text, including different casing, yields Unknown.
    /// </summary>
    MapTileType GetTileTypeByString(string name)
	{
		for(MapTileType t = MapTileType.Free; t < MapTileType.Unknown; t++)
		{
			if(name == t.ToString())
			{
				return t;
			}
		}
		
		return MapTileType.Unknown;
	}
	
	MapType GetTypeByString(string name)
	{
		for(MapType t = MapType.Easy; t < MapType.Unknown; t++)
		{
			if(name == t.ToString())
			{
				return t;
			}
		}
		
		return MapType.Unknown;
	}
	
	/// <summary>
	/// Expects a root element with one child per MapType before Unknown; an empty child gets no
	/// dictionary entry. Each child's first Sets element and every sibling after it are read as one
	/// set each, and each set's first Tile element and its siblings as that set's tiles.
	/// </summary>
	void InitMapPartsFromXml()
	{
		mapPartTiles = new Dictionary<MapType, List<List<MapTile>>>();
		
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(MapDatas.text);
		
		XmlElement allParts = xmlDoc.DocumentElement;
		
		for(MapType type = MapType.Easy; type <= MapType.Unknown - 1; type++)
		{
			XmlElement part = allParts[type.ToString()];
			
			// part is dereferenced directly, so the XML must contain an element for every such
			// type.
			if(!part.IsEmpty)
			{
				List<List<MapTile>> partList = new List<List<MapTile>>();
				
				for(XmlElement versionElement = part["Sets"]; versionElement != null; versionElement = (XmlElement)versionElement.NextSibling)
				{
					List<MapTile> versionList = new List<MapTile>();
					
					for(XmlElement tile = versionElement["Tile"]; tile != null; tile = (XmlElement)tile.NextSibling)
					{
						MapTile mtile = new MapTile();
						mtile.type = GetTileTypeByString(tile.GetAttribute("type"));
						
						// Tiles with an unrecognised type are dropped; kept tiles need an integer
						// kids attribute or int.Parse throws.
						if(mtile.type != MapTileType.Unknown)
						{
							mtile.kids = int.Parse(tile.GetAttribute("kids"));
							versionList.Add(mtile);
						}
					}
					
					partList.Add(versionList);
				}
				
				mapPartTiles.Add(type, partList);
			}
		}
	}
	
	/// <summary>
	/// Creates enough border groups to cover the visible road plus spares. Each group holds a left
	/// and a mirrored right copy of every border prefab, so children 2j and 2j+1 both come from
	/// prefab j.
	/// </summary>
	void GenerateBorderTiles()
	{
		GameObject container = new GameObject("BorderTiles");
		container.transform.parent = transform;
				
		Quaternion rot = Quaternion.Euler(270.0f, 180.0f, 0);
		
		// With 10 tiles of length 10 and borderLength 140: 100 / 140 = 0 with remainder 100, so 0
		// + 3 = 3 groups; an exact fit adds 2 instead.
		borderCount = (maxVisibleTiles * tileLength) / borderLength;
		borderCount += ((maxVisibleTiles * tileLength) % borderLength != 0) ? 3 : 2;
		
		for(int i = 0; i < borderCount; i++)
		{
			GameObject GO = new GameObject("Border" + i);
			GO.transform.parent = container.transform;
			
			for(int j = 0; j < borders.Length; j++)
			{
				GameObject borderL = Instantiate(borders[j], Vector3.zero, Quaternion.identity);
				borderL.transform.parent = GO.transform;
				
				GameObject borderR = Instantiate(borders[j], Vector3.zero, Quaternion.identity);
				// Negating the x scale mirrors this copy for the opposite roadside.
				borderR.transform.localScale = new Vector3(-borderR.transform.localScale.x, borderR.transform.localScale.y, borderR.transform.localScale.z);
				borderR.transform.parent = GO.transform;
			}
			
			borderTiles.Add(GO.transform);
		}
	}
	
	/// <summary>
	/// Moves a border group to z = position * borderLength - tileLength, so position 2 gives 270,
	/// then shows one randomly chosen prefab pair and hides the rest.
	/// </summary>
	void SetVisibleBorder(Transform border, int position)
	{
		border.position = new Vector3(0, 0, position * borderLength - tileLength);
		
		int childCount = border.childCount;
		
		// Shifting left by one doubles the prefab index, giving the child index of that prefab's
		// left copy.
		int chosenIndex = Random.Range(0, borders.Length) << 1;
				
		for(int i = 0; i < childCount; i+=2)
		{
			if(chosenIndex == i)	
			{
				border.GetChild(i).gameObject.SetActive(true);
				border.GetChild(i + 1).gameObject.SetActive(true);
			}
			else
			{
				border.GetChild(i).gameObject.SetActive(false);
				border.GetChild(i + 1).gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Adds a child box collider on the colliders layer, 100 wide, whose local y runs from 0 to
	/// tileLength and whose z runs from -1 to 0.
	/// </summary>
	void Addground(GameObject go) {
		
		GameObject GO = new GameObject("Ground");
		GO.layer = LayerMask.NameToLayer("colliders");
		GO.transform.parent = go.transform;
		GO.transform.localPosition = Vector3.zero;
		GO.transform.localRotation = Quaternion.identity;
		
		BoxCollider coll = GO.AddComponent<BoxCollider>();
		coll.size = new Vector3(100, tileLength, 1);
		coll.center = new Vector3(0, tileLength / 2, -0.5f);
		
	}
	
	/// <summary>
	/// Builds the slot pool: each slot gets a TileActivator registered with an instance of every
	/// prefab under its TileType, all with the same rotation, so later placement goes through the
	/// activator instead of instantiating.
	/// </summary>
	void GenerateVisibleTiles()
	{
        GameObject container = new GameObject("MapTiles");
        activators = new List<TileActivator>();
        container.transform.parent = transform;     
		
		Quaternion rot = Quaternion.Euler(270.0f, 180.0f, 0);
		
		for(int i = 0; i < maxVisibleTiles; i++)
		{
			GameObject GO = new GameObject("Tile" + i);
			TileActivator activator = GO.AddComponent<TileActivator>();
			activators.Add(activator);
			GO.transform.parent = container.transform;
			
			for(int j = 0; j < freeTile.Length; j++)
			{
				GameObject go = Instantiate(freeTile[j], Vector3.zero, rot);
				Addground (go);
				
				activator.AddTile(go, TileType.Free);
			}
			
			for(int j = 0; j < leftTiles.Length; j++)
			{
				GameObject go = Instantiate(leftTiles[j], Vector3.zero, rot);
				Addground (go);
				
				activator.AddTile(go, TileType.Left);
			}
			
			for(int j = 0; j < rightTiles.Length; j++)
			{
				GameObject go = Instantiate(rightTiles[j], Vector3.zero, rot);
				Addground (go);
				activator.AddTile(go, TileType.Right);
			}
			
			for(int j = 0; j < middleTiles.Length; j++)
			{
				GameObject go = Instantiate(middleTiles[j], Vector3.zero, rot);
				Addground (go);	
				activator.AddTile(go, TileType.Middle);
			}
			
			for(int j = 0; j < barriers.Length; j++)
			{
				GameObject go = Instantiate(barriers[j], Vector3.zero, rot);
				Addground (go);				
				// Barrier prefabs alternate by index: even ones register as left barriers, odd
				// ones as right.
				activator.AddTile(go, (j % 2 == 0) ? TileType.BarrierLeft : TileType.BarrierRight);
			}
			
			for(int j = 0; j < junction.Length; j++)
			{
				GameObject go = Instantiate(junction[j], Vector3.zero, rot);                
                Addground(go);
                activator.AddTile(go, TileType.Junction);
			}
			
			GameObject goSchool = Instantiate(school, Vector3.zero, rot);
            Addground(goSchool);
            activator.AddTile(goSchool, TileType.SchoolZone);
			
			GameObject goFront = Instantiate(frontTraffic, Vector3.zero, rot);
            Addground(goFront);
            activator.AddTile(goFront, TileType.FrontTraffic);
		}
	}
	
	/// <summary>
	/// Item slots are the children of a child named items; a prefab without one counts zero.
	/// </summary>
	int ItemSlots(GameObject go)
	{
		Transform items  = go.transform.FindChild("items");
        
		if(items !=null){
			return items.childCount;
		}
		
		return 0;
	}
	
	int KidSlots(GameObject go)
	{
		Transform kidPositions  = go.transform.FindChild("kidPositions");
		
		if(kidPositions != null){
			return kidPositions.childCount;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Sums item slots over every tile of the stage, using the same variant choice ActivateTile
	/// makes for sided tiles, then sets the stage quotas from currentDifficulty, which GetTiles
	/// sets beforehand.
	/// </summary>
	void CountSlots(List<List<MapTile>> stage)
	{
		int result = 0;
		currentStageTilesCount = 0;
		
		for(int i = 0; i < stage.Count; i++)
		{
			for(int j = 0; j < stage[i].Count; j++)
			{
				currentStageTilesCount++;
				
				int index;
				
				MapTileType type = stage[i][j].type;
				
				// Position in a run of equal types picks the variant: first 0, inner 1, last 2.
				// Left, Left, Left gives 0, 1, 2; an inner tile whose previous neighbour differs
				// gets 0, and the set's last tile gets 2 unless it is also the first.
				if(j > 0 && j < stage[i].Count - 1)
				{
					if(stage[i][j-1].type != type)
					{
						index = 0;
					}
					else
					{
						if(type != (stage[i][j+1].type))
						{	
							index = 2;
						}
						else
						{
							index = 1;	
						}
					}
				}
				else if(j == 0)
				{
					index = 0;
				}
				else
				{
					index = 2;
				}
				Vector3 pos = new Vector3(0, 0, mapGenPos * tileLength);
				switch(type)
				{
					case MapTileType.Free:
					case MapTileType.FreeFlipped:
					// Free and junction tiles are counted with their first prefab, while
					// ActivateTile picks a random one.
					result += ItemSlots(freeTile[0]);
					break;
					
					case MapTileType.LeftOnly:
					result += ItemSlots(leftTiles[index]);
					break;
					
					case MapTileType.RightOnly:
					result += ItemSlots(rightTiles[index]);
					break;
					
					case MapTileType.Middle:
					case MapTileType.MiddleFlipped:
					result += ItemSlots(middleTiles[index]);
					break;
					
					case MapTileType.LeftBarrier:
					result += ItemSlots(barriers[0]);
					break;
					
					case MapTileType.RightBarrier:
					result += ItemSlots(barriers[1]);
					break;
					
					case MapTileType.Junction:
					result += ItemSlots(junction[0]);
					break;
					
                    case MapTileType.SchoolZone:
					result += ItemSlots(school);
					break;
					
					case MapTileType.FrontTraffic:
					result += ItemSlots(frontTraffic);
					break;
					
				}
			}
		}
		
		maxStageSlots = result;
		// Linear interpolation by difficulty, truncated, then tripled: minCoin 2, maxCoin 6 and
		// difficulty 0.5 give 2 + 2 = 4, so 12 coins.
		stageCoinsCount = minCoin + (int)((maxCoin - minCoin) * currentDifficulty) ;
		
		stageCoinsCount *= 3;
		freeStageSlots = result - stageCoinsCount;
		
        GameSettings data = GameSettings.Instance;
        int kidsPerLevelMin = 0;
        float kidsPerLevelMax = data.Buses[data.SelectedBus].spotNum * 1.5f;
        // Starts at 1.5 bus seats, raised by a tenth of that per level below 10, then scaled by 1
        // + difficulty: 10 seats, level 4 and difficulty 0 give 15 + 1.5 * 6 = 24.
        stageKidsCount = (kidsPerLevelMax + (kidsPerLevelMax / 10) * (10 - data.Level)) * (currentDifficulty+1);
        // A quota below the seat count, possible at high levels, is replaced by half the seats.
        if(stageKidsCount < data.Buses[data.SelectedBus].spotNum)
        {
            stageKidsCount = data.Buses[data.SelectedBus].spotNum/2;
        }

        if(GameSettings.Instance.UsedContinue)
        {
            stageKidsCount += 5;
        }
        Logger.Log(stageKidsCount);
        if (maxPickup != 0)
        {
            stagePickupCount = minPickup + (int)((maxPickup - minPickup) * currentDifficulty);
        }
        else
        {
            // Without a configured pickup maximum the quota runs from 5% to 15% of the non-coin
            // slots: 100 free slots at difficulty 0.5 give 5 + 5 = 10.
            stagePickupCount = (int)(freeStageSlots * 0.05f) + (int)(((freeStageSlots * 0.15f) - (freeStageSlots * 0.05f)) * currentDifficulty);
        }
        // Integer division: 30 tiles and 12 coins give a coin every 2 tiles; the coin quota must
        // be non-zero here.
        maxTileCountBeetwenCoins = currentStageTilesCount/stageCoinsCount;
		maxTileCountBettwenKids = (int)((currentStageTilesCount-2) / stageKidsCount);
		// Kid spacing leaves out two tiles and is jittered by up to 20% either way.
		maxTileCountBettwenKids = (int)(maxTileCountBettwenKids * Random.Range(0.8f, 1.2f));
	}
	
	/// <summary>
	/// Pulls a new set only when the previous one is exhausted, so consecutive sets are laid end to
	/// end across slots.
	/// </summary>
	void SetVisibleTile(TileActivator activator, int mapGenPos)
	{
		if(currentTiles == null)
		{
			currentTiles = GetTiles();
			currentTilesCount = currentTiles.Count;
			currentTileIndex = 0;
		}
        ActivateTile(activator, mapGenPos, currentTiles, currentTileIndex++);
        if (currentTileIndex>= currentTilesCount)
        {
            currentTiles = null;
        }
        
        
    }
	
	/// <summary>
	/// Returns the next set of the current stage or, once the stage is used up, starts a new stage
	/// and returns its first set. Difficulty comes from difficultyCurve at stage * (last key time /
	/// stageCountForMaxDifficulty), so stage stageCountForMaxDifficulty reaches the curve's end.
	/// </summary>
	List<MapTile> GetTiles()
	{
		
		float maxCurveTime = difficultyCurve[difficultyCurve.length - 1].time;
		
		
		
		
		float timeBtwStages = maxCurveTime / stageCountForMaxDifficulty;
		
		if(currentPartIndex >= currentPartCount)
		{
			
			// Uses currentStage before the increment below.
			currtime = timeBtwStages * currentStage;
			currentDifficulty = difficultyCurve.Evaluate(currtime);
			// During the in-game tutorial the stage only advances from 0 to 1 and then holds, so
			// each new stage repeats the tutorial setup.
			if (GameSettings.Instance.ingameTutorial && currentStage==0)
			{
				currentStage += 1;
			}
			else if (!GameSettings.Instance.ingameTutorial)
			{
				currentStage += 1;
			}
			
			// A count of zero makes the tutorial stage a single set, so the next call starts
			// another stage.
			if (GameSettings.Instance.ingameTutorial && currentStage == 1){
				currentPartCount = 0;
			}
			else {
                // Middle set count scales with difficulty: limits 2 and 10 at difficulty 0.5 give
                // 2 + 4 = 6.
                currentPartCount = minStageTiles + (int)((maxStageTiles - minStageTiles) * currentDifficulty);
            }
			
			currentPartIndex = 0;
			GenerateStage();
			
			
			float currentPickupTotalPriority = 0;
			// The priority total covers every pickup from index 1 on, including indices 3 and 5,
			// though caps are derived only for 1, 2 and 4.
			for(int i = 1; i < pickups.Length; i++){
				currentPickupTotalPriority += pickups[i].priorityCurve.Evaluate(currtime);
			}
			// Each cap is twice the kind's share of the pickup quota: quota 10, total priority 5
			// and priority 1 give 10 / 5 * 1 * 2 = 4.
			maxMagnetCountOnStage = (int)(((stagePickupCount / currentPickupTotalPriority) * (pickups[1].priorityCurve.Evaluate(currtime)))*2);
			maxDoublerCountOnStage = (int)(((stagePickupCount / currentPickupTotalPriority) * (pickups[2].priorityCurve.Evaluate(currtime)))*2);
			maxShieldCountOnStage = (int)(((stagePickupCount / currentPickupTotalPriority) * (pickups[4].priorityCurve.Evaluate(currtime)))*2);
			
			int itemsCount = 0;
			// Spawn chance rises linearly from startSpawnPercent to 100 with difficulty and is
			// compared with an integer roll from 0 to 100: start 20 at difficulty 0.5 gives 60,
			// which passes for 61 of the 101 rolls.
			if(pickups[1].minStage <= currentStage 
					&& (pickups[1].startSpawnPercent + (((100 - pickups[1].startSpawnPercent) * currentDifficulty))) >= Random.Range(0,101))
			{
				magnet = true;
				itemsCount += maxMagnetCountOnStage;
			}
			
			if(pickups[2].minStage <= currentStage 
					&& (pickups[2].startSpawnPercent + (((100 - pickups[2].startSpawnPercent) * currentDifficulty))) >= Random.Range(0,101))
			{
				doubler = true;
                itemsCount += maxDoublerCountOnStage;
	      	}

            if (pickups[4].minStage <= currentStage
               && (pickups[4].startSpawnPercent + (((100 - pickups[4].startSpawnPercent) * currentDifficulty))) >= Random.Range(0, 101))
            {
                shield = true;
                itemsCount += maxShieldCountOnStage;
            }
			if (GameSettings.Instance.WordGameAvailable)
			{
				if(pickups[3].minStage <= currentStage
				   && wordSpawnPercent >= Random.Range(0, 101)) 
				{
					// The word pickup is scheduled a random 1 to tileCount - 1 tiles ahead and its
					// chance resets; each stage without it raises the chance by the growth step.
					spawnWordTileCounter = Random.Range(1, currentStageTilesCount);
					spawnWord = true;
					wordSpawnPercent = pickups[3].startSpawnPercent;
				}
				else
				{
					wordSpawnPercent += pickups[3].precentGrowPerStage;
				}
			}

			if (!GameSettings.Instance.ingameTutorial)
			{
                // Puzzles are skipped in the tutorial and need a locked scene; the chance grows
                // per stage without one and is not reset on success, since dropPuzzle ends further
                // puzzles once one drops.
                if(pickups[5].minStage <= currentStage && puzzleSpawnPercent >= Random.Range(0, 101) && dropPuzzle && needMapUnlocking)
                {
                    spawnPuzzleTileCounter = Random.Range(1, currentStageTilesCount);
                    spawnPuzzle = true;
                }
                else if (dropPuzzle)
                {
                    puzzleSpawnPercent += pickups[5].precentGrowPerStage;
                }
			}
			
			
			// With one scheduled kind the gap is random; several split the tiles left after the
			// initial 4 to 9 tile delay, so 30 tiles, delay 6 and 3 items give 8. With none, the
			// previous spacing is kept.
			if(itemsCount == 1)
			{
			
			maxTileCountBeetwenPickup = Random.Range(1, currentStageTilesCount);
				
			}
			else if(itemsCount > 1)
			{
				maxTileCountBeetwenPickup = (currentStageTilesCount - tileCounterPickup)/ itemsCount;
			}
			
			
			
		
		
		return StageTiles[0];
		}
			
		// Later calls walk StageTiles from index 1; the index equal to currentPartCount is the
		// closing school set.
		currentPartIndex++;
		return StageTiles[currentPartIndex];
	}
	
	/// <summary>
	/// Resets per-stage counters and builds the new stage's set list. Outside the tutorial it is a
	/// random starter, currentPartCount difficulty-picked sets and the first school set, and
	/// currentPartCount grows by one so GetTiles' index reaches that last set.
	/// </summary>
	void GenerateStage()
	{
		dripedKids = 0;        
		dropedCoins = 0;       
		dropedPickup = 0;
		magnetCountOnStage = 0;
		doublerCountOnStage = 0;
		timeCountOnStage = 0;
		shieldCountOnStage = 0;
		
		magnet = false;
		time = false;
		doubler = false;
		shield = false;
		
		// The first pickup comes after a random 4 to 9 tiles.
		tileCounterPickup = UnityEngine.Random.Range(4,10);

        List <List<MapTile>> result = new List <List<MapTile>>();
		

		
		// If the menu tutorial flag is also set, the in-game tutorial ends here, the first-start
		// preference is set to 0 and the stage number steps back, laying only the school set;
		// currentPartCount stays 0, so the next call starts a regular stage.
		if (GameSettings.Instance.ingameTutorial && currentStage == 1) {
            if(!GameSettings.Instance.menuTutorial)
            {
                List<List<MapTile>> tutorialParts = mapPartTiles[MapType.Tutorial];
                result.Add(tutorialParts[0]);
            }
            else
            {
                GameSettings.Instance.ingameTutorial = false;
                if (PlayerPrefs.GetInt("FirstStart", 1) == 1)
                {
                    PlayerPrefs.SetInt("FirstStart", 0);
                }
                currentStage--;
                {
                    List<List<MapTile>> schoolParts = mapPartTiles[MapType.School];
                    result.Add(schoolParts[0]);
                }
            }
			
		}
		else{

			List<List<MapTile>> starterParts = mapPartTiles[MapType.Starter];
			
			
			result.Add(starterParts[Random.Range(0, starterParts.Count)]);
			
			for(int i = 0; i < currentPartCount; i++)
			{
				float rand = UnityEngine.Random.Range(0f, 1f);
                


                MapType mt;
                // Below 0.2 the set is always Easy; from 0.2 to 0.5 Medium is chosen with
                // probability 2 × difficulty (0.3 gives 60%); above that Hard with probability 2 ×
                // (difficulty − 0.5), so 0.75 gives 50%, otherwise Medium.
                if (currentDifficulty<0.2)
                {
                    mt = MapType.Easy;
                }
                else if (currentDifficulty >= 0.2 && currentDifficulty < 0.5)
                {
                    float cd = currentDifficulty * 2;
                    mt = (rand < cd) ? MapType.Medium : MapType.Easy;
                }
                else
                {
                    float cd = (currentDifficulty - 0.5f) * 2;
                    mt = (rand < cd) ? MapType.Hard : MapType.Medium;
                }
                
				List<List<MapTile>> mlt = mapPartTiles[mt];
                
				List<MapTile> item = mlt[UnityEngine.Random.Range(0, mlt.Count)];
				result.Add(item);
			}
			
			List<List<MapTile>> endParts = mapPartTiles[MapType.School];
			result.Add(endParts[0]);
			currentPartCount += 1;
			
		}
		
		
		
		// Quotas are counted over the full stage before it replaces StageTiles.
		CountSlots(result);
		
		// Clear only empties the outer list; the sets inside are shared with mapPartTiles and stay
		// intact.
		StageTiles.Clear();
		StageTiles = result;
		
		
		
	}
	
	/// <summary>
	/// Places one slot at z = mapGenPos * tileLength and shows the tile for entry index of the set,
	/// choosing the variant as CountSlots does; free and junction tiles pick a random registered
	/// variant, while barriers, school and front traffic use variant 0.
	/// </summary>
	MapTileType ActivateTile(TileActivator activator, int mapGenPos, List<MapTile> version, int index)
	{
		int tileIndex;
		
		MapTileType type = version[index].type;
		
		if(index > 0 && index < version.Count - 1)
		{
			if(version[index-1].type != type)
			{
				tileIndex = 0;
			}
			else
			{
				if(type != (version[index+1].type))
				{	
					tileIndex = 2;
				}
				else
				{
					tileIndex = 1;	
				}
			}
		}
		else if(index == 0)
		{
			tileIndex = 0;
		}
		else
		{
			tileIndex = 2;
		}
		
		Vector3 pos = new Vector3(0, 0, mapGenPos * tileLength);
		
		// Kid prefabs come from the bus when it reports its own kids, otherwise from this
		// generator's list.
		GameObject[] selectedKids = BusController.Instance.HasOwnKids ? BusController.Instance.Kids : kids;
		
		switch(type)
		{
			case MapTileType.Free:
			case MapTileType.FreeFlipped:
			activator.ActivateTile(pos, TileType.Free, Random.Range(0, activator.GetTileTypeCount(TileType.Free)), selectedKids, version[index].kids, (type == MapTileType.FreeFlipped));
			break;
			
			case MapTileType.LeftOnly:
			activator.ActivateTile(pos, TileType.Left, tileIndex, selectedKids, version[index].kids);
			break;
			
			case MapTileType.RightOnly:
			activator.ActivateTile(pos, TileType.Right, tileIndex, selectedKids, version[index].kids);
			break;
			
			case MapTileType.Middle:
			case MapTileType.MiddleFlipped:
			activator.ActivateTile(pos, TileType.Middle, tileIndex, selectedKids, version[index].kids, (type == MapTileType.MiddleFlipped));
			break;
			
			case MapTileType.LeftBarrier:
			activator.ActivateTile(pos, TileType.BarrierLeft, 0, selectedKids, version[index].kids);
			break;
			
			case MapTileType.RightBarrier:
			activator.ActivateTile(pos, TileType.BarrierRight, 0, selectedKids, version[index].kids);
			break;
			
			case MapTileType.Junction:
			activator.ActivateTile(pos, TileType.Junction, Random.Range(0, activator.GetTileTypeCount(TileType.Junction)), selectedKids, version[index].kids);
			break;
			
			case MapTileType.SchoolZone:
			activator.ActivateTile(pos, TileType.SchoolZone, 0, selectedKids, version[index].kids);
			break;		
			
			case MapTileType.FrontTraffic:
			activator.ActivateTile(pos, TileType.FrontTraffic, 0, selectedKids, version[index].kids);
			break;
        }
		
		return type;
	}
	
	/// <summary>
	/// Resets layout state and fills every slot in order. mapGenPos starts at -1, so 10 slots land
	/// at z = -10 through 80 and the next recycled slot goes to 90. Border groups are created here,
	/// after the tiles, and placed from borderGenPos onward.
	/// </summary>
	void InitVisibeTileParams()
	{
		currentTiles = null;
		currentTileIndex = 0;
		currentTilesCount = 0;
		mapGenPos = -1;
		
		currentPartIndex = 0;
		currentPartCount = 0;
		
		currentDifficulty = 0;
		
		tileCounter = 0;
		
		for(int i = 0; i < maxVisibleTiles; i++)
		{
			TileActivator activator = activators[i];
			
			SetVisibleTile(activator, mapGenPos++);
		}
		
		GenerateBorderTiles();
		
		for(int i = 0; i < borderCount; i++)
		{
			SetVisibleBorder(borderTiles[i], borderGenPos++);
		}
	}

	/// <summary>
	/// Spawns one kid on the recycled slot, in the tutorial only while the state is KidCollect; the
	/// generator's kid prefabs are used when the bus's Kids array is empty.
	/// </summary>
	void KidSpawnerController(int index)
	{
		if (GameSettings.Instance.ingameTutorial)
        {
			if (GameSettings.Instance.tutorialState == TutorialStates.KidCollect) {
				activators[index].SpawnKids(BusController.Instance.Kids.Length == 0 ? kids : BusController.Instance.Kids, 1);
			}
		}
		else
        {
            nextKidSpawn = 0;
            activators[index].SpawnKids(BusController.Instance.Kids.Length == 0 ? kids : BusController.Instance.Kids, 1);
            dripedKids++;
        }
	}

    /// <summary>
    /// Builds the XML stage data and the slot pool during Awake; stage layout waits for Start,
    /// which needs the bus.
    /// </summary>
    private void Awake()
    {
        if (_instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        _instance = this;

        needMapUnlocking = false;
        for (int i = 0; i < GameSettings.Instance.Scenes.Length; i++)
        {
            if (!GameSettings.Instance.Scenes[i].Unlocked)
            {
                needMapUnlocking = true;
            }
        }
        needBusUnlocking = false;
        for (int i = 0; i < GameSettings.Instance.Buses.Length; i++)
        {
            if (!GameSettings.Instance.Buses[i].Unlocked)
            {
                needBusUnlocking = true;
            }
        }

        // A continued run with a random scene never schedules a puzzle.
        if(GameSettings.Instance.UsedContinue && GameSettings.Instance.RandomScene != null)
        {
            dropPuzzle = false;

        }

        CurrentStage = GameSettings.Instance.StartStage;

        InitMapPartsFromXml();
        GenerateVisibleTiles();
    }

    /// <summary>
    /// Loads and instantiates the selected bus prefab, expecting BusController.Instance to be set
    /// by it, then seeds the word and puzzle chances and lays out the first tiles and borders.
    /// </summary>
    private void Start()
	{
        GameObject prefab = Resources.Load(GameSettings.Instance.Buses[GameSettings.Instance.SelectedBus].GamePrefabPath) as GameObject;
        Instantiate(prefab);

        targetVehicle = BusController.Instance.gameObject.transform;

        wordSpawnPercent = pickups[3].startSpawnPercent;
        puzzleSpawnPercent = pickups[5].startSpawnPercent;

        InitVisibeTileParams();
    }
	
	/// <summary>
	/// For each slot, tracks the one nearest the bus; when a slot falls more than 30 units behind,
	/// moves it to the next map position, spawns a kid and advances the coin, word, puzzle and
	/// pickup countdowns for that tile. Border groups more than 150 units behind are moved ahead
	/// the same way.
	/// </summary>
	private void Update()
	{
		if(targetVehicle != null)
		{
			float minDist = 1000000f;
			
			for(int i = 0; i < activators.Count; i++)
			{
				Transform tileTrans = activators[i].GetComponent<Transform>();
				
				float dz = tileTrans.position.z - targetVehicle.position.z;
				
				if(minDist > Mathf.Abs(dz))
				{
					minDist = Mathf.Abs(dz);
					actualTileType = activators[i];
				}
				
				if(dz < -30)
				{
					SetVisibleTile(activators[i], mapGenPos++);
					
					KidSpawnerController(i);
					
					// At zero the coin countdown reloads and drops a coin while under quota; in
					// the tutorial or with zero spacing it is skipped and the counter stays at
					// zero.
					if(tileCounter == 0)
					{
                        if (!GameSettings.Instance.ingameTutorial && maxTileCountBeetwenCoins != 0)
                        {
                            tileCounter = maxTileCountBeetwenCoins;
                            if (stageCoinsCount > dropedCoins)
                            {
                                activators[i].SpawnPickup(pickups[0], false);
                                dropedCoins++;
                            }
                        }
					}
					else
					{
						tileCounter--;
					}

					if(spawnWord && GameSettings.Instance.tutorialState == TutorialStates.None && GameSettings.Instance.WordGameAvailable)
					{
						if(spawnWordTileCounter == 0)
						{
							activators[i].SpawnPickup(pickups[3], false);
							spawnWord = false;
						}
						else
						{
							spawnWordTileCounter--;
						}
					}
					// In the tutorial's puzzle state a puzzle drops when the counter hits zero and
					// then on every 11th recycled tile, as the counter restarts at 10.
					if (GameSettings.Instance.ingameTutorial && GameSettings.Instance.tutorialState == TutorialStates.Puzzle)
					{
						if(spawnPuzzleTileCounter == 0)
						{
							spawnPuzzleTileCounter = 10;
							activators[i].SpawnPickup(pickups[5], false);
						}
						else
						{
							spawnPuzzleTileCounter--;
						}
					}
					else if(spawnPuzzle)
					{
						// Outside that state a scheduled puzzle drops once and stops all further
						// puzzles for this run.
						if(spawnPuzzleTileCounter == 0)
						{
							activators[i].SpawnPickup(pickups[5], false);
							spawnPuzzle = false;
							dropPuzzle = false;
						}
						else
						{
							spawnPuzzleTileCounter--;
						}
					}
					
					// The pickup counter reloads only while the quota is unmet, so once the quota
					// is reached it stays at zero.
					if(tileCounterPickup == 0)
					{
						if(stagePickupCount > dropedPickup)
						{
							int currentlySpawnedPickup = 0;
							float currentlySpawnedPickupDoubled = UnityEngine.Random.Range(0f, 1f);
							var availableSpawnedPickups = new List<puType>();
							tileCounterPickup = maxTileCountBeetwenPickup;
							// A kind is eligible only if it won its roll this stage and one more
							// stays below its cap; if none qualify the counter still reloads but
							// nothing drops or counts.
							if(magnetCountOnStage + 1 < maxMagnetCountOnStage && magnet)
							{
								availableSpawnedPickups.Add(puType.Magnet);
							}
							if(doublerCountOnStage + 1 < maxDoublerCountOnStage && doubler)
							{
								availableSpawnedPickups.Add(puType.Doubling);
							}
							if (shieldCountOnStage + 1 < maxShieldCountOnStage && shield)
							{
								availableSpawnedPickups.Add(puType.Shield);
							}
							
							currentlySpawnedPickup = UnityEngine.Random.Range(0 , availableSpawnedPickups.Count);
							if(availableSpawnedPickups.Count != 0)
							{
								// The chosen kind is matched against the pickUpType of entries 1,
								// 2 and 4.
								if(availableSpawnedPickups[currentlySpawnedPickup] == pickups[1].pickUpType)
								{
									activators[i].SpawnPickup(pickups[1], false);
									magnetCountOnStage++;
								}
								else if (availableSpawnedPickups[currentlySpawnedPickup] == pickups[2].pickUpType)
								{
									activators[i].SpawnPickup(pickups[2], false);
									doublerCountOnStage++;
								}
								else if (availableSpawnedPickups[currentlySpawnedPickup] == pickups[4].pickUpType)
								{
									activators[i].SpawnPickup(pickups[4], false);
									shieldCountOnStage++;
								}
								dropedPickup++;
							}
						}
					}
					else
					{
						tileCounterPickup--;
					}
				}
					
			}
			
			for(int i = 0; i < borderTiles.Count; i++)
			{
				float dz = borderTiles[i].position.z - targetVehicle.position.z;
				
				// A recycled border group moves to the next borderLength step ahead of the rest.
				if(dz < -150)
				{
					SetVisibleBorder(borderTiles[i], borderGenPos++);
				}
			}
		}
	}
	
}
