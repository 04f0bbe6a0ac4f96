/*
 * Pulls this object toward a target each physics step while flagged, unless its Rigidbody is
 * kinematic.
 */
using UnityEngine;
using UnityEngine.UI;

public class MagnetField : MonoBehaviour
{
    public bool inMagnetField;
    public Transform target;
    Rigidbody rb;
    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if (inMagnetField && !rb.isKinematic)
        {
            // Sets position directly, covering at most 1 unit per fixed step.
            transform.position = Vector3.MoveTowards(transform.position, target.position, 1f);
        }
    }
}
