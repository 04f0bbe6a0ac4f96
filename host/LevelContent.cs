// The level scene of every map (build index 2 on, named by GameSceneInfo.Scene) and the
// resources only the level loads: each bus's game prefab by path, and the prefabs that the level
// scene's MapGenerator and ScoreController hold (tiles, borders, kids, pickups, traffic cars).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class LevelContent
{
    // BusController.Awake puts every bus at x = 4: the lanes are x = -4 (left) and x = 4 (right).
    public const float Lane = 4f;
    public const int TileLength = 10;
    public const int BorderLength = 140;

    // MapGenerator turns every tile by this when it places it (local +y along the road, local +z
    // up, local +x to world -x). Tile parts are placed through Part, which undoes the turn, so their
    // own children are laid out in world axes.
    private static readonly Quaternion TileRotation = Quaternion.Euler(270f, 180f, 0f);

    // Kids sit on a layer of their own, which the bus's KidMagnet queries: of the stand-in's
    // layers, Ignore Raycast is the one nothing else in the level uses.
    public static readonly int KidLayer = LayerMask.NameToLayer("Ignore Raycast");

    // The prefabs the level scene wires into its MapGenerator and ScoreController, built once per
    // start as the project's prefab files are loaded once.
    public static GameObject FreeTile, School, FrontTraffic, Dot;
    public static GameObject[] LeftTiles, RightTiles, MiddleTiles, Barriers, Junctions, Borders, Kids;
    public static Pickups[] PickupPrefabs;

    public static void Register()
    {
        foreach (JsonElement bus in Build.Data("GameSettings.json").GetProperty("buses").EnumerateArray())
        {
            string path = bus.GetProperty("gamePrefab").GetString();
            EngineHost.RegisterResource(path, EngineHost.Prefab(() => BuildBus(bus.GetProperty("vehicleName").GetString(), path.Split('/').Last(), bus.GetProperty("spotNum").GetInt32())));
        }

        // Everything made inside EngineHost.Prefab is an asset, outside any scene.
        EngineHost.Prefab(() =>
        {
            BuildMapPrefabs();
            return null;
        });

        // One level scene per map, at build indices 2, 3, 4... in the order of the game settings.
        int buildIndex = 2;
        foreach (JsonElement scene in Build.Data("GameSettings.json").GetProperty("scenes").EnumerateArray())
        {
            EngineHost.RegisterScene(scene.GetProperty("gameScene").GetString(), buildIndex++, LevelScene.BuildScene);
        }
    }

    // ---- The buses ----

    /// <summary>
    /// A bus as its game prefab holds it: the body with its seats, wheels, trails, wobble and the
    /// inactive kid magnet, the engine sound, and a box collider as long as the bus.
    /// </summary>
    private static GameObject BuildBus(string vehicleName, string name, int spotNum)
    {
        GameObject bus = new GameObject(name);
        bus.tag = "Player";
        // Longer buses for more seats: 8 seats give 8 units, 14 give 11.
        float length = 4f + spotNum * 0.5f;

        GameObject body = Build.Obj("Body", bus.transform);
        Animation wobble = body.AddComponent<Animation>();
        wobble.AddClip(new AnimationClip { name = "wobble", length = 0.4f }, "wobble");

        GameObject seats = Build.Obj("Seats", body.transform);
        for (int i = 0; i < spotNum; i++)
        {
            // Two seats a row, from the front.
            GameObject seat = Build.Obj("Seat" + i, seats.transform);
            seat.transform.localPosition = new Vector3(i % 2 == 0 ? -0.6f : 0.6f, 1.2f, length / 2f - 1f - (i / 2) * 0.9f);
        }

        Transform[] Pair(string a, string b, float y, float z)
        {
            GameObject left = Build.Obj(a, bus.transform);
            left.transform.localPosition = new Vector3(-1.1f, y, z);
            GameObject right = Build.Obj(b, bus.transform);
            right.transform.localPosition = new Vector3(1.1f, y, z);
            return new[] { left.transform, right.transform };
        }
        Transform[] frontWheels = Pair("WheelFrontLeft", "WheelFrontRight", 0.4f, length / 2f - 1.2f);
        Transform[] backWheels = Pair("WheelBackLeft", "WheelBackRight", 0.4f, -length / 2f + 1.2f);
        Transform[] trails = Pair("TrailLeft", "TrailRight", 0.05f, -length / 2f);

        GameObject magnet = Build.Obj("KidMagnet", bus.transform);
        Build.Add<KidMagnet>(magnet, ("MagnetLayer", (LayerMask)(1 << KidLayer)), ("FieldPosition", new Vector3(0, 0, 6)), ("FieldRadius", 8f), ("FieldForce", 1f));
        magnet.SetActive(false);

        GameObject engineObject = Build.Obj("Engine", bus.transform);
        AudioSource engine = engineObject.AddComponent<AudioSource>();
        engine.clip = EngineHost.Clip("engine_loop", 4f);
        engine.loop = true;
        // The engine's hum wavers a little in volume and pitch.
        Build.Add<SoundTremoloRandom>(engineObject, ("volumeMin", 0.7f), ("volumeMax", 1f), ("pitchMin", 0.9f), ("pitchMax", 1.1f), ("waitMin", 0.5f), ("waitMax", 2f), ("duration", 1f));

        // No ground response here, so the bus must not fall; the drag stands in for the road's
        // friction that stops the wreck after a crash.
        Rigidbody rigidbody = bus.AddComponent<Rigidbody>();
        rigidbody.useGravity = false;
        rigidbody.drag = 1f;
        BoxCollider box = bus.AddComponent<BoxCollider>();
        box.size = new Vector3(2.4f, 1.6f, length);
        box.center = new Vector3(0, 1.1f, 0);

        BusController controller = Build.Add<BusController>(bus,
            ("originalSpeed", new BusSpeed { forward = 15f, lane = 1.5f, drift = 3f }),
            ("damagePoints", 3),
            ("frontWheels", frontWheels),
            ("backWheels", backWheels),
            ("trailRenderers", trails),
            ("wobbleAnim", wobble),
            ("SpotsRoot", seats.transform),
            ("kidMagnet", magnet),
            ("engine", engine),
            ("busSnapshot", new AudioMixerSnapshot(CoreContent.Mixer, "Bus")),
            // The bus faces straight ahead in either lane.
            ("laneRotation1", 0f),
            ("laneRotation2", 0f),
            ("lanePosition", Lane));
        if (vehicleName == "FIRE TRUCK")
        {
            // The fire truck's siren light flashes over the screen: a 2 x 2 sprite sheet that the
            // camera's PostRenderEffect steps through.
            Build.Set(controller, ("PostRenderParams", new PostRenderData { texture = new Texture2D(256, 256) { name = "siren_flash" }, color = new Color(1f, 0.3f, 0.3f, 0.5f), texSegmentsX = 2, texSegmentsY = 2, texSegmentTime = 0.25f }));
        }
        Build.Add<BusEngine>(bus, ("engine", engine));
        return bus;
    }

    // ---- The map's prefabs ----

    private static void BuildMapPrefabs()
    {
        FreeTile = Tile("FreeTile", Lane, -Lane, Lane);

        // Left only: the right lane is closed (the bus is pushed left); right only: the left lane.
        LeftTiles = ClosedLaneRun("LeftOnly", Lane);
        RightTiles = ClosedLaneRun("RightOnly", -Lane);
        MiddleTiles = MiddleRun();

        // Even indices are left barriers, odd right, as MapGenerator reads them.
        Barriers = new[] { Barrier("LeftBarrier", -Lane), Barrier("RightBarrier", Lane) };
        GameObject lamp = TrafficLight();
        GameObject[] cars = { Car("Sedan", 14f, 4f), Car("Van", 12f, 5f) };
        Junctions = new[] { JunctionTile(lamp, cars) };
        FrontTraffic = FrontTrafficTile(lamp, cars);
        School = SchoolTile();
        Borders = new[] { Border("Sidewalk", false), Border("Houses", true) };
        Kids = new[] { Kid("KidBoy"), Kid("KidGirl") };
        PickupPrefabs = BuildPickups();

        // A seat dot of the HUD: its child shows while the seat is empty.
        Dot = Build.UI("Dot", null);
        Dot.AddComponent<Image>();
        Build.Label(Dot.transform, "Empty", "empty seat");
    }

    /// <summary>
    /// A child of a tile at a point given in world axes from the tile's start (x across the road,
    /// y up, z along it), upright in the world once MapGenerator has turned the tile.
    /// </summary>
    private static GameObject Part(Transform tile, string name, Vector3 world)
    {
        GameObject go = Build.Obj(name, tile);
        go.transform.localPosition = Quaternion.Inverse(TileRotation) * world;
        go.transform.localRotation = Quaternion.Inverse(TileRotation);
        return go;
    }

    private static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>A tile with only its road.</summary>
    private static GameObject Road(string name)
    {
        GameObject tile = new GameObject(name);
        Part(tile.transform, "Road", Vector3.zero);
        return tile;
    }

    /// <summary>
    /// A tile with its road and the children Tile reads: two kid positions in kidLane (and in
    /// flippedLane for the flipped layout) and two pickup slots in itemLane.
    /// </summary>
    private static GameObject Tile(string name, float kidLane, float flippedLane, float itemLane)
    {
        GameObject tile = Road(name);
        Points(tile, "kidPositions", "Kid", kidLane, 3f, 7f);
        Points(tile, "kidPositions_flipped", "Kid", flippedLane, 3f, 7f);
        Points(tile, "items", "Slot", itemLane, 2f, 8f);
        return tile;
    }

    private static void Points(GameObject tile, string rootName, string pointName, float lane, params float[] zs)
    {
        Transform root = Part(tile.transform, rootName, Vector3.zero).transform;
        for (int i = 0; i < zs.Length; i++)
        {
            GameObject point = Build.Obj(pointName + i, root);
            point.transform.localPosition = new Vector3(lane, 0, zs[i]);
            // Kids wait facing the oncoming bus.
            point.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
    }

    /// <summary>An obstacle in a lane from zFrom to zTo, tagged "Tile": a hit drops kids.</summary>
    private static GameObject Obstacle(GameObject tile, string name, float x, float zFrom, float zTo, float width = 3f)
    {
        GameObject obstacle = Part(tile.transform, name, new Vector3(x, 0, (zFrom + zTo) / 2f));
        obstacle.tag = "Tile";
        Box(obstacle, new Vector3(0, 1, 0), new Vector3(width, 2, zTo - zFrom));
        // Sparks fly when the bus scrapes it.
        GameObject sparks = Build.Obj("Sparks", obstacle.transform);
        sparks.AddComponent<ParticleSystem>();
        Build.Add<OnCollisionParticle>(obstacle, ("go", sparks));
        return obstacle;
    }

    /// <summary>Where the road bends the bus drifts: a trigger across the road, tagged "Drift".</summary>
    private static void Drift(GameObject tile, float zFrom, float zTo)
    {
        GameObject drift = Part(tile.transform, "Drift", new Vector3(0, 0, (zFrom + zTo) / 2f));
        drift.tag = "Drift";
        Box(drift, new Vector3(0, 1, 0), new Vector3(2 * Lane + 4, 2, zTo - zFrom), true);
    }

    /// <summary>
    /// A run of tiles with one lane closed by roadworks: opening (the road bends into the open
    /// lane), running and closing (it bends back). Kids and pickups are in the open lane.
    /// </summary>
    private static GameObject[] ClosedLaneRun(string name, float closedLane)
    {
        GameObject opening = Tile(name + "Start", -closedLane, -closedLane, -closedLane);
        Obstacle(opening, "Roadworks", closedLane, 5, 10);
        Drift(opening, 0, 5);
        GameObject running = Tile(name, -closedLane, -closedLane, -closedLane);
        Obstacle(running, "Roadworks", closedLane, 0, 10);
        GameObject closing = Tile(name + "End", -closedLane, -closedLane, -closedLane);
        Obstacle(closing, "Roadworks", closedLane, 0, 5);
        Drift(closing, 5, 10);
        return new[] { opening, running, closing };
    }

    /// <summary>
    /// A run of tiles with an island between the lanes: no lane change there. A switch into the
    /// island scrapes it; one into the bollard at its head ends the run ("InstaKill").
    /// </summary>
    private static GameObject[] MiddleRun()
    {
        GameObject opening = Tile("MiddleStart", Lane, -Lane, Lane);
        GameObject bollard = Part(opening.transform, "Bollard", new Vector3(0, 0, 4));
        bollard.tag = "InstaKill";
        Box(bollard, new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        Obstacle(opening, "Island", 0, 5, 10, 1f);
        GameObject running = Tile("Middle", Lane, -Lane, Lane);
        Obstacle(running, "Island", 0, 0, 10, 1f);
        GameObject closing = Tile("MiddleEnd", Lane, -Lane, Lane);
        Obstacle(closing, "Island", 0, 0, 5, 1f);
        return new[] { opening, running, closing };
    }

    /// <summary>A barrier across one lane in the middle of the tile; kids and pickups in the other.</summary>
    private static GameObject Barrier(string name, float lane)
    {
        GameObject tile = Tile(name, -lane, -lane, -lane);
        Obstacle(tile, "Barrier", lane, 4.5f, 5.5f);
        return tile;
    }

    /// <summary>
    /// A crossing: a car waits at one side (its lamp lit) and crosses when the bus comes near,
    /// jumping over the speed bump in the middle.
    /// </summary>
    private static GameObject JunctionTile(GameObject lamp, GameObject[] cars)
    {
        GameObject tile = Tile("Junction", Lane, -Lane, Lane);
        Traffic(tile, lamp, cars, false, new Vector3(12, 0, 5), Vector3.left, new Vector3(-12, 0, 5), Vector3.right);
        GameObject bump = Part(tile.transform, "SpeedBump", new Vector3(0, 0, 5));
        Box(bump, new Vector3(0, 0.25f, 0), new Vector3(2, 0.5f, 3), true);
        bump.AddComponent<RedneckJumper>();
        // MapGenerator's pickups have no stop-time slot, so the crossing holds that pickup itself,
        // in the lane its item slots don't use; once taken it stays gone from that tile.
        Pickup("StopTime", puType.StopTime, 1, 6, 0f, 0, 0).transform.SetParent(Part(tile.transform, "StopTimeSpot", new Vector3(-Lane, 0, 8)).transform, false);
        return tile;
    }

    /// <summary>An oncoming car in one of the lanes, starting when the bus comes near.</summary>
    private static GameObject FrontTrafficTile(GameObject lamp, GameObject[] cars)
    {
        GameObject tile = Tile("FrontTraffic", Lane, -Lane, Lane);
        Traffic(tile, lamp, cars, true, new Vector3(Lane, 0, 9), Vector3.back, new Vector3(-Lane, 0, 9), Vector3.back);
        GameObject ramp = Part(tile.transform, "Ramp", new Vector3(0, 0, 1));
        Box(ramp, new Vector3(0, 0.25f, 0), new Vector3(2 * Lane + 4, 0.5f, 1), true);
        ramp.AddComponent<RedneckJumper>();
        return tile;
    }

    private static void Traffic(GameObject tile, GameObject lamp, GameObject[] cars, bool front, Vector3 spot0, Vector3 forward0, Vector3 spot1, Vector3 forward1)
    {
        GameObject traffic = Part(tile.transform, "Traffic", Vector3.zero);
        GameObject Spot(string name, Vector3 at, Vector3 forward)
        {
            GameObject spot = Build.Obj(name, traffic.transform);
            spot.transform.localPosition = at;
            spot.transform.localRotation = Quaternion.LookRotation(forward);
            return spot;
        }
        GameObject startRight = Spot("StartRight", spot0, forward0);
        GameObject startLeft = Spot("StartLeft", spot1, forward1);
        // The lamp at the side the car comes from is lit.
        GameObject lampRight = Spot("LampRight", new Vector3(Lane + 3, 0, 1), Vector3.back);
        GameObject lampLeft = Spot("LampLeft", new Vector3(-Lane - 3, 0, 1), Vector3.back);
        GameObject carPark = Build.Obj("CarPark", traffic.transform);
        carPark.transform.localPosition = new Vector3(0, -20, 5);
        Build.Add<PrefabTraficGenerator>(traffic,
            ("Lamp", lamp),
            ("LampSpots", new[] { lampRight, lampLeft }),
            ("CarPrefabs", cars.ToList()),
            ("StartSpots", new List<GameObject> { startRight, startLeft }),
            ("CarCollector", carPark),
            ("FrontTraffic", front));
    }

    private static GameObject TrafficLight()
    {
        GameObject lamp = new GameObject("TrafficLight");
        Build.Obj("Light", lamp.transform).transform.localPosition = new Vector3(0, 3, 0);
        return lamp;
    }

    /// <summary>
    /// A traffic car: drives along its forward axis, hits the bus as a "Vehicle", and its body
    /// (the first child) is what RedneckJumper lifts. Kinematic, so triggers meet it.
    /// </summary>
    private static GameObject Car(string name, float speed, float length)
    {
        GameObject car = new GameObject(name);
        car.tag = "Vehicle";
        Build.Obj("Body", car.transform);
        Rigidbody body = car.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        Box(car, new Vector3(0, 0.75f, 0), new Vector3(2, 1.5f, length));
        Build.Add<Car>(car, ("speed", speed));
        return car;
    }

    /// <summary>
    /// The school: the bus is grabbed once it passes the zone, parked at the stop while the
    /// drift clip plays, the kids get off, and it is set free.
    /// </summary>
    private static GameObject SchoolTile()
    {
        // No kid positions or pickup slots: nothing spawns at the school.
        GameObject tile = Road("SchoolTile");
        GameObject zone = Part(tile.transform, "SchoolZone", new Vector3(0, 0, 6));
        Box(zone, new Vector3(0, 2, -3), new Vector3(2 * Lane + 8, 4, 8), true);
        // The drift carries the bus into the school yard ahead, out of the zone's trigger, so that
        // setting it free does not enter the zone again (nothing is animated here: it is parked there
        // at once).
        GameObject stop = Build.Obj("Stop", zone.transform);
        stop.transform.localPosition = new Vector3(0, 0, 7);
        GameObject confetti = Build.Obj("Confetti", zone.transform);
        Build.Add<ParticleEmitAnimation>(zone, ("parti", confetti.AddComponent<ParticleSystem>()));
        Animation drift = zone.AddComponent<Animation>();
        foreach (string clipName in new[] { "schoolDriftLeft", "schoolDriftRight" })
        {
            AnimationClip clip = new AnimationClip { name = clipName, length = 3f };
            clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "ParticleOn" });
            clip.AddEvent(new AnimationEvent { time = 1f, functionName = "DropKids" });
            clip.AddEvent(new AnimationEvent { time = 2f, functionName = "ParticleOff" });
            clip.AddEvent(new AnimationEvent { time = 2.5f, functionName = "SetBusFree" });
            drift.AddClip(clip, clipName);
        }
        Build.Add<SchoolZone>(zone, ("animAnchor", stop.transform));
        // The school's sign turns to the camera.
        GameObject sign = Part(tile.transform, "SchoolSign", new Vector3(-Lane - 4, 3, 8));
        sign.AddComponent<LookAt>();
        return tile;
    }

    /// <summary>
    /// A border segment beside the road, as long as borderLength; MapGenerator mirrors a copy for
    /// the other side. Borders are placed unturned, in world axes.
    /// </summary>
    private static GameObject Border(string name, bool billboard)
    {
        GameObject border = new GameObject(name);
        Build.Obj("Kerb", border.transform).transform.localPosition = new Vector3(-Lane - 3, 0, BorderLength / 2f);
        if (billboard)
        {
            GameObject sign = Build.Obj("Billboard", border.transform);
            sign.transform.localPosition = new Vector3(-Lane - 6, 4, BorderLength / 3f);
            sign.AddComponent<LookAt>();
        }
        return border;
    }

    /// <summary>A kid waiting by the road: picked up on contact, pulled in by the bus's magnet.</summary>
    private static GameObject Kid(string name)
    {
        GameObject kid = new GameObject(name);
        kid.tag = "Kid";
        kid.layer = KidLayer;
        kid.AddComponent<Rigidbody>().useGravity = false;
        CapsuleCollider capsule = kid.AddComponent<CapsuleCollider>();
        capsule.radius = 0.5f;
        capsule.height = 1.6f;
        capsule.center = new Vector3(0, 0.8f, 0);
        GameObject sparkle = Build.Obj("Sparkle", kid.transform);
        sparkle.AddComponent<ParticleSystem>();
        Build.Add<Kid>(kid, ("busScale", 0.5f), ("particleEffect", sparkle));
        kid.AddComponent<MagnetField>();
        kid.AddComponent<Animator>();
        kid.AddComponent<RandomAnimStartKid>();
        return kid;
    }

    /// <summary>
    /// The pickups in the order MapGenerator reads them: coin, magnet, doubling, word, shield,
    /// puzzle. Each power-up and the word and puzzle pieces are certain from stage 1 at level 1
    /// (firstSpawnPercent + 5 per level reaches 100), so each shows in a short run.
    /// </summary>
    private static Pickups[] BuildPickups()
    {
        Pickups coin = Pickup("Coin", puType.Coin, 1, 0, 1f, 100, 0);
        Pickups magnet = Pickup("Magnet", puType.Magnet, 1, 9, 1f, 95, 3);
        Pickups doubling = Pickup("Doubler", puType.Doubling, 1, 9, 1f, 95, 3);
        // The word and puzzle pieces weigh little in the power-ups' shares.
        Pickups word = Pickup("WordLetter", puType.Word, 1, 0, 0.1f, 95, 5);
        Build.Obj("Letter", word.transform).AddComponent<WordGame>();
        Pickups shield = Pickup("Shield", puType.Shield, 1, 9, 1f, 95, 3);
        Pickups puzzle = Pickup("PuzzlePiece", puType.Puzzle, 1, 0, 0.1f, 95, 5);
        return new[] { coin, magnet, doubling, word, shield, puzzle };
    }

    private static Pickups Pickup(string name, puType type, int minStage, int effectTime, float priority, int firstSpawnPercent, int growPerStage)
    {
        GameObject go = new GameObject(name);
        go.tag = "Pickup";
        Box(go, new Vector3(0, 1, 0), new Vector3(1.6f, 1.6f, 1.6f), true);
        GameObject sparkle = Build.Obj("Sparkle", go.transform);
        return Build.Add<Pickups>(go,
            ("pickUpType", type),
            ("minStage", minStage),
            ("effectTime", effectTime),
            ("priorityCurve", AnimationCurve.Linear(0, priority, 1, priority)),
            ("firstSpawnPercent", firstSpawnPercent),
            ("starPercentGrown", growPerStage),
            ("particleEffect", sparkle.AddComponent<ParticleSystem>()),
            ("wait", 0.1f),
            ("guiIcon", new Sprite { name = name + "_icon" }));
    }
}
