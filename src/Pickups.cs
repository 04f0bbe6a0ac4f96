/*
 * A pickup that plays its particle effect wait seconds after a collider tagged Player enters its
 * trigger. Its spawn values grow with the player's level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Pickups : MonoBehaviour
{
    public puType pickUpType;
    /// <summary>
    /// For example, starPercentGrown 3 at level 4 gives 7.
    /// </summary>
    [HideInInspector]
    public int precentGrowPerStage
    {
        get { return starPercentGrown+GameSettings.Instance.Level; }
    }
    [HideInInspector]
    public int startSpawnPercent
    {
        // For example, firstSpawnPercent 10 at level 2 gives 20.
        get { return firstSpawnPercent+GameSettings.Instance.Level*5; }
    }
    public int minStage;
    public int effectTime;
    public AnimationCurve priorityCurve;
    [SerializeField]
    int starPercentGrown;
    [SerializeField]
    int firstSpawnPercent;
    public ParticleSystem particleEffect;
    public float wait;
    public Sprite guiIcon;
    BusController bus;
    float pickupTimer;

    void Awake()
    {
        bus=BusController.Instance;
    }

    IEnumerator StartAnim()
    {
        yield return new WaitForSeconds(wait);
        particleEffect.Play();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            StartCoroutine(StartAnim());
        }
    }
}
