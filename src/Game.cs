using UnityEngine;

/// <summary>
/// The level scene's root; holds the road bend's Animator object for the bus.
/// </summary>
public class Game : MonoBehaviour
{
    private static Game instance;
    public static Game Instance { get { return instance; } }

    public GameObject CurveBend;

    void Awake()
    {
        instance = this;
    }
}
