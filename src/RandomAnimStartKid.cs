/*
 * Each time the object is enabled, a random animation index and playback speed are written to the
 * Animator's "Ran" and "speed" parameters.
 */
using UnityEngine;
/// <summary>
/// changes between animations
/// </summary>
public class RandomAnimStartKid : MonoBehaviour
{
    public int num;
    float speed;
    public Animator anim;
    public int num2=3;

    // Use this for initialization
    void OnEnable()
    {

        SetRandomNums();
        

    }

    public void SetRandomNums()
    {
        anim = GetComponent<Animator>();
        // Integer Random.Range excludes its upper bound, so with num2 = 3 the index is 0, 1 or 2.
        num = Random.Range(0, num2);
        anim.SetInteger("Ran", num);
        speed = Random.Range(speedMin, speedMax);
        anim.SetFloat("speed", speed);
    }

    public float speedMin=0.8f;
    public float speedMax=1.2f;
}
