using System.Collections;
using UnityEngine;

/// <summary>
/// The driver's avatar shown in the menus. Lives on the "rtBusDriver" prefab that GameSettings
/// creates, and is kept across scenes.
/// </summary>
public class BusDriver3D : MonoBehaviour
{
    private static BusDriver3D instance;
    public static BusDriver3D Instance { get { return instance; } }

    private Animator animator;
    private Coroutine speaking;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            animator = GetComponent<Animator>();
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    public void AnimLevelUp()
    {
        animator.SetTrigger("levelUp");
    }

    /// <summary>
    /// Moves the mouth for the length of a driver line; a new line restarts the count.
    /// </summary>
    public void DriverSpeak(float seconds)
    {
        if (speaking != null)
        {
            StopCoroutine(speaking);
        }
        speaking = StartCoroutine(Speak(seconds));
    }

    private IEnumerator Speak(float seconds)
    {
        animator.SetBool("speak", true);
        yield return new WaitForSeconds(seconds);
        animator.SetBool("speak", false);
        speaking = null;
    }
}
