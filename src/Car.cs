using UnityEngine;

/// <summary>
/// A traffic car placed by PrefabTraficGenerator. It waits on its spot until the bus comes within
/// startDistance of it, then drives along its forward axis; ResetCar parks it back in the pool.
/// </summary>
public class Car : MonoBehaviour
{
    [HideInInspector]
    public GameObject Container;
    [HideInInspector]
    public int startDistance;
    [SerializeField]
    private float speed = 10f;

    private bool driving;
    // Where the body (first child) starts; RedneckJumper lifts it and ResetCar puts it back.
    private Vector3 bodyStart;

    void Awake()
    {
        bodyStart = transform.GetChild(0).localPosition;
    }

    void OnEnable()
    {
        driving = false;
    }

    void Update()
    {
        if (!driving && BusController.Instance != null)
        {
            driving = transform.position.z - BusController.Instance.transform.position.z <= startDistance;
        }
        if (driving)
        {
            transform.position += transform.forward * speed * Time.deltaTime;
        }
    }

    public void ResetCar()
    {
        driving = false;
        transform.SetParent(Container.transform, false);
        transform.localPosition = Vector3.zero;
        transform.GetChild(0).localPosition = bodyStart;
        gameObject.SetActive(false);
    }
}
