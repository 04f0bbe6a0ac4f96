/*
 * Exposes playing and stopping one particle system as two public methods.
 */
using UnityEngine;

public class ParticleEmitAnimation : MonoBehaviour
{
    public ParticleSystem parti;
    public void ParticleOn()
    {
        parti.Play();
    }
    public void ParticleOff()
    {
        parti.Stop();
    }
}
