using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generates the traffic. Only on the cars in front of the camera was developped in such a way
/// that we can generate multiple cars on a row. Simply add a spot in the scene and put it in the StartSpots
/// list.
/// </summary>
public class PrefabTraficGenerator : MonoBehaviour
{


    /// <summary>
    /// Lamp to place only on the cars coming from far
    /// </summary>
    [SerializeField]
    private GameObject Lamp;
    /// <summary>
    /// Reference to the game object that hold the lamp to put on/off
    /// </summary>
    [SerializeField]
    private GameObject[] LampSpots;
    /// <summary>
    /// Prefabs of the cars to instantiate
    /// </summary>
    [SerializeField]
    private List<GameObject> CarPrefabs=new List<GameObject>();
    /// <summary>
    /// Contains all the instantiate cars. The generator will pick in this list to decide
    /// which cars to use
    /// </summary>
    private List<GameObject> Cars = new List<GameObject>();
    /// <summary>
    /// All the possible spot for the cars
    /// </summary>
    [SerializeField]
    private List<GameObject> StartSpots = new List<GameObject>();
    /// <summary>
    /// Parent of all the cars not in use
    /// </summary>
    [SerializeField]
    private GameObject CarCollector;
    /// <summary>
    /// whether this generator is about cars in front of the camera or at the crossway
    /// </summary>
    [SerializeField]
    private bool FrontTraffic=false;
    // Use this for initialization
    void Awake()
    {



        // One inactive instance per prefab is built up front and parked under CarCollector;
        // OnEnable only picks from this pool, so an empty CarPrefabs list leaves nothing to pick.
        for (int i=0;i<CarPrefabs.Count;i++) {
            GameObject car = Instantiate(CarPrefabs[i]);
            car.transform.SetParent(CarCollector.transform);
            Cars.Add(car);
            car.SetActive(false);

        }


        //Place a lamp on each lamp spot at the crossway
        if (FrontTraffic == false)
        {
            // Exactly two lamps are placed, so LampSpots must hold at least two entries when this
            // generator is not front traffic.
            for (int i = 0; i < 2; i++)
            {


                

               GameObject light = Instantiate(Lamp);
                
                
                
                light.transform.SetParent(LampSpots[i].transform);
                light.transform.localPosition = Vector3.zero;
                light.transform.rotation = Quaternion.identity;


                // The first lamp keeps its x scale and the second is mirrored with -1, so the pair
                // faces opposite ways; z is flipped for both.
                light.transform.localScale = new Vector3( (i%2==0)?1:-1, 1, -1);

            }
        }
    }
    /// <summary>
    /// reset the previous cars
    /// </summary>
    public void OnEnable()
    {
        // Cars still parented to a spot from the last activation are reset before a new one is
        // placed.
        ResetAllCar();
        // A coin flip chooses spot 0 or spot 1, so StartSpots needs at least two entries; at the
        // crossing the lit lamp matches the chosen spot.
        if (Random.Range(0, 2) == 0)
        {
            // Any pooled car can be picked, including one already in use elsewhere, which is then
            // moved here.
            GameObject car = Cars[Random.Range(0, Cars.Count)];
            car.transform.SetParent(StartSpots[0].transform, false);
            car.transform.localPosition = Vector3.zero;
            car.SetActive(true);
            Car carController = car.GetComponent<Car>();
            // The car is given the collector so it knows where to go back when it is reset.
            carController.Container = CarCollector;

            //randomly setup traffic light at the junction
            if (FrontTraffic == false)
            {
                carController.startDistance = GameSettings.Instance.JunctionTrafficStartDistance;
                LampSpots[0].SetActive(true);
                LampSpots[1].SetActive(false);
            }
            else
            {
                carController.startDistance = GameSettings.Instance.FrontTrafficStartDistance;
                   
            }
        }
        else
        {
            GameObject car = Cars[Random.Range(0, Cars.Count)];
            car.transform.SetParent(StartSpots[1].transform, false);
            car.transform.localPosition = Vector3.zero;
            car.SetActive(true);
            Car carController = car.GetComponent<Car>();
            carController.Container = CarCollector;

            //randomly setup traffic light at the junction
            if (FrontTraffic == false)
            {
                carController.startDistance = GameSettings.Instance.JunctionTrafficStartDistance;
                LampSpots[0].SetActive(false);
                LampSpots[1].SetActive(true);
            }
            else
            {
                carController.startDistance = GameSettings.Instance.FrontTrafficStartDistance;

            }
        }
    }
    /// <summary>
    /// reparent and reset the cars
    /// </summary>
    public void ResetAllCar()
    {
        for (int i=0;i<StartSpots.Count;i++) {
            Transform spot = StartSpots[i].transform;
            if (spot.childCount >0) {
                // Each child on a spot must carry a Car component, or this call fails.
                for (int j = 0; j < spot.childCount; j++)
                {
                    spot.GetChild(j).GetComponent<Car>().ResetCar();
                   
                }
                
            }

           
        }
    }

}
