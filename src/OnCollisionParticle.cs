/*
 * Emits a burst of 100 particles from the referenced object's particle system on each collision
 * with anything not tagged Kid or Pickup.
 */
using UnityEngine;

public class OnCollisionParticle : MonoBehaviour
{
    public GameObject go;
    ParticleSystem ps;

    void Awake()
    {
        ps=go.GetComponent<ParticleSystem>();
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag != "Kid" && collision.gameObject.tag != "Pickup")
            ps.Emit(100);
    }
}
