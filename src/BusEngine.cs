using UnityEngine;

/// <summary>
/// The bus's engine sound.
/// </summary>
public class BusEngine : MonoBehaviour
{
    [SerializeField]
    private AudioSource engine;

    public void Stop()
    {
        engine.Stop();
    }
}
